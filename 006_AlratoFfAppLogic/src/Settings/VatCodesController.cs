/*
 * Manages the VAT codes of the company profile's country. It lists them when a profile is loaded,
 * creates codes from a name and a rate, and deletes the selected code on the Delete toolbar key.
 * Both the list query and new codes take their country from a company profile. Deletion runs
 * inside ExecTransactionally.
 */
namespace Alrato.Ff.App.Logic.Settings
{
    using DataObjects.NET.Remoting.Client.ActionModels;
    using DataObjects.NET.Remoting.Client.ListModels;
    using static DataObjects.NET.Session;

    using Entities = Core.Entities;

    /// <summary>
    /// Controlls one VatCodesView
    /// </summary>
    public class VatCodesController : ControlControllerBase
    {
        public VatCodesController(IVatCodesView view)
            : base(view)
        {
        }

        public IVatCodesView View
        {
            get
            {
                return (IVatCodesView)base.View;
            }
        }

        #region Public methods

        /// <summary>
        /// Creates vatcode
        /// </summary>
        public Entities.VatCode CreateNew(string name, decimal rate)
        {
            // The country is read from Context.CompanyProfile, not passed in, so a profile must be
            // set on the context before this is called.
            return Create.VatCode(this.Context.CompanyProfile.Country, name, rate);
        }

        #endregion
        #region Protected methods

        protected override void OnLoadCompanyProfile(Entities.CompanyProfile companyProfile)
        {
            // Restricts the list to codes of the given profile's country by its ID. The trailing
            // {0} placeholder is left unfilled here.
            View.LoadVatCodes("Select VatCode Where {{Country}} = " + companyProfile.Country.ID+ " {0}");
            // The base handler runs after the view has been given its query.
            base.OnLoadCompanyProfile(companyProfile);
        }

        #endregion
        #region Event handling

        public void OnToolClick(string key)
        {
            // Keys other than Delete are ignored.
            switch (key)
            {
                case "Delete":
                    TransactionalOperation operation = null;
                    if (operation == null)
                        operation = new TransactionalOperation(
                            delegate()
                            {
                                // Removes the code the view has selected at the moment the
                                // transactional operation executes.
                                View.SelectedVatCode.Remove();
                            }
                            );
                    ExecTransactionally(operation);
                    break;
            }
        }

        #endregion
    }
}
