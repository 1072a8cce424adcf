using System;

namespace Alrato.Ff.Core.Reporting
{
	/// <summary>
	/// Resolve function event arguments class.
	/// </summary>
	public class ResolveFunctionEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the report context.
		/// </summary>
		/// <value>Report context.</value>
		public DocumentReportContext Context { get; private set; }

		/// <summary>
		/// Gets the function name.
		/// </summary>
		/// <value>Function name.</value>
		public string FunctionName { get; private set; }

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>Value.</value>
		public string Value { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ResolveFunctionEventArgs"/> class.
		/// </summary>
		/// <param name="context">Report context.</param>
		/// <param name="functionName">Function name.</param>
		/// <param name="value">Value.</param>
		public ResolveFunctionEventArgs(DocumentReportContext context, string functionName, string value)
		{
			Context = context;
			FunctionName = functionName;
			Value = value;
		}
	}
}
