/*
 * Records a customer payment, numbered from the company's payment series, with its amount mirrored
 * negatively on the account.
 */
#region Using Directives

using System;

#endregion

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Summary description for Payment.
	/// </summary>
	public abstract class Payment : SimpleAccountEntry
	{
		#region Persistent Properties
		public abstract decimal Amount { get; }
		#endregion

		protected virtual void OnCreate(Customer customer, DateTime date, decimal amount)
		{
            OnCreate_Common(customer, customer.CompanyProfile.PaymentNumberSeries);
			Date = date;
			SetProtectedProperty("Amount", amount);
			// The account amount has the opposite sign to Amount; a payment of 100 is booked as
			// -100.
			SetProtectedProperty("AccountAmount", -amount);
		}	
	}
}
