/*
 * A four-button first, previous, next and last bar that drives an IQueryNavigator. Button clicks
 * call the navigator's select methods. The navigator's after-commit events for selection and
 * result changes call UpdateControls, which enables the buttons by comparing the selected index
 * with the visible bounds. Assigning QueryNavigator moves the event subscriptions from the old
 * navigator to the new one, and Dispose clears it. The three appearance properties expose
 * btnFirst's appearance objects, which the constructor hands to the other buttons.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Infragistics.Win.Misc;
using Infragistics.Win.Layout;
using Alrato.Data.Query;

namespace Alrato.WinForms.Editors
{
    public class WinfraQueryNavigator : UserControl
    {
        public WinfraQueryNavigator()
        {
            InitializeComponent();
            // The other buttons take btnFirst's appearance objects, which the Appearance,
            // PressedAppearance and HotTrackAppearance properties below expose for the whole bar.
            btnLast.Appearance = btnFirst.Appearance;
            btnNext.Appearance = btnFirst.Appearance;
            btnPrev.Appearance = btnFirst.Appearance;

            btnLast.PressedAppearance = btnFirst.PressedAppearance;
            btnNext.PressedAppearance = btnFirst.PressedAppearance;
            btnPrev.PressedAppearance = btnFirst.PressedAppearance;

            btnLast.HotTrackAppearance = btnFirst.HotTrackAppearance;
            btnNext.HotTrackAppearance = btnFirst.HotTrackAppearance;
            btnPrev.HotTrackAppearance = btnFirst.HotTrackAppearance;
        }

        /// <summary>
        /// The getter reads only btnFirst, and the setter writes the same style set to all four
        /// buttons.
        /// </summary>
        [DefaultValue("QueryNavigatorButtons")]
        public string StyleSetName
        {
            get
            {
                return btnFirst.StyleSetName;
            }
            set
            {
                btnFirst.StyleSetName =
                btnNext.StyleSetName =
                btnLast.StyleSetName =
                btnPrev.StyleSetName = 
                    value;
            }
        }

        /// <summary>
        /// Content serialization lets the designer save the settings of the appearance object
        /// behind this read-only property.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Infragistics.Win.AppearanceBase Appearance
        {
            get
            {
                return btnFirst.Appearance;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Infragistics.Win.AppearanceBase PressedAppearance
        {
            get
            {
                return btnFirst.PressedAppearance;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Infragistics.Win.AppearanceBase HotTrackAppearance
        {
            get
            {
                return btnFirst.HotTrackAppearance;
            }
        }

        private IQueryNavigator queryNavigator;
        [DefaultValue(null)]
        public IQueryNavigator QueryNavigator
        {
            get
            {
                return queryNavigator;
            }
            set
            {
                // Unhooking before the swap stops a replaced navigator from still calling into
                // this control. Assigning the same navigator again removes the handlers and then
                // re-adds them, so each is attached once.
                if (queryNavigator != null)
                {
                    queryNavigator.SelectedObjectChangedAfterCommit -= new EventHandler<QueryNavigatorEventArgs>(queryNavigator_SelectedObjectChanged);
                    queryNavigator.QueryResultChangedAfterCommit -= new EventHandler<QueryNavigatorEventArgs>(queryNavigator_QueryResultChanged);
                }
                queryNavigator = value;
                if (queryNavigator != null)
                {
                    queryNavigator.SelectedObjectChangedAfterCommit += new EventHandler<QueryNavigatorEventArgs>(queryNavigator_SelectedObjectChanged);
                    queryNavigator.QueryResultChangedAfterCommit += new EventHandler<QueryNavigatorEventArgs>(queryNavigator_QueryResultChanged);
                }
                // Refreshes the button states at once, so assigning null disables all four
                // buttons.
                UpdateControls();
            }
        }

        #region Event Handling

        void queryNavigator_QueryResultChanged(object sender, QueryNavigatorEventArgs e)
        {
            UpdateControls();
        }

        void queryNavigator_SelectedObjectChanged(object sender, QueryNavigatorEventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Example: with FirstVisibleIndex 0, LastVisibleIndex 9 and SelectedObjectIndex 0, First
        /// and Prev are disabled and Next and Last are enabled. At index 9 it is the reverse, and
        /// when both bounds and the index are 0 all four buttons are off.
        /// </summary>
        protected virtual void UpdateControls()
        {
            btnFirst.Enabled =
                btnPrev.Enabled = (queryNavigator != null) && (queryNavigator.SelectedObjectIndex > queryNavigator.FirstVisibleIndex);
            btnLast.Enabled =
                btnNext.Enabled = (queryNavigator != null) && (queryNavigator.SelectedObjectIndex < queryNavigator.LastVisibleIndex);
        }

        private void btnFirst_Click(object sender, EventArgs e)
        {
            // Each click only asks the navigator to move. Button states change later, when the
            // navigator's after-commit events call UpdateControls.
            queryNavigator.SelectFirstObject();
        }

        private void btnPrev_Click(object sender, EventArgs e)
        {
            queryNavigator.SelectPreviousObject();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            queryNavigator.SelectNextObject();
        }

        private void btnLast_Click(object sender, EventArgs e)
        {
            queryNavigator.SelectLastObject();
        }

        #endregion

        #region Component Designer generated code

        private IContainer components;
        private UltraButton btnLast;
        private UltraButton btnNext;
        private UltraGridBagLayoutManager ultraGridBagLayoutManager1;
        private UltraButton btnFirst;
        private UltraButton btnPrev;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                // Clearing QueryNavigator unhooks this control's handlers from the navigator,
                // which can outlive the control.
                QueryNavigator = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer-generated layout uses a grid-bag manager to stretch the four buttons across
        /// the control in both directions. Tab order runs first, previous, next, last.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            GridBagConstraint gridBagConstraintLast = new GridBagConstraint();
            GridBagConstraint gridBagConstraintNext = new GridBagConstraint();
            GridBagConstraint gridBagConstraintPrev = new GridBagConstraint();
            GridBagConstraint gridBagConstraintFirst = new GridBagConstraint();
            this.btnLast = new UltraButton();
            this.btnNext = new UltraButton();
            this.ultraGridBagLayoutManager1 = new UltraGridBagLayoutManager(this.components);
            this.btnPrev = new UltraButton();
            this.btnFirst = new UltraButton();
            ((ISupportInitialize)(this.ultraGridBagLayoutManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnLast
            // 
            gridBagConstraintLast.Fill = FillType.Both;
            this.ultraGridBagLayoutManager1.SetGridBagConstraint(this.btnLast, gridBagConstraintLast);
            this.btnLast.Location = new Point(177, 0);
            this.btnLast.Name = "btnLast";
            this.ultraGridBagLayoutManager1.SetPreferredSize(this.btnLast, new Size(75, 23));
            this.btnLast.Size = new Size(59, 25);
            this.btnLast.StyleSetName = "QueryNavigatorButtons";
            this.btnLast.TabIndex = 3;
            this.btnLast.Text = ">|";
            this.btnLast.Click += new EventHandler(this.btnLast_Click);
            // 
            // btnNext
            // 
            gridBagConstraintNext.Fill = FillType.Both;
            this.ultraGridBagLayoutManager1.SetGridBagConstraint(this.btnNext, gridBagConstraintNext);
            this.btnNext.Location = new Point(118, 0);
            this.btnNext.Name = "btnNext";
            this.ultraGridBagLayoutManager1.SetPreferredSize(this.btnNext, new Size(75, 23));
            this.btnNext.Size = new Size(59, 25);
            this.btnNext.StyleSetName = "QueryNavigatorButtons";
            this.btnNext.TabIndex = 2;
            this.btnNext.Text = ">";
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // ultraGridBagLayoutManager1
            // 
            this.ultraGridBagLayoutManager1.ContainerControl = this;
            this.ultraGridBagLayoutManager1.ExpandToFitHeight = true;
            this.ultraGridBagLayoutManager1.ExpandToFitWidth = true;
            // 
            // btnPrev
            // 
            gridBagConstraintPrev.Fill = FillType.Both;
            this.ultraGridBagLayoutManager1.SetGridBagConstraint(this.btnPrev, gridBagConstraintPrev);
            this.btnPrev.Location = new Point(59, 0);
            this.btnPrev.Name = "btnPrev";
            this.ultraGridBagLayoutManager1.SetPreferredSize(this.btnPrev, new Size(75, 23));
            this.btnPrev.Size = new Size(59, 25);
            this.btnPrev.StyleSetName = "QueryNavigatorButtons";
            this.btnPrev.TabIndex = 1;
            this.btnPrev.Text = "<";
            this.btnPrev.Click += new EventHandler(this.btnPrev_Click);
            // 
            // btnFirst
            // 
            gridBagConstraintFirst.Fill = FillType.Both;
            this.ultraGridBagLayoutManager1.SetGridBagConstraint(this.btnFirst, gridBagConstraintFirst);
            this.btnFirst.Location = new Point(0, 0);
            this.btnFirst.Name = "btnFirst";
            this.ultraGridBagLayoutManager1.SetPreferredSize(this.btnFirst, new Size(75, 23));
            this.btnFirst.Size = new Size(59, 25);
            this.btnFirst.StyleSetName = "QueryNavigatorButtons";
            this.btnFirst.TabIndex = 0;
            this.btnFirst.Text = "|<";
            this.btnFirst.Click += new EventHandler(this.btnFirst_Click);
            // 
            // WinfraQueryNavigator
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.btnFirst);
            this.Controls.Add(this.btnPrev);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnLast);
            this.Name = "WinfraQueryNavigator";
            this.Size = new Size(236, 25);
            ((ISupportInitialize)(this.ultraGridBagLayoutManager1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
