using System;
using System.Linq;
using System.Runtime.Serialization;
using DataObjects.NET;
using DataObjects.NET.Internals;
using Alrato.Common.Exceptions;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Properties;
using Alrato.Ff.Localization;

namespace Alrato.Ff.Core.Exceptions
{
	/// <summary>
	///   Base class for Galsarix Faktura exceptions.<br/>
	/// </summary>
	[Serializable]
	public class GalsarixFakturaException : FsException
	{
		public GalsarixFakturaException()
		{
		}
		public GalsarixFakturaException(string message)
			: base(message)
		{
		}
		public GalsarixFakturaException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
		public GalsarixFakturaException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	///   This exception is thrown whenever a specific message must be presented<br/>
	///   for the user. The message and parameters are given as arguments to the constructor.<br/>
	/// </summary>
	[Serializable]
	public class UserMessageException : GalsarixFakturaException
	{
		public UserMessageException()
		{
		}
		/// <exception cref="ArgumentNullException"><paramref name="message"/> is null.</exception>
		public UserMessageException(string message, params object[] parameters)
			: this(null, message, parameters)
		{ }
		/// <summary>
		/// The message is formatted once here, so any literal braces in it must be doubled even
		/// when no parameters are given.
		/// </summary>
		public UserMessageException(Exception innerException, string message, params object[] parameters)
			: base(String.Format(message, parameters), innerException)
		{ }
		public UserMessageException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	///   Thrown when an object tries to transitively be successor of<br />
	///   itself. The Based-On linking among objects must always form a chain.
	/// </summary>
	[Serializable]
	public class CircularBasedOnException : UserMessageException
	{
		/// <summary>
		/// The parameterless form takes its text from the resources, so callers do not need to
		/// supply a message.
		/// </summary>
		public CircularBasedOnException()
			: this(Resources.CircularBasedOnException)
		{}
		/// <exception cref="ArgumentNullException">
		///   <paramref name="message"/> is null.
		///   <span class="caption">ApplicationException</span>
		/// </exception>
		public CircularBasedOnException(string message, params object[] parameters)
			: base(message, parameters)
		{ }
		public CircularBasedOnException(Exception innerException, string message, params object[] parameters)
			: base(innerException, message, parameters)
		{ }
		public CircularBasedOnException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	///   Represents the fact that one, or a series of entities are badly configured<br />
	///   for a particular purpose. Most often this solely applies for upholding type safety aspects<br />
	///   within the Object-Oriented paradigm on Galsarix Faktura.
	/// </summary>
	public class VatConfigurationException : UserMessageException
	{
		public VatConfigurationException()
		{ }
		/// <exception cref="ArgumentNullException"><paramref name="message"/> is null.</exception>
		public VatConfigurationException(string message, params object[] parameters)
			: base(message, parameters)
		{ }
		public VatConfigurationException(Exception innerException, string message, params object[] parameters)
			: base(innerException, message, parameters)
		{ }
		public VatConfigurationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	///   Represents the commonly occuring fact that an internal state is broken,<br />
	///   in that <see cref = "VatCodeReference"/>s overlaps each other within a same country.<br />
	/// </summary>
	public class ConflictingVatCodesDefinedException : VatConfigurationException
	{
		/// <summary>
		/// The zone and group names and the date fill the resource placeholders in that order. A
		/// null zone or group throws NullReferenceException while the message is being built.
		/// </summary>
		public ConflictingVatCodesDefinedException(VatZone vatZone, VatGroup vatGroup, DateTime dateTime)
			: this(Resources.ConflictingVatCodesDefinedException, vatZone.Name, vatGroup.Name, dateTime)
		{ }
		/// <exception cref="ArgumentNullException"><paramref name="message"/> is null.</exception>
		public ConflictingVatCodesDefinedException(string message, params object[] parameters)
			: base(message, parameters)
		{ }
		public ConflictingVatCodesDefinedException(Exception innerException, string message, params object[] parameters)
			: base(innerException, message, parameters)
		{ }
		public ConflictingVatCodesDefinedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	///   This is thrown when an object lacks a <see cref="Account.Customer">Customer</see><br/>
	///   For instance: A sales receipt must always refer a <see cref="Customer"/>.
	/// </summary>
	[Serializable]
	public class CustomerIsNotSetException : UserMessageException
	{
		/// <summary>
		/// The default text comes from the resources.
		/// </summary>
		public CustomerIsNotSetException()
			: this(Resources.CustomerIsNotSetException)
		{}
		/// <exception cref="ArgumentNullException">
		///   <paramref name="message"/> is null.
		///   <span class="caption">ApplicationException</span>
		/// </exception>
		public CustomerIsNotSetException(string message, params object[] parameters)
			: base(message, parameters)
		{ }
		public CustomerIsNotSetException(Exception innerException, string message, params object[] parameters)
			: base(innerException, message, parameters)
		{ }
		public CustomerIsNotSetException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}
	/// <summary>
	///   This is thrown when the account entries of an object do not all refer the same <see cref="Customer"/>.
	/// </summary>
	[Serializable]
	public class CustomerNotSameOnAllAccountEntries : UserMessageException
	{
		/// <summary>
		/// The default text comes from the resources.
		/// </summary>
		public CustomerNotSameOnAllAccountEntries()
			: this(Resources.CustomerNotSameOnAllAccountEntries)
		{}
		/// <exception cref="ArgumentNullException">
		///   <paramref name="message"/> is null.
		///   <span class="caption">ApplicationException</span>
		/// </exception>
		public CustomerNotSameOnAllAccountEntries(string message, params object[] parameters)
			: base(message, parameters)
		{ }
		public CustomerNotSameOnAllAccountEntries(Exception innerException, string message, params object[] parameters)
			: base(innerException, message, parameters)
		{ }
		public CustomerNotSameOnAllAccountEntries(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	///   Thrown when trying to set an <see cref = "AccountStatus"/><br/>
	///   different from <see cref = "AccountStatus.Open"/> on an<br/>
	///   <see cref = "Account"/> containing <see cref = "AccountEntry"/>(s)<br/>
	///   that are <see cref = "AccountEntryIsClosedException">closed</see>.<br/>
	/// </summary>
	[Serializable]
	public class AccountEntryIsClosedException : UserMessageException
	{
		/// <summary>
		/// The default text comes from the resources.
		/// </summary>
		public AccountEntryIsClosedException()
			: this(Resources.AccountEntryIsClosedException)
		{ }
		/// <exception cref="ArgumentNullException">
		///   <paramref name="message"/> is null.
		///   <span class="caption">ApplicationException</span>
		/// </exception>
		public AccountEntryIsClosedException(string message, params object[] parameters)
			: base(message, parameters)
		{ }
		public AccountEntryIsClosedException(Exception innerException, string message, params object[] parameters)
			: base(innerException, message, parameters)
		{ }
		public AccountEntryIsClosedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	///   Thrown whenever an operation is tried against an <see cref = "AccountEntry"/> <br />
	///   where <see cref = "AccountStatus.Open"/> is not permitted.
	/// </summary>
	[Serializable]
	public class AccountStatusIsNotOpenException : UserMessageException
	{
		/// <summary>
		/// The default text comes from the resources.
		/// </summary>
		public AccountStatusIsNotOpenException()
			: this(Resources.AccountStatusIsNotOpenException)
		{ }
		/// <exception cref="ArgumentNullException">
		///   <paramref name="message"/> is null.
		///   <span class="caption">ApplicationException</span>
		/// </exception>
		public AccountStatusIsNotOpenException(string message, params object[] parameters)
			: base(message, parameters)
		{ }
		public AccountStatusIsNotOpenException(Exception innerException, string message, params object[] parameters)
			: base(innerException, message, parameters)
		{ }
		public AccountStatusIsNotOpenException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	///   Thrown when an object has no <see cref="VatCode">VAT-code</see> that corresponds to the related<br />
	///   <see cref="VatZone">VAT-zone</see> and <see cref="VatGroup">VAT-group</see>, according to some circumstance.<br />
	/// </summary>
	/// <remarks>
	///   Typically, this is an abnormal condition that must be relented by design, since a <see cref = "SalesReceipt"/><br />
	///   must always make it possible to derive a sane <see cref="VatGroup">VAT-group</see>.
	/// </remarks>
	public class NoVatCodeDefinedException : VatConfigurationException
	{
		/// <summary>
		/// The zone name, group name and date fill the resource placeholders in that order. A null
		/// zone or group throws NullReferenceException before the exception exists.
		/// </summary>
		public NoVatCodeDefinedException(VatZone vatZone, VatGroup vatGroup, DateTime dateTime)
			: this(Resources.NoVatCodeDefinedException, vatZone.Name, vatGroup.Name, dateTime)
		{ }
		/// <exception cref="ArgumentNullException"><paramref name="message"/> is null.</exception>
		public NoVatCodeDefinedException(string message, params object[] parameters)
			: base(message, parameters)
		{ }
		public NoVatCodeDefinedException(Exception innerException, string message, params object[] parameters)
			: base(innerException, message, parameters)
		{ }
		public NoVatCodeDefinedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	///   When you get this exception, you're probably trying to serialize data from a Galsarix Faktura installation<br/>
	///   not having the same set of <see cref = "VatGroup"/>s as the one issueing the serialization.
	/// </summary>
	public class NoVatGroupDefinedException : VatConfigurationException
	{
		/// <summary>
		/// The object's ToString text is placed into the resource text here, before the base
		/// constructor formats the message again with no parameters.
		/// </summary>
		public NoVatGroupDefinedException(EntityBase @object)
			: this(string.Format(Resources.NoVatGroupDefinedException, @object))
		{ }
		/// <exception cref="ArgumentNullException"><paramref name="message"/> is null.</exception>
		public NoVatGroupDefinedException(string message, params object[] parameters)
			: base(message, parameters)
		{ }
		public NoVatGroupDefinedException(Exception innerException, string message, params object[] parameters)
			: base(innerException, message, parameters)
		{ }
		public NoVatGroupDefinedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	///   When you get this exception, you're probably trying to serialize data from a Galsarix Faktura installation<br/>
	///   not having the same set of <see cref = "VatZone"/>s as the one issueing the serialization.
	/// </summary>
	public class NoVatZoneDefinedException : VatConfigurationException
	{
		/// <summary>
		/// The object's ToString text is placed into the resource text here, before the base
		/// constructor formats the message again with no parameters.
		/// </summary>
		public NoVatZoneDefinedException(EntityBase @object)
			: this(string.Format(Resources.NoVatZoneDefinedException, @object))
		{ }
		/// <exception cref="ArgumentNullException"><paramref name="message"/> is null.</exception>
		public NoVatZoneDefinedException(string message, params object[] parameters)
			: base(message, parameters)
		{ }
		public NoVatZoneDefinedException(Exception innerException, string message, params object[] parameters)
			: base(innerException, message, parameters)
		{ }
		public NoVatZoneDefinedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	///   Represents an internal rule of the system that stops a transaction from being closed because no other<br />
	///   objects may rely upon or hold references to the object in question.<br />
	/// </summary>
	/// <remarks>
	///   The different host designate which data-consistency rules are to be followed. So, the object 'CarBrand' might<br />
	///   be entitled with a <see cref = "ObjectCannotBeDeletedException">cannot-be-deleted</see> condition when reference by a <see cref = "Customer"/>,<br />
	///   while it is allowed to be deleted when referenced by a <see cref = "SalesReceipt"/>.
	/// </remarks>
	[Serializable]
	public class ObjectCannotBeDeletedException : UserMessageException
	{
		/// <summary>
		/// The object goes in as the first format parameter, so the resource text refers to it as
		/// {0}.
		/// </summary>
		public ObjectCannotBeDeletedException(DataObject obj)
			: base(Resources.ObjectCannotBeDeletedException, obj)
		{ }
		/// <summary>
		/// This constructor is protected, so only subclasses can supply their own text.
		/// ObjectIsInUseException uses it with a different resource.
		/// </summary>
		protected ObjectCannotBeDeletedException(string message, params object[] parameters)
			: base(message, parameters)
		{ }
		public ObjectCannotBeDeletedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	///   Represents an internal rule of the system that stops a transaction from being closed because other objects<br/>
	///   depends on or refers the object in question.<br/>
	/// </summary>
	[Serializable]
	public class ObjectIsInUseException : ObjectCannotBeDeletedException
	{
		/// <summary>
		/// Reuses the protected base constructor with its own resource, so a catch for
		/// ObjectCannotBeDeletedException also catches this one.
		/// </summary>
		public ObjectIsInUseException(DataObject obj)
			: base(Resources.ObjectIsInUseException, obj)
		{ }
		public ObjectIsInUseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	/// Thrown when trying to determine an available copy for a DataObjectCollection and a relevant copy has been skipped.
	/// </summary>
	[Serializable]
	public class PrivateSnapshotIsAlreadyInUseException : GalsarixFakturaException
	{
		public PrivateSnapshotIsAlreadyInUseException() { }
		/// <summary>
		/// <para>
		/// Initializes a new instance of the <see cref="PrivateSnapshotIsAlreadyInUseException"/> class with a specified error message.
		/// </para>
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public PrivateSnapshotIsAlreadyInUseException(string message)
			: base(message) { }
		/// <summary>
		/// <para>
		/// Initializes a new instance of the <see cref="PrivateSnapshotIsAlreadyInUseException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </para>
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		public PrivateSnapshotIsAlreadyInUseException(string message, Exception innerException)
			: base(message, innerException) { }
		/// <summary>
		/// <para>
		/// Initializes a new instance of the <see cref="PrivateSnapshotIsAlreadyInUseException"/> class with serialized data.
		/// </para>
		/// </summary>
		/// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
		/// <exception cref="System.ArgumentNullException">Thrown when the <paramref name="info"/> parameter is a null reference.</exception>
		public PrivateSnapshotIsAlreadyInUseException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}

	/// <summary>
	///   Thrown when there is something left to be balanced in a transaction perspective.
	/// </summary>
	[Serializable]
	public class SumOfAccountEntriesNotZeroException : UserMessageException
	{
		/// <summary>
		/// The default text comes from the resources.
		/// </summary>
		public SumOfAccountEntriesNotZeroException()
			: this(Resources.SumOfAccountEntriesNotZeroException)
		{ }
		/// <exception cref="ArgumentNullException">
		///   <paramref name="message"/> is null.
		///   <span class="caption">ApplicationException</span>
		/// </exception>
		public SumOfAccountEntriesNotZeroException(string message, params object[] parameters)
			: base(message, parameters)
		{ }
		public SumOfAccountEntriesNotZeroException(Exception innerException, string message, params object[] parameters)
			: base(innerException, message, parameters)
		{ }
		public SumOfAccountEntriesNotZeroException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	///   Primarily thrown for number-generation algorithms getting state  <see cref = "Account"/>s<br/>
	///   <see cref = "Account.Number">collision</see>.
	/// </summary>
	[Serializable]
	public class NumberAlreadyInUseException : UserMessageException
	{
		/// <summary>
		/// The resource text gets a generic object description as {0} and the colliding number as
		/// {1}.
		/// </summary>
		public NumberAlreadyInUseException(object number)
			: this(Resources.NumberAlreadyInUse, Resources.AnObject, number)
		{ }
		/// <exception cref="ArgumentNullException">
		///   <paramref name="message"/> is null.
		///   <span class="caption">ApplicationException</span>
		/// </exception>
		public NumberAlreadyInUseException(string message, params object[] parameters)
			: base(message, parameters)
		{ }
		public NumberAlreadyInUseException(Exception innerException, string message, params object[] parameters)
			: base(innerException, message, parameters)
		{ }
		public NumberAlreadyInUseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	///   Thrown when <see cref = "Account.Status"/> is not appropriate for executing an<br/>
	///   operation on the stated <see cref = "Account"/>
	/// </summary>
	[Serializable]
	public class ObjectIsLockedException : UserMessageException
	{
		/// <summary>
		/// The object fills {0} in the resource text.
		/// </summary>
		public ObjectIsLockedException(EntityBase obj)
			: base(Resources.ObjectIsLocked, obj)
		{ }
		public ObjectIsLockedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
		/// <summary>
		/// This overload uses the text about a date that differs from when the object was locked,
		/// with the object as {0}.
		/// </summary>
		public ObjectIsLockedException(EntityBase obj, bool isDateDifferent)
			: base(Strings.ErrorDateDifferentThanWhenLocked, obj)
		{ }
	}

	/// <summary>
	///   Thrown from the <see cref = "DatabaseManager"/> when an error arises during the upgrade process<br />
	///   for an appertaining SQL script.
	/// </summary>
	[Serializable]
	public class FailedToUpdateDatabaseException : GalsarixFakturaException
	{
		private readonly string path;

		/// <summary>
		/// Path stays null when this constructor is used.
		/// </summary>
		public FailedToUpdateDatabaseException()
		{ }
		/// <summary>
		/// The path is kept both in the message and in the Path property, so callers can read it
		/// without parsing the text.
		/// </summary>
		public FailedToUpdateDatabaseException(string path, Exception innerException)
			: base(string.Format(Resources.FailedToUpdateDatabaseException, path), innerException)
		{
			this.path = path;
		}
		public string Path
		{
			get { return path; }
		}
	}

	/// <summary>
	///   Thrown from the <see cref = "DatabaseManager"/> when an error arises during the create process<br />
	///   for an Galsarix Faktura database.
	/// </summary>
	[Serializable]
	public class FailedToCreateDatabaseException : GalsarixFakturaException
	{
		private readonly string path;

		/// <summary>
		/// Path stays null when this constructor is used.
		/// </summary>
		public FailedToCreateDatabaseException()
		{ }
		/// <summary>
		/// The path is kept both in the message and in the Path property.
		/// </summary>
		public FailedToCreateDatabaseException(string path, Exception innerException)
			: base(string.Format(Resources.FailedToCreateDatabaseException, path), innerException)
		{
			this.path = path;
		}
		public string Path
		{
			get { return path; }
		}
	}

	/// <summary>
	/// This exception is thrown if there is no valid license for the selected database
	/// </summary>
	[Serializable]
	public class ValidLicenseNotFoundException : UserMessageException
	{
		/// <summary>
		/// Creates a new instance of ValidLicenseNotFoundException
		/// </summary>
		/// <param name="companyProfile">The CompanyProfile in question</param>
		public ValidLicenseNotFoundException(CompanyProfile companyProfile)
			: base(String.Format(Resources.ValidLicenseNotFound, companyProfile.Name)) { }
	}
}
