/*
 * Shows a document layout for editing. ShowLayout turns the column options on for items layouts
 * and off for any other layout. It then binds the layout as the editing object and refreshes the
 * based-on selector and the binding manager. The same apply step runs at once and again each time
 * the window handle is created, so a recreated handle gets the layout applied again. The view
 * interfaces are implemented explicitly by passing through to the matching Control properties.
 */
#region

using System;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.Logic.Settings;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Entities;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Alrato.Ff.Localization;


#endregion

namespace Alrato.Ff.App.UI.Settings
{
    public partial class EditDocumentLayoutControl : ControlBase, IView, IControlView, IEditDocumentLayoutView
    {
        /// <summary>
        /// Explicit interface members forward straight to the inherited Control properties, so a
        /// view driven through IView or IControlView changes the real control state.
        /// </summary>
        bool IView.UseWaitCursor
        {
            get { return UseWaitCursor; }
            set { UseWaitCursor = value; }
        }

        bool IControlView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        bool IView.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        public void ShowLayout(DocumentLayout layout)
        {
            // Reading Handle forces the window handle to be created now, so the handler below
            // is also run directly right after it is attached.
            this.Handle.ToInt32();
            // The handler captures layout, so a later HandleCreated applies this same layout
            // again. The binding manager stays disabled until EditingObject is set, so the control
            // changes below happen while binding is off.
            EventHandler apply = (_, __) =>
            {
                EnableBindingManager = false;
                // A null layout counts as a non-items layout, so the groups are hidden and the
                // column check boxes are removed.
                bool show = layout as ItemsDocumentLayout != null;
                groupColumns.Visible = show;
                groupMiscSpace.Visible = show;

                // chkPrintProductCode marks the whole set of twelve check boxes. Its presence
                // decides whether they are removed or added, so the set moves only when the layout
                // kind changes. Repeated calls with the same kind leave the panel as it is.
                if (layout as ItemsDocumentLayout == null && groupColumns.Panel.Controls.Contains(chkPrintProductCode))
                {
                    groupColumns.Panel.Controls.Remove(chkPrintProductCode);
                    groupColumns.Panel.Controls.Remove(chkPrintProductPosition);
                    groupColumns.Panel.Controls.Remove(chkPrintProductQuantity);
                    groupColumns.Panel.Controls.Remove(chkPrintUnit);
                    groupColumns.Panel.Controls.Remove(chkHandleUnit);
                    groupColumns.Panel.Controls.Remove(chkPrintTotal);
                    groupColumns.Panel.Controls.Remove(chkHandleVat);
                    groupColumns.Panel.Controls.Remove(chkPrintVat);
                    groupColumns.Panel.Controls.Remove(chkHandleDiscount);
                    groupColumns.Panel.Controls.Remove(chkPrintDiscount);
                    groupColumns.Panel.Controls.Remove(chkPrintDate);
                    groupColumns.Panel.Controls.Remove(chkHandleDate);
                }
                else if (layout as ItemsDocumentLayout != null && !groupColumns.Panel.Controls.Contains(chkPrintProductCode))
                {
                    groupColumns.Panel.Controls.Add(chkPrintProductCode);
                    groupColumns.Panel.Controls.Add(chkPrintProductPosition);
                    groupColumns.Panel.Controls.Add(chkPrintProductQuantity);
                    groupColumns.Panel.Controls.Add(chkPrintUnit);
                    groupColumns.Panel.Controls.Add(chkHandleUnit);
                    groupColumns.Panel.Controls.Add(chkPrintTotal);
                    groupColumns.Panel.Controls.Add(chkHandleVat);
                    groupColumns.Panel.Controls.Add(chkPrintVat);
                    groupColumns.Panel.Controls.Add(chkHandleDiscount);
                    groupColumns.Panel.Controls.Add(chkPrintDiscount);
                    groupColumns.Panel.Controls.Add(chkPrintDate);
                    groupColumns.Panel.Controls.Add(chkHandleDate);
                }

                EditingObject = layout;
                EnableBindingManager = true;
                UpdateInheriting(layout);
                // The layout being edited is set as IgnoreRoot before Reload, so the reload runs
                // with the current layout.
                basedOn.IgnoreRoot = layout;
                basedOn.Reload();
                // Filling is skipped for a null layout, which leaves the controls without a bound
                // object.
                if (EditingObject != null)
                {
                    bm.Fill(this);
                }
            };
            HandleCreated += apply;
            apply(this, EventArgs.Empty);
        }

    }
}
