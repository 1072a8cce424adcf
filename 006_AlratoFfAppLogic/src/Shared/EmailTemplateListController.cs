/*
 * Lists the company profile's e-mail templates in a view, tracks the selected one, and handles the
 * New and Delete toolbar keys. OnActivate records the selection and allows delete only when
 * something is selected. OnActivate and OnDoubleClick pass the template on to subscribers of
 * EmailTemplateActivate and EmailTemplateDoubleClick. New creates a template with a default name,
 * subject and body, reloads the list and selects the new template. Delete removes the template
 * last passed to OnActivate and reloads. Both actions run through ExecTransactionally against
 * Context.CompanyProfile.
 */
namespace Alrato.Ff.App.Logic.Shared
{
    using DataObjects.NET.Remoting.Client.ActionModels;
    using DataObjects.NET.Remoting.Client.ListModels;
    using static DataObjects.NET.Session;

    using Entities = Core.Entities;
    using Alrato.Ff.Localization;
    using Alrato.Data;

    public class EmailTemplateListController : ControlControllerBase
    {
        public EmailTemplateListController(IEmailTemplateListView view)
            : base(view)
        { 
        }

        public IEmailTemplateListView View
        {
            get
            {
                return (IEmailTemplateListView)base.View;
            }
        }

        protected override void OnLoadCompanyProfile(Entities.CompanyProfile companyProfile)
        {
            base.OnLoadCompanyProfile(companyProfile);
            // The list is loaded only after the base handler has run.
            View.LoadList(companyProfile.EmailTemplates);
        }

        #region Event handling

        public void OnDoubleClick(Entities.EmailTemplate EmailTemplate)
        {
            // Raised only when someone has subscribed.
            if (EmailTemplateDoubleClick != null)
                EmailTemplateDoubleClick(EmailTemplate);
        }

        /// <summary>
        /// Event for double clicking on an item
        /// </summary>
        public event SelectEmailTemplateHandler EmailTemplateDoubleClick;

        /// <summary>
        /// Event for single clicking on an item
        /// </summary>
        public event SelectEmailTemplateHandler EmailTemplateActivate;

        /// <summary>
        /// The last template passed to OnActivate, possibly null. The Delete operation removes this
        /// template.
        /// </summary>
        private Entities.EmailTemplate current;

        public void OnActivate(Entities.EmailTemplate EmailTemplate)
        {
            current = EmailTemplate;
            // Delete is enabled only while a template is selected; null means nothing is selected.
            View.SetAllowDelete(current != null);
            if (EmailTemplateActivate != null)
                EmailTemplateActivate(EmailTemplate);
        }

        public void OnToolClick(string key)
        {
            TransactionalOperation createEmailTemplateOperation = null;
            TransactionalOperation deleteEmailTemplateOperation = null;
            // Keys other than New and Delete fall through without effect.
            switch (key)
            {
                case "New":
                    if (createEmailTemplateOperation == null)
                        createEmailTemplateOperation = new TransactionalOperation(
                            delegate()
                            {
                                // The name is the fixed text New E-Mail Template, while subject
                                // and body come from localized strings.
                                Entities.EmailTemplate newEmailTemplate = Create.EmailTemplate(
                                    this.Context.CompanyProfile.EmailTemplates,                                
                                    "New E-Mail Template",
                                    Strings.DefaultEmailTemplateSubject,
                                    Strings.DefaultEmailTemplateBody);

                                // update view with the new template
                                View.LoadList(this.Context.CompanyProfile.EmailTemplates);
                                // The list is reloaded before selecting, so the new template is
                                // already in the view when SelectEmailTemplate runs.
                                View.SelectEmailTemplate(newEmailTemplate);
                            }
                            );

                    ExecTransactionally(createEmailTemplateOperation);
                    break;

                case "Delete":
                    if (deleteEmailTemplateOperation == null)
                        deleteEmailTemplateOperation = new TransactionalOperation(
                            delegate()
                            {
                                // remove it
                                this.Context.CompanyProfile.EmailTemplates.Remove(current);
                                // update
                                View.LoadList(this.Context.CompanyProfile.EmailTemplates);
                            }
                            );
                    // The delete and the list reload both happen inside the same transactional
                    // operation.
                    ExecTransactionally(deleteEmailTemplateOperation);
                    break;
            }
        }


        #endregion

        #region SelectEmailTemplateHandler
        /// <summary>
        /// Receives the template that was clicked or activated, which may be null.
        /// </summary>
        public delegate void SelectEmailTemplateHandler(Entities.EmailTemplate EmailTemplate);
        #endregion
    }
}
