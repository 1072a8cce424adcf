using System;
using Alrato.Data.Core;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using DataObjects.NET.Security;


namespace Alrato.Data.Entities
{
	/// <summary>
	/// Defines an error log entry.
	/// </summary>
	[NotVersionized]
	public abstract class ErrorLog : DataObject
	{
		/// <summary>
		/// Gets the exception's date.
		/// </summary>
		public abstract DateTime Date { get; }

		/// <summary>
		/// Gets the user.
		/// </summary>
		[Nullable]
		public abstract User User { get; }

		/// <summary>
		/// Gets the exception.
		/// </summary>
		public abstract Exception Exception { get; }

		/// <summary>
		/// Gets the error description.
		/// </summary>
		[Nullable]
		public abstract string Description { get; }

		/// <summary>
		/// Gets security parent object for this instance.
		/// </summary>
		public override DataObject SecurityParent {
			get {
				using (CreateSecurityDisabler()) {
					// Security checks are disabled only while the container is looked up, so
					// reading the parent does not itself need permission on it.
					return ServiceShortcuts.GetSecurityService(Session).ErrorLogContainer;
				}
			}
		}


		/// <summary>
		/// Creates the object.
		/// </summary>
		protected override void OnCreate()
		{
			// Parameterless creation is rejected so that every entry is created with a user and an
			// exception.
			throw new ArgumentException("ErrorLog.OnCreate() - Use overload");
		}

		/// <summary>
		/// Creates the object.
		/// </summary>
		/// <param name="user">Corresponding user.</param>
		/// <param name="exception">Exception to store.</param>
		protected virtual void OnCreate(User user, Exception exception)
		{
			OnCreate(user, exception, null);
		}

		/// <summary>
		/// Creates the object.
		/// </summary>
		/// <param name="user">Corresponding user.</param>
		/// <param name="exception">Exception to store.</param>
		/// <param name="description">The description.</param>
		protected virtual void OnCreate(User user, Exception exception, string description)
		{
			// Properties are set with security disabled because the read-only properties can only
			// be written through SetProperty, and the caller may lack rights on the error log
			// container.
			using (CreateSecurityDisabler()) {
				// Local time is stored, not UTC.
				SetProperty("Date", DateTime.Now);
				SetProperty("User", user);
				SetProperty("Exception", exception);
				SetProperty("Description", description);
				// Base creation runs after the fields are set, still inside the disabler.
				base.OnCreate();
			}
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// Assumes Exception is not null; a null stored exception makes this throw.
			return Date + ": " + Exception.Message + " (" + Exception.Source + ")";
		}
	}
}
