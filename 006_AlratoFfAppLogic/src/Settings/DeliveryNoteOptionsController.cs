using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Implements the controller for editing delivery note options.
  /// </summary>
  public class DeliveryNoteOptionsController : DocumentOptionsBaseController
  {
    /// <summary>
    /// Initializes a new instance of <see cref="DeliveryNoteOptionsController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public DeliveryNoteOptionsController(IDeliveryNoteOptionsView view)
      : base(view)
    {
      
    }

    protected override void OnLoadCompanyProfile(CompanyProfile companyProfile)
    {
      base.OnLoadCompanyProfile(companyProfile);
      View.LoadLayouts(companyProfile, DocumentLayoutTypes.DeliveryNoteLayouts);
      // Same customer-or-company choice as the other document option controllers.
      View.SetDataBinding(Customer==null ? (DocumentOptionsBase) companyProfile.DeliveryNoteOptions : Customer.DeliveryNoteOptions);
    }

    protected override void OnCustomerSet()
    {
      // A null Customer unbinds the view until the next profile load.
      View.SetDataBinding(Customer==null ? null : (DocumentOptionsBase) Customer.DeliveryNoteOptions);
    }
  }
}
