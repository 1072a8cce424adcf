namespace Alrato.Ff.Core.Entities
{
	/// <summary>
	/// Lower bounds of the document status of turnover entries: Draft takes drafts in,
	/// Real only documents that were sent (the values of DocumentStatus).
	/// </summary>
	public enum InvoiceStatus
	{
		Draft = (int)DocumentStatus.Draft,

		Real = (int)DocumentStatus.Sent
	}
}
