// Stand-in for Infragistics.Win.Misc, written from the callers in 013 (WinfraLabel, WinfraQueryNavigator) and
// 003 (settings panels): button with appearances, label, expandable group box with its panel, and the
// grid-bag layout manager, over Button, Label, GroupBox and Panel.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Layout;

namespace Infragistics.Win.Misc
{
	/// <summary>
	/// Button that shows the image of its Appearance, of HotTrackAppearance under the mouse and of
	/// PressedAppearance while pressed.
	/// </summary>
	public class UltraButton : Button
	{
		private AppearanceBase appearance = new Appearance();
		private AppearanceBase pressedAppearance = new Appearance();
		private AppearanceBase hotTrackAppearance = new Appearance();
		private AppearanceBase shown;

		public UltraButton()
		{
			Watch(appearance);
			Watch(pressedAppearance);
			Watch(hotTrackAppearance);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AppearanceBase Appearance
		{
			get { return appearance; }
			set { appearance = Swap(appearance, value); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AppearanceBase PressedAppearance
		{
			get { return pressedAppearance; }
			set { pressedAppearance = Swap(pressedAppearance, value); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AppearanceBase HotTrackAppearance
		{
			get { return hotTrackAppearance; }
			set { hotTrackAppearance = Swap(hotTrackAppearance, value); }
		}

		/// <summary>
		/// Name of the style set the button is drawn with; kept, as no style library is loaded.
		/// </summary>
		public string StyleSetName { get; set; }

		private AppearanceBase Swap(AppearanceBase old, AppearanceBase value)
		{
			if (old != null) old.Changed -= Appearance_Changed;
			Watch(value);
			Show(shown == old ? value : shown);
			return value;
		}

		private void Watch(AppearanceBase a)
		{
			if (a != null) a.Changed += Appearance_Changed;
		}

		private void Appearance_Changed(object sender, EventArgs e)
		{
			Show(shown);
		}

		private void Show(AppearanceBase a)
		{
			shown = a;
			Image image = a == null ? null : a.Image;
			Image = image ?? (appearance == null ? null : appearance.Image);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			Show(hotTrackAppearance);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			Show(appearance);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Show(pressedAppearance);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			Show(ClientRectangle.Contains(e.Location) ? hotTrackAppearance : appearance);
		}
	}

	public class UltraLabel : Label
	{
	}

	/// <summary>
	/// The panel inside an UltraExpandableGroupBox that holds its controls; hidden while the box is collapsed.
	/// </summary>
	public class UltraExpandableGroupBoxPanel : Panel
	{
	}

	/// <summary>
	/// Group box that collapses to its caption and expands to ExpandedSize, or taller where its panel's content
	/// needs more; a click on the caption toggles it. The box lays its panel out in the area under the caption,
	/// wherever the designer left it. ExpandedStateChanging comes before each change and can cancel it.
	/// </summary>
	public class UltraExpandableGroupBox : GroupBox, ISupportInitialize
	{
		private bool expanded = true;
		private Size expandedSize;
		private bool initializing;

		public event CancelEventHandler ExpandedStateChanging;

		[DefaultValue(true)]
		public bool Expanded
		{
			get { return expanded; }
			set
			{
				if (expanded == value) return;
				if (!initializing)
				{
					CancelEventArgs args = new CancelEventArgs();
					if (ExpandedStateChanging != null) ExpandedStateChanging(this, args);
					if (args.Cancel) return;
				}
				expanded = value;
				if (!initializing) ApplyExpandedState();
			}
		}

		public Size ExpandedSize
		{
			get { return expandedSize; }
			set
			{
				expandedSize = value;
				if (expanded && !initializing) Size = new Size(value.Width, ExpandedHeight);
			}
		}

		/// <summary>
		/// The height when expanded: ExpandedSize's, or the caption's and the panel content's when that is more.
		/// </summary>
		private int ExpandedHeight
		{
			get
			{
				Rectangle area = DisplayRectangle;
				return Math.Max(expandedSize.Height, Height - area.Height + Panel.GetPreferredSize(new Size(area.Width, 0)).Height);
			}
		}

		/// <summary>
		/// The panel the box shows when expanded; one is made when the designer added none.
		/// </summary>
		[Browsable(false)]
		public UltraExpandableGroupBoxPanel Panel
		{
			get
			{
				foreach (Control c in Controls)
					if (c is UltraExpandableGroupBoxPanel)
						return (UltraExpandableGroupBoxPanel)c;
				UltraExpandableGroupBoxPanel panel = new UltraExpandableGroupBoxPanel();
				panel.Visible = expanded;
				Controls.Add(panel);
				return panel;
			}
		}

		private int CaptionHeight
		{
			get { return Font.Height + 6; }
		}

		private void ApplyExpandedState()
		{
			Panel.Visible = expanded;
			Height = expanded ? ExpandedHeight : CaptionHeight;
		}

		/// <summary>
		/// The panel fills the area under the caption (a designer leaves it undocked, far off when collapsed).
		/// </summary>
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			if (e.Control is UltraExpandableGroupBoxPanel)
				e.Control.Dock = DockStyle.Fill;
		}

		/// <summary>
		/// ExpandedSize is scaled with the box; the collapsed box keeps its caption's height.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			expandedSize = new Size((int) Math.Round(expandedSize.Width * factor.Width), (int) Math.Round(expandedSize.Height * factor.Height));
			ApplyExpandedState();
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (e.Button == MouseButtons.Left && e.Y < CaptionHeight)
				Expanded = !expanded;
		}

		public void BeginInit()
		{
			initializing = true;
		}

		public void EndInit()
		{
			initializing = false;
			ApplyExpandedState();
		}
	}

	/// <summary>
	/// Lays the controls of ContainerControl that have a constraint side by side in one row, in the
	/// container's control order (the callers give no cell origins): each cell gets its preferred size,
	/// widened or heightened to fill the container when ExpandToFitWidth/Height; the constraint's Fill tells
	/// whether the control fills its cell.
	/// </summary>
	public class UltraGridBagLayoutManager : Component, ISupportInitialize
	{
		private readonly Dictionary<Control, GridBagConstraint> constraints = new Dictionary<Control, GridBagConstraint>();
		private readonly Dictionary<Control, Size> preferredSizes = new Dictionary<Control, Size>();
		private Control containerControl;
		private bool expandToFitHeight;
		private bool expandToFitWidth;
		private bool initializing;

		public UltraGridBagLayoutManager()
		{
		}

		public UltraGridBagLayoutManager(IContainer container)
		{
			if (container != null) container.Add(this);
		}

		public Control ContainerControl
		{
			get { return containerControl; }
			set
			{
				if (containerControl != null) containerControl.Layout -= Container_Layout;
				containerControl = value;
				if (containerControl != null) containerControl.Layout += Container_Layout;
				Relayout();
			}
		}

		public bool ExpandToFitHeight
		{
			get { return expandToFitHeight; }
			set { expandToFitHeight = value; Relayout(); }
		}

		public bool ExpandToFitWidth
		{
			get { return expandToFitWidth; }
			set { expandToFitWidth = value; Relayout(); }
		}

		public void SetGridBagConstraint(Control control, GridBagConstraint constraint)
		{
			constraints[control] = constraint;
			Relayout();
		}

		public void SetPreferredSize(Control control, Size size)
		{
			preferredSizes[control] = size;
			Relayout();
		}

		private void Container_Layout(object sender, LayoutEventArgs e)
		{
			Relayout();
		}

		private void Relayout()
		{
			if (initializing || containerControl == null) return;
			List<Control> cells = new List<Control>();
			foreach (Control c in containerControl.Controls)
				if (c.Visible && constraints.ContainsKey(c))
					cells.Add(c);
			if (cells.Count == 0) return;

			Rectangle area = containerControl.DisplayRectangle;
			int preferredWidth = 0;
			int preferredHeight = 0;
			foreach (Control c in cells)
			{
				Size p = Preferred(c);
				preferredWidth += p.Width;
				preferredHeight = Math.Max(preferredHeight, p.Height);
			}
			int cellHeight = expandToFitHeight ? area.Height : preferredHeight;
			int x = area.Left;
			int widthLeft = area.Width;
			for (int i = 0; i < cells.Count; i++)
			{
				Control c = cells[i];
				Size p = Preferred(c);
				int cellWidth = p.Width;
				if (expandToFitWidth && preferredWidth > 0)
					cellWidth = i == cells.Count - 1 ? widthLeft : (int)((long)p.Width * area.Width / preferredWidth);
				widthLeft -= cellWidth;
				FillType fill = constraints[c].Fill;
				bool fillWidth = fill == FillType.Both || fill == FillType.Horizontal;
				bool fillHeight = fill == FillType.Both || fill == FillType.Vertical;
				int w = fillWidth ? cellWidth : Math.Min(p.Width, cellWidth);
				int h = fillHeight ? cellHeight : Math.Min(p.Height, cellHeight);
				c.SetBounds(x + (cellWidth - w) / 2, area.Top + (cellHeight - h) / 2, w, h);
				x += cellWidth;
			}
		}

		private Size Preferred(Control c)
		{
			Size size;
			return preferredSizes.TryGetValue(c, out size) ? size : c.Size;
		}

		public void BeginInit()
		{
			initializing = true;
		}

		public void EndInit()
		{
			initializing = false;
			Relayout();
		}
	}
}
