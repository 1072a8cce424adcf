namespace Alrato.WinForms
{
    partial class WinfraUserControl
    {
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Alrato.Data.Services.EventService.AfterChanges -= new Alrato.Data.BatchEventsHandler(DataObject_AfterChanges);
                Alrato.Data.Services.EventService.BeforeChanged -= new Alrato.Data.CancelableChangeEventHandler(DataObject_BeforeChanged);
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // WinfraUserControl
            // 
            this.Name = "WinfraUserControl";
            this.Size = new System.Drawing.Size(281, 262);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
