using System;
using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Data.Entities;
using Alrato.Data.Services;
using Alrato.Ff.Core.Services;

namespace Alrato.Ff.Core.Entities
{
    public abstract class BankAccount : OwnedEntity
    {
        // basic user data
        /// <summary>
        /// gets or sets the bank code of the bank containing the bank account
        /// </summary>
        [Length(15)]
        public abstract string BankCode { get; set; }

        /// <summary>
        /// gets or sets the name of the bank containing the bank account
        /// </summary>
        [Length(50)]
        public abstract string BankName { get; set; }

        /// <summary>
        /// gets or sets the name of the account holder of the bank account
        /// </summary>
        [Length(50)]
        public abstract string AccountHolder { get; set; }

        /// <summary>
        /// gets or sets the account number of the bank account
        /// </summary>
        [Length(20)]
        public abstract string AccountNumber { get; set; }

        /// <summary>
        /// gets or sets the BIC (Business Identifier Code) of the bank account
        /// </summary>
        [Length(15)]
        public abstract string BIC { get; set; }

        /// <summary>
        /// gets or sets the IBAN (International Bank Account Number) of the bank account
        /// </summary>
        [Length(40)]
        public abstract string IBAN { get; set; }

        protected virtual void OnCreate(DataObjectCollection<BankAccount> collection)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");
            // The collection's owner becomes the Owner of the account before it is added to the
            // collection.
            OnCreate((IDataObject)collection.Owner);
            collection.Add(this);
        }

        public override string ToString()
        {
            // Only non-empty fields produce a line, each with a German label and ending in "\n".
            string str = null;
            if (!string.IsNullOrEmpty(AccountHolder))
                str += "Kontoinhaber: " + AccountHolder + "\n";
            if (!string.IsNullOrEmpty(AccountNumber))
                str += "Kontonummer: " + AccountNumber + "\n";
            if (!string.IsNullOrEmpty(BankCode))
                str += "Bankleitzahl: " + BankCode + "\n";
            if (!string.IsNullOrEmpty(BankName))
                str += "Kreditinstitut: " + BankName + "\n";
            if (!string.IsNullOrEmpty(IBAN))
                str += "IBAN: " + IBAN + "\n";
            if (!string.IsNullOrEmpty(BIC))
                str += "BIC: " + BIC + "\n";
            // With all fields empty this leaves "\n", so the trim below yields an empty string
            // instead of failing.
            str = str ?? "\n";
            // Removes the trailing newline of the last line.
            return str.Substring(0, str.Length - 1);
        }
    }
}
