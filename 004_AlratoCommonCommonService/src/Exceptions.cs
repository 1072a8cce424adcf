// The exceptions of Alrato.Common: the root of the program's exception tree and the faults of the
// online service that OnlineService.ConvertException maps to exceptions (their properties are read by
// BootStrapper.HandleException).
using System;
using System.Runtime.Serialization;

namespace Alrato.Common.Exceptions {

    /// <summary>
    /// Root of the program's exception tree: every exception in this file derives from it, so
    /// catching FsException catches all of them.
    /// </summary>
    [Serializable]
    public class FsException : Exception {
        public FsException() {
        }

        public FsException(string message)
            : base(message) {
        }

        public FsException(string message, Exception innerException)
            : base(message, innerException) {
        }

        /// <summary>
        /// Serialization constructor that lets the base Exception rebuild its message and inner
        /// exception from SerializationInfo.
        /// </summary>
        protected FsException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }
    }

    /// <summary>Thrown by a constructor that must not be used to create an object of the given type.</summary>
    [Serializable]
    public class UseOfInvalidConstructorException : FsException {
        /// <summary>
        /// The type is formatted through its ToString, which for a Type gives its full name, so the
        /// message names the exact class.
        /// </summary>
        public UseOfInvalidConstructorException(Type type)
            : base(string.Format("This constructor of {0} must not be used.", type)) {
        }
    }

    /// <summary>A message of the online service meant for the user, shown as it is.</summary>
    [Serializable]
    public class UserMessageException : FsException {
        /// <summary>
        /// The message is passed through unchanged, so the service's text is what the user sees.
        /// </summary>
        public UserMessageException(string message)
            : base(message) {
        }
    }

    [Serializable]
    public class InvalidCredentialsException : FsException {
        public InvalidCredentialsException()
            : base("The e-mail address or the password is wrong.") {
        }
    }

    [Serializable]
    public class EmailAddressNotValidException : FsException {
        public EmailAddressNotValidException(string email)
            : base(string.Format("'{0}' is not a valid e-mail address.", email)) {
            // Kept apart from Message so a handler can use the address without parsing the text.
            Email = email;
        }

        public string Email { get; private set; }
    }

    [Serializable]
    public class EmailIsAlreadyRegisteredException : FsException {
        public EmailIsAlreadyRegisteredException(string email)
            : base(string.Format("The e-mail address '{0}' is already registered.", email)) {
            Email = email;
        }

        public string Email { get; private set; }
    }

    [Serializable]
    public class EmailIsNotRegisteredException : FsException {
        public EmailIsNotRegisteredException(string email)
            : base(string.Format("The e-mail address '{0}' is not registered.", email)) {
            Email = email;
        }

        public string Email { get; private set; }
    }

    [Serializable]
    public class LicenseIsDeniedException : FsException {
        /// <summary>
        /// Every combination of the two flags gives the same message; a handler tells the cases
        /// apart only by Trial and AlreadyRequested.
        /// </summary>
        public LicenseIsDeniedException(bool trial, bool alreadyRequested)
            : base("The license was denied.") {
            Trial = trial;
            AlreadyRequested = alreadyRequested;
        }

        public bool Trial { get; private set; }

        public bool AlreadyRequested { get; private set; }
    }

    [Serializable]
    public class LicenseTemplateNotFoundException : FsException {
        public LicenseTemplateNotFoundException()
            : base("The license template was not found.") {
        }
    }

    [Serializable]
    public class OrganisationNumberAlreadyExistsException : FsException {
        /// <summary>
        /// The format puts companyName in slot {1} and email in slot {2}, so the message reads
        /// number, then company, then the e-mail in parentheses, even though the constructor's
        /// parameters are ordered number, email, company.
        /// </summary>
        public OrganisationNumberAlreadyExistsException(string organisationNumber, string email, string companyName)
            : base(string.Format("The organisation number {0} is already registered for {1} ({2}).", organisationNumber, companyName, email)) {
            OrganisationNumber = organisationNumber;
            Email = email;
            CompanyName = companyName;
        }

        public string OrganisationNumber { get; private set; }

        public string Email { get; private set; }

        public string CompanyName { get; private set; }
    }

    [Serializable]
    public class InvalidLicenseKeyException : FsException {
        /// <summary>
        /// The fixed text is the only content: this exception carries no key or other detail.
        /// </summary>
        public InvalidLicenseKeyException()
            : base("The license key is not valid.") {
        }
    }
}
