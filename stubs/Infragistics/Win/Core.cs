// Stand-in for the core types of Infragistics.Win, written from the callers in 013 and 003: the three-state
// boolean, appearances (an image), hit-test elements, the property-changed event and the embeddable editor
// that UltraDateTimeEditor exposes while it edits.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Infragistics.Win
{
	public enum DefaultableBoolean
	{
		Default,
		True,
		False
	}

	/// <summary>
	/// Look of a control or tool; only the image is carried.
	/// </summary>
	public abstract class AppearanceBase
	{
		internal event EventHandler Changed;

		private Image image;

		public Image Image
		{
			get { return image; }
			set
			{
				image = value;
				if (Changed != null) Changed(this, EventArgs.Empty);
			}
		}
	}

	public class Appearance : AppearanceBase
	{
	}

	public delegate void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);

	public class PropertyChangedEventArgs : EventArgs
	{
		private readonly string propertyName;

		public PropertyChangedEventArgs(string propertyName)
		{
			this.propertyName = propertyName;
		}

		public string PropertyName
		{
			get { return propertyName; }
		}
	}

	/// <summary>
	/// A part of a control found by a hit test; GetContext gives the objects (row, cell...) the part shows.
	/// </summary>
	public class UIElement
	{
		private readonly Func<Point, UIElement> hitTest;
		private readonly object[] contexts;

		internal UIElement(Func<Point, UIElement> hitTest, params object[] contexts)
		{
			this.hitTest = hitTest;
			this.contexts = contexts;
		}

		/// <summary>
		/// The innermost element at the point (client coordinates), or this element when no part is there.
		/// </summary>
		public UIElement ElementFromPoint(Point point)
		{
			UIElement element = hitTest == null ? null : hitTest(point);
			return element ?? this;
		}

		public object GetContext(Type type)
		{
			foreach (object context in contexts)
				if (context != null && type.IsInstanceOfType(context))
					return context;
			return null;
		}
	}

	/// <summary>
	/// The editor a control hands its text editing to; here it works on the owning text box.
	/// </summary>
	public class EmbeddableEditorBase
	{
		internal readonly System.Windows.Forms.TextBoxBase Owner;

		internal EmbeddableEditorBase(System.Windows.Forms.TextBoxBase owner)
		{
			Owner = owner;
		}

		public int SelectionStart
		{
			get { return Owner.SelectionStart; }
			set { Owner.SelectionStart = value; }
		}

		public int SelectionLength
		{
			get { return Owner.SelectionLength; }
			set { Owner.SelectionLength = value; }
		}

		/// <summary>
		/// The text as it stands in the editor, prompt characters included.
		/// </summary>
		public virtual string CurrentEditText
		{
			get
			{
				System.Windows.Forms.MaskedTextBox masked = Owner as System.Windows.Forms.MaskedTextBox;
				return masked != null ? masked.MaskedTextProvider.ToString(true, true) : Owner.Text;
			}
		}
	}

	public class BeforeExitEditModeEventArgs : CancelEventArgs
	{
	}
}
