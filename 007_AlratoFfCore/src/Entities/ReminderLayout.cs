using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Caching;
using DataObjects.NET.Internals;
using Alrato.Common.Conditions;
using Alrato.Ff.Core.Services;
using Alrato.Data;
using Alrato.Data.Entities;
using PerpetuumSoft.Reporting.Export.Pdf;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Represents a reminder layout
	/// </summary>
    public abstract class ReminderLayout : DocumentLayout
    {
        // Methods
		/// <exclude />
		protected ReminderLayout()
		{
		}
    }
}
