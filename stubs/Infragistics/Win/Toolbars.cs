// Stand-in for Infragistics.Win.UltraWinToolbars, written from CompanyInfoControl (003): a toolbars manager
// that, once initialized, shows each of its toolbars as a ToolStrip in the dock area at the top, with one
// button per tool; tools of a toolbar share the caption and image of the manager's tool of the same key, and
// a click raises the manager's ToolClick.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
	public enum DockedPosition
	{
		Top,
		Bottom,
		Left,
		Right
	}

	public enum ToolDisplayStyle
	{
		Default,
		ImageOnlyOnToolbars
	}

	public enum RuntimeCustomizationOptions
	{
		Default,
		None
	}

	public class ToolAppearances
	{
		private readonly SharedProps owner;
		private AppearanceBase appearance;

		internal ToolAppearances(SharedProps owner)
		{
			this.owner = owner;
		}

		public AppearanceBase Appearance
		{
			get { return appearance; }
			set
			{
				if (appearance != null) appearance.Changed -= owner.RaiseChanged;
				appearance = value;
				if (appearance != null) appearance.Changed += owner.RaiseChanged;
				owner.RaiseChanged(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Caption, image and display style that all instances of a tool show.
	/// </summary>
	public class SharedProps
	{
		private string caption;
		private ToolDisplayStyle displayStyle;
		private readonly ToolAppearances appearancesSmall;

		internal event EventHandler Changed;

		internal SharedProps()
		{
			appearancesSmall = new ToolAppearances(this);
		}

		public string Caption
		{
			get { return caption; }
			set { caption = value; RaiseChanged(this, EventArgs.Empty); }
		}

		public ToolDisplayStyle DisplayStyle
		{
			get { return displayStyle; }
			set { displayStyle = value; RaiseChanged(this, EventArgs.Empty); }
		}

		public ToolAppearances AppearancesSmall
		{
			get { return appearancesSmall; }
		}

		internal void RaiseChanged(object sender, EventArgs e)
		{
			if (Changed != null) Changed(this, EventArgs.Empty);
		}
	}

	public abstract class ToolBase
	{
		private readonly string key;
		private readonly SharedProps sharedPropsInternal = new SharedProps();
		internal UltraToolbarsManager Manager;

		protected ToolBase(string key)
		{
			this.key = key;
		}

		public string Key
		{
			get { return key; }
		}

		/// <summary>
		/// This instance's own properties (what the designer sets on the manager's tool).
		/// </summary>
		public SharedProps SharedPropsInternal
		{
			get { return sharedPropsInternal; }
		}

		/// <summary>
		/// The properties of the manager's tool with this key, or this tool's own when there is none.
		/// </summary>
		public SharedProps SharedProps
		{
			get
			{
				if (Manager != null)
					foreach (ToolBase root in Manager.Tools)
						if (root.Key == key)
							return root.sharedPropsInternal;
				return sharedPropsInternal;
			}
		}

		internal abstract ToolStripItem CreateItem();
	}

	public class ButtonTool : ToolBase
	{
		public ButtonTool(string key)
			: base(key)
		{
		}

		internal override ToolStripItem CreateItem()
		{
			ToolStripButton button = new ToolStripButton();
			SharedProps props = SharedProps;
			EventHandler update = delegate
			{
				AppearanceBase appearance = props.AppearancesSmall.Appearance;
				button.Image = appearance == null ? null : appearance.Image;
				button.Text = props.Caption;
				button.ToolTipText = props.Caption;
				button.DisplayStyle = props.DisplayStyle == ToolDisplayStyle.ImageOnlyOnToolbars && button.Image != null
					? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.ImageAndText;
			};
			update(null, EventArgs.Empty);
			props.Changed += update;
			button.Click += delegate { Manager.OnToolClick(new ToolClickEventArgs(this)); };
			return button;
		}
	}

	public class ToolsCollection : Collection<ToolBase>
	{
		private readonly UltraToolbarsManager manager;

		internal ToolsCollection(UltraToolbarsManager manager)
		{
			this.manager = manager;
		}

		public void AddRange(ToolBase[] tools)
		{
			foreach (ToolBase tool in tools)
				Add(tool);
		}

		protected override void InsertItem(int index, ToolBase item)
		{
			if (manager != null) item.Manager = manager;
			base.InsertItem(index, item);
		}
	}

	public class ToolbarSettings
	{
		/// <summary>
		/// These three settings are only stored in this stub and change nothing, unlike
		/// Infragistics, where they decide whether the user may customize, float or hide the
		/// toolbar.
		/// </summary>
		public DefaultableBoolean AllowCustomize { get; set; }
		public DefaultableBoolean AllowFloating { get; set; }
		public DefaultableBoolean AllowHiding { get; set; }
		public DefaultableBoolean FillEntireRow { get; set; }
	}

	public class UltraToolbar
	{
		private readonly string key;
		private readonly ToolsCollection nonInheritedTools = new ToolsCollection(null);
		private readonly ToolbarSettings settings = new ToolbarSettings();

		public UltraToolbar(string key)
		{
			this.key = key;
		}

		public string Key
		{
			get { return key; }
		}

		/// <summary>
		/// DockedColumn is stored but never read in this stub: Fill passes only DockedRow to Join,
		/// so the order of toolbars within a row follows the Toolbars collection and not this
		/// column.
		/// </summary>
		public int DockedColumn { get; set; }
		public int DockedRow { get; set; }
		public string Text { get; set; }

		public ToolsCollection NonInheritedTools
		{
			get { return nonInheritedTools; }
		}

		public ToolbarSettings Settings
		{
			get { return settings; }
		}
	}

	public class ToolbarsCollection : Collection<UltraToolbar>
	{
		public void AddRange(UltraToolbar[] toolbars)
		{
			foreach (UltraToolbar toolbar in toolbars)
				Add(toolbar);
		}
	}

	public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

	public class ToolClickEventArgs : EventArgs
	{
		private readonly ToolBase tool;

		public ToolClickEventArgs(ToolBase tool)
		{
			this.tool = tool;
		}

		public ToolBase Tool
		{
			get { return tool; }
		}
	}

	public class UltraToolbarsManager : Component, ISupportInitialize
	{
		private readonly ToolbarsCollection toolbars = new ToolbarsCollection();
		private readonly ToolsCollection tools;
		private readonly List<UltraToolbarsDockArea> dockAreas = new List<UltraToolbarsDockArea>();
		private bool initializing;

		public event ToolClickEventHandler ToolClick;

		public UltraToolbarsManager()
		{
			tools = new ToolsCollection(this);
		}

		public UltraToolbarsManager(IContainer container)
			: this()
		{
			if (container != null) container.Add(this);
		}

		/// <summary>
		/// DesignerFlags, DockWithinContainer, RuntimeCustomizationOptions and ShowFullMenusDelay
		/// are only stored here. In Infragistics, DockWithinContainer names the container whose
		/// edges the dock areas belong to, while this stub uses only the dock areas registered
		/// through ToolbarsManager.
		/// </summary>
		public int DesignerFlags { get; set; }
		public Control DockWithinContainer { get; set; }
		public bool LockToolbars { get; set; }
		public RuntimeCustomizationOptions RuntimeCustomizationOptions { get; set; }
		public int ShowFullMenusDelay { get; set; }

		public ToolbarsCollection Toolbars
		{
			get { return toolbars; }
		}

		public ToolsCollection Tools
		{
			get { return tools; }
		}

		protected internal virtual void OnToolClick(ToolClickEventArgs e)
		{
			if (ToolClick != null) ToolClick(this, e);
		}

		internal void Register(UltraToolbarsDockArea area)
		{
			if (!dockAreas.Contains(area)) dockAreas.Add(area);
			if (!initializing) Fill(area);
		}

		internal void Unregister(UltraToolbarsDockArea area)
		{
			dockAreas.Remove(area);
		}

		/// <summary>
		/// Puts one ToolStrip per toolbar into the top dock area (the callers dock every toolbar at the top).
		/// </summary>
		private void Fill(UltraToolbarsDockArea area)
		{
			foreach (Control old in ControlsOf(area))
				if (old.Tag == this)
				{
					area.Controls.Remove(old);
					old.Dispose();
				}
			if (area.DockedPosition != DockedPosition.Top) return;
			foreach (UltraToolbar toolbar in toolbars)
			{
				ToolStrip strip = new ToolStrip();
				strip.Tag = this;
				strip.Text = toolbar.Text;
				strip.GripStyle = LockToolbars ? ToolStripGripStyle.Hidden : ToolStripGripStyle.Visible;
				strip.Stretch = toolbar.Settings.FillEntireRow == DefaultableBoolean.True;
				foreach (ToolBase tool in toolbar.NonInheritedTools)
				{
					tool.Manager = this;
					strip.Items.Add(tool.CreateItem());
				}
				area.Join(strip, toolbar.DockedRow);
			}
		}

		private static Control[] ControlsOf(Control parent)
		{
			Control[] controls = new Control[parent.Controls.Count];
			parent.Controls.CopyTo(controls, 0);
			return controls;
		}

		public void BeginInit()
		{
			initializing = true;
		}

		public void EndInit()
		{
			initializing = false;
			foreach (UltraToolbarsDockArea area in dockAreas)
				Fill(area);
		}
	}

	/// <summary>
	/// Edge of the form (a ToolStripPanel docked at DockedPosition) where the manager's toolbars stand.
	/// </summary>
	public class UltraToolbarsDockArea : ToolStripPanel
	{
		private DockedPosition dockedPosition;
		private UltraToolbarsManager toolbarsManager;

		public UltraToolbarsDockArea()
		{
			Dock = DockStyle.Top;
		}

		public DockedPosition DockedPosition
		{
			get { return dockedPosition; }
			set
			{
				dockedPosition = value;
				switch (value)
				{
					case DockedPosition.Left: Dock = DockStyle.Left; break;
					case DockedPosition.Right: Dock = DockStyle.Right; break;
					case DockedPosition.Bottom: Dock = DockStyle.Bottom; break;
					default: Dock = DockStyle.Top; break;
				}
				if (toolbarsManager != null) toolbarsManager.Register(this);
			}
		}

		public UltraToolbarsManager ToolbarsManager
		{
			get { return toolbarsManager; }
			set
			{
				if (toolbarsManager != null) toolbarsManager.Unregister(this);
				toolbarsManager = value;
				if (toolbarsManager != null) toolbarsManager.Register(this);
			}
		}
	}
}
