#region Using Directives

using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Data.Entities;
using Alrato.Ff.Localization;

#endregion

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Summary description for Address.
	/// </summary>
	public abstract class Address : SnapshotBase
	{
        #region Persistent Properties

        [Nullable(true)]
        [Length(60)]
        public abstract string Address1 { get; set; }

        [Nullable(true)]
        [Length(60)]
        public abstract string Address2 { get; set; }

        [Nullable(true)]
        [Length(60)]
        public abstract string Address3 { get; set; }

        [Nullable(true)]
        [Length(60)]
        public abstract string City { get; set; }

        [Nullable(true), Indexed]
        [Length(10)]
        public abstract string PostalCode { get; set; }

        [Nullable(true)]
        [Length(30)]
        public abstract string Country { get; set; }

        [Nullable(true), BlockDeletion]
        public abstract VatZone VatZone { get; set; }

		#endregion

		protected virtual void OnCreate(IDataObject owner, string address1, string address2, string address3, string city,
			string postalCode, string country, VatZone vatZone)
		{
            OnCreate(owner);
			Address1			= address1;
			Address2			= address2;
			Address3			= address3;
			City				= city;
			PostalCode			= postalCode;
			Country				= country;
			VatZone				= vatZone;
		}

        protected virtual void OnCreate(DataObjectCollection<Address> collection, string address1, string address2, string address3, string city,
            string postalCode, string country, VatZone vatZone)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            OnCreate(collection.Owner, address1, address2, address3, city, postalCode, country, vatZone);
            collection.Add(this);
        }

        #region Calculated Properties
        [NotPersistent]
        public virtual string AsString
        {
            get { return ToString(); }
        }

        [NotPersistent]
        public virtual string AsLabel
        {
            get { return ToString(); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Blank lines are left out and each line that remains ends in CRLF; postal code and city
        /// share one line, which is dropped only if both are empty or whitespace.
        /// </summary>
        public override string ToString()
        {
            return AppendAddressLine(Address1) + AppendAddressLine(Address2) + AppendAddressLine(Address3) + AppendAddressLine(string.Format("{0} {1}", PostalCode, City)) + AppendAddressLine(Country);
        }

		public static string AppendAddressLine(string s)
		{
			// Null, empty and whitespace-only lines all give an empty string, so they leave no
			// blank gap.
			if (string.IsNullOrEmpty(s) || s.Trim() == string.Empty)
				return string.Empty;
			return s + "\r\n";
		}

        #endregion

        /// <summary>
        /// Use this when you want to snapshot an address.
        /// </summary>
        [Transactional(TransactionMode.Weak)]
        public Address GetSnapshot()
        {
            return (Address) base.GetSnapshot();
        }

        /// <summary>
        /// Use this when you need to snapshot an address where the snapshot will not be tied to the
        /// current transaction but rather just be saved when this <see cref="Session" />.<see cref="Session.SaveChanges" />
        /// is next called. Common use: Your snapshot object is not supposed to be snapshotted.
        /// </summary>
        [Transactional(TransactionMode.Weak)]
        public Address CreatePrivateSnapshot()
        {
            return (Address) base.CreatePrivateSnapshot();
        }

    }
}
