// Part of the stand-in for DataObjects.NET: WinForms data binding. A BindingManager binds controls to
// properties of a data source (usually a persistent object) and lets each IBindableControl take part in the
// stages of filling the controls and saving their values.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace DataObjects.NET.UI
{
	public enum BindingStage
	{
		None = 0, PrepareData, BeforePushValues, AfterPushValues, BeforeValidation, AfterValidation, BeforeSaveChanges, AfterSaveChanges
	}

	/// <summary>A control that handles its own binding.</summary>
	public interface IBindableControl
	{
		void OnDataBinding(object sender, BindingEventArgs e);
	}

	/// <summary>One bound property: its owner, name, type and value.</summary>
	public class BindingDescriptor
	{
		public BindingDescriptor(object propertyOwner, string propertyName)
		{
			PropertyOwner = propertyOwner;
			PropertyName = propertyName;
			if (propertyOwner != null && propertyName != null)
			{
				System.Type t = propertyOwner is DataObject ? ((DataObject)propertyOwner).Type.SourceType : propertyOwner.GetType();
				MemberInfo = (MemberInfo)t.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					?? t.GetField(propertyName, BindingFlags.Instance | BindingFlags.Public);
			}
		}

		public object PropertyOwner { get; private set; }
		public string PropertyName { get; private set; }
		public MemberInfo MemberInfo { get; private set; }

		public System.Type PropertyType
		{
			get
			{
				if (MemberInfo is PropertyInfo) return ((PropertyInfo)MemberInfo).PropertyType;
				if (MemberInfo is FieldInfo) return ((FieldInfo)MemberInfo).FieldType;
				return null;
			}
		}

		public bool ReadOnly
		{
			get
			{
				if (MemberInfo is PropertyInfo) return !((PropertyInfo)MemberInfo).CanWrite;
				return MemberInfo == null;
			}
		}

		public object PropertyValue
		{
			get
			{
				if (PropertyOwner is DataObject && ((DataObject)PropertyOwner).Type.Fields[PropertyName] != null)
					return ((DataObject)PropertyOwner).GetProperty(PropertyName);
				if (MemberInfo is PropertyInfo) return ((PropertyInfo)MemberInfo).GetValue(PropertyOwner, null);
				if (MemberInfo is FieldInfo) return ((FieldInfo)MemberInfo).GetValue(PropertyOwner);
				return null;
			}
			set
			{
				if (MemberInfo is PropertyInfo && ((PropertyInfo)MemberInfo).CanWrite)
					((PropertyInfo)MemberInfo).SetValue(PropertyOwner, value, null);
				else if (MemberInfo is FieldInfo) ((FieldInfo)MemberInfo).SetValue(PropertyOwner, value);
				else if (PropertyOwner is DataObject) ((DataObject)PropertyOwner).SetProperty(PropertyName, value);
				else throw new InvalidOperationException("Property " + PropertyName + " can't be set.");
			}
		}
	}

	public class BindingEventArgs : EventArgs
	{
		public BindingEventArgs(BindingManager manager, BindingDescriptor descriptor, Control control)
		{
			BindingManager = manager;
			BindingDescriptor = descriptor;
			Control = control;
		}

		public BindingManager BindingManager { get; private set; }
		public BindingDescriptor BindingDescriptor { get; private set; }
		public Control Control { get; private set; }
		public bool IsProcessed { get; set; }
	}

	public class BindingErrorEventArgs : EventArgs
	{
		public BindingErrorEventArgs(Exception exception, BindingDescriptor descriptor, Control control)
		{
			Exception = exception;
			BindingDescriptor = descriptor;
			Control = control;
		}

		public Exception Exception { get; private set; }
		public BindingDescriptor BindingDescriptor { get; private set; }
		public Control Control { get; private set; }
	}

	public delegate void BindingErrorEventHandler(object sender, BindingErrorEventArgs args);

	/// <summary>Binds controls to properties ("Name" or "Customer.Name") of its data source.</summary>
	public class BindingManager
	{
		private readonly Dictionary<Control, string> expressions = new Dictionary<Control, string>();
		private readonly Dictionary<Control, List<Exception>> errors = new Dictionary<Control, List<Exception>>();

		public BindingStage Stage { get; private set; }
		public object DataSource { get; set; }

		public event BindingErrorEventHandler DataBindingError;

		public void SetBindingExpression(Control control, string expression)
		{
			if (string.IsNullOrEmpty(expression)) expressions.Remove(control);
			else expressions[control] = expression;
		}

		public string GetBindingExpression(Control control)
		{
			string e;
			return expressions.TryGetValue(control, out e) ? e : null;
		}

		public Exception[] GetErrors(Control control)
		{
			List<Exception> list;
			return errors.TryGetValue(control, out list) ? list.ToArray() : new Exception[0];
		}

		public void AddError(Exception exception, BindingDescriptor descriptor, Control control)
		{
			List<Exception> list;
			if (!errors.TryGetValue(control, out list)) errors[control] = list = new List<Exception>();
			list.Add(exception);
			if (DataBindingError != null) DataBindingError(this, new BindingErrorEventArgs(exception, descriptor, control));
		}

		/// <summary>Fills the bound controls under root from the data source.</summary>
		public void Fill(Control root) { Fill(root, DataSource); }

		public void Fill(Control root, object dataSource)
		{
			DataSource = dataSource;
			errors.Clear();
			Run(root, BindingStage.PrepareData);
			Run(root, BindingStage.BeforePushValues);
			Stage = BindingStage.None;
		}

		/// <summary>Writes the values of the bound controls under root back to the data source.</summary>
		public bool Save(Control root)
		{
			errors.Clear();
			Run(root, BindingStage.BeforeValidation);
			Run(root, BindingStage.BeforeSaveChanges);
			Stage = BindingStage.None;
			return errors.Count == 0;
		}

		private void Run(Control root, BindingStage stage)
		{
			Stage = stage;
			foreach (KeyValuePair<Control, string> binding in new List<KeyValuePair<Control, string>>(expressions))
			{
				if (!IsUnder(binding.Key, root)) continue;
				BindingDescriptor descriptor = Describe(binding.Value);
				if (descriptor == null) continue;
				BindingEventArgs args = new BindingEventArgs(this, descriptor, binding.Key);
				try
				{
					if (binding.Key is IBindableControl) ((IBindableControl)binding.Key).OnDataBinding(this, args);
					if (args.IsProcessed) continue;
					if (stage == BindingStage.BeforePushValues)
						binding.Key.Text = Convert.ToString(descriptor.PropertyValue);
					else if (stage == BindingStage.BeforeSaveChanges && !descriptor.ReadOnly && GetErrors(binding.Key).Length == 0)
						descriptor.PropertyValue = descriptor.PropertyType == null || descriptor.PropertyType == typeof(string)
							? binding.Key.Text : Convert.ChangeType(binding.Key.Text, Nullable.GetUnderlyingType(descriptor.PropertyType) ?? descriptor.PropertyType);
				}
				catch (Exception e)
				{
					AddError(e, descriptor, binding.Key);
				}
			}
		}

		private static bool IsUnder(Control control, Control root)
		{
			for (Control c = control; c != null; c = c.Parent)
				if (c == root) return true;
			return root == null;
		}

		private BindingDescriptor Describe(string expression)
		{
			object owner = DataSource;
			string[] parts = expression.Split('.');
			for (int i = 0; i < parts.Length - 1 && owner != null; i++)
				owner = new BindingDescriptor(owner, parts[i]).PropertyValue;
			return owner == null ? null : new BindingDescriptor(owner, parts[parts.Length - 1]);
		}
	}
}
