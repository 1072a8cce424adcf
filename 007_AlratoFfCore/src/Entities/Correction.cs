using DataObjects.NET;
using DataObjects.NET.Attributes;
using Alrato.Ff.Core;

namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Corrects the amount of a <see cref="Customer"/> that has a <see cref="DocumentStatus.Paid">paid</see> <see cref="AccountEntryStatus">account status</see> at the moment of issue.
	/// </summary>
	public abstract class Correction : SimpleAccountEntry
	{
		/// <summary>
		/// Gets correction amount.
		/// </summary>
		/// <value>The correction amount.</value>
		/// <remarks>
		/// <para>The correction amount is real(not gross) amount that should be removed from the <see cref="AccountAmount">account amount</see>.</para>
		/// <para>The amount is unaltered when the issued correction amount is lower or equal to the <see cref="AccountAmount">account amount</see>.</para>
		/// <para>The amount is increased when issued correction amount is higher than the <see cref="AccountAmount">account amount</see>.</para>
		/// </remarks>
		public abstract decimal Amount { get; }

		/// <summary>
		/// Raises the <see cref="EntityBase.Create">DO.NET Create event</see> and initializes this instance.
		/// </summary>
		protected virtual void OnCreate(Customer customer, decimal amount)
		{
			// There is no null check here, so a null customer fails on the CompanyProfile access
			// before OnCreate_Common can validate it.
			OnCreate_Common(customer, customer.CompanyProfile.CorrectionNumberSeries);

			SetProtectedProperty("Amount", amount);
			// The account amount is the negated correction amount. For example, correcting 50
			// books -50 on the account.
			SetProtectedProperty("AccountAmount", -amount);
		}
	}
}
