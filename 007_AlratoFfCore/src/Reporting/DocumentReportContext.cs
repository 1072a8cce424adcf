/*
 * Builds report output for one business document. The context starts with the document's currency
 * and publishes the document as the "document" data source. On each GetReportParameter request it
 * supplies the style document. Templates fetched through GetReportTemplate or RenderPageHeader get
 * the style document's stylesheet and per-control GenerateScript before rendering. Placeholder
 * text in footers and payment terms is expanded by ReportingUtils.Resolve, calling back into
 * resolvers here, and unknown document functions fall through to the static
 * ResolveDocumentFunction event. RenderDocument switches the session and thread cultures to the
 * document language for the whole render.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.DOM;

using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Properties;
using Alrato.Ff.Core.Services;

using Document = Alrato.Ff.Core.Entities.Document;
using ReportDocument = PerpetuumSoft.Reporting.DOM.Document;

namespace Alrato.Ff.Core.Reporting
{
	public class DocumentReportContext : ReportContext
	{
		/// <summary>
		/// Picks the currency for the base context. Sales documents and reminders carry their own
		/// currency; any other document falls back to the company profile's base currency.
		/// </summary>
		static Currency GetCurrency(Document document)
		{
			if (document is SalesDocument)
			{
				return ((SalesDocument)document).Currency;
			}

			if (document is Reminder)
			{
				return ((Reminder)document).Currency;
			}

			return document.CompanyProfile.BaseCurrency;
		}

		public DocumentReportContext(Document document, ReportDocument template)
			: base(document.Session, template, GetCurrency(document))
		{
			Document = document;
			// Exposes the entity to templates under the data source name "document".
			ReportManager.DataSources.Add("document", document);

			ReportManager.GetReportParameter += ReportManagerOnGetReportParameter;
		}

		/// <summary>
		/// Runs when the report manager collects parameters. It first adds the style document as a
		/// StyleDocument parameter. It then overwrites any parameter whose name also exists among
		/// the style document's parameters with that parameter's value, so the style document's
		/// settings win over the template's. StyleDocument itself is added before the loop, so it
		/// also takes part in that pass.
		/// </summary>
		private void ReportManagerOnGetReportParameter(object sender, GetReportParameterEventArgs args)
		{
			ReportDocument styleDoc = GetStyleDoc();
			args.Parameters.Add(new Parameter
			                    	{
			                    		ParameterType = typeof (ReportDocument).FullName,
			                    		Name = "StyleDocument",
			                    		Value = styleDoc
			                    	});

			ParameterCollection styleParams = styleDoc.Parameters;
			foreach (Parameter parameter in args.Parameters)
			{
				Parameter styleParam = styleParams[parameter.Name];
				if (styleParam != null)
				{
					parameter.Value = styleParam.GetValue();
				}
			}
		}

		/// <summary>
		/// Returns null when the active context is a plain ReportContext or another subclass,
		/// because of the as cast.
		/// </summary>
		public static new DocumentReportContext Current
		{
			get { return ReportContext.Current as DocumentReportContext; }
		}

		/// <summary>
		/// Fetches the default page header for this document, applies the current stylesheet and
		/// scripts to it, and renders it as a sub-template.
		/// </summary>
		public ReportDocument RenderPageHeader()
		{
			ReportDocument pageHeader = ReportingService.TemplateSource.GetDefaultPageHeader(Document);
			SetStyleSheet(pageHeader);

			return RenderSubTemplate(pageHeader);
		}

		public Document Document { get; private set; }

		public double MasterHeaderHeight { get; set; }

		public double LastPageEmptySpace { get; set; }

		public double HeightUsedByLogo { get; set; }

		/// <summary>
		/// Counts columns by the highest-numbered non-empty footer, not by how many are filled.
		/// With only Footer1 and Footer3 set, the result is 3. Returns 0 when all four are null or
		/// empty.
		/// </summary>
		public int FooterColumns
		{
			get
			{
				DocumentLayout docLayout = Document.DocumentLayout;

				if (!string.IsNullOrEmpty(docLayout.Footer4Resolved))
				{
					return 4;
				}

				if (!string.IsNullOrEmpty(docLayout.Footer3Resolved))
				{
					return 3;
				}

				if (!string.IsNullOrEmpty(docLayout.Footer2Resolved))
				{
					return 2;
				}

				return string.IsNullOrEmpty(docLayout.Footer1Resolved) ? 0 : 1;
			}
		}

		/// <summary>
		/// Maps a 1-based column to its resolved footer text and expands the document functions in
		/// it. Any column outside 1 to 4 throws ArgumentOutOfRangeException.
		/// </summary>
		public string ResolveFooterText(int column)
		{
			DocumentLayout docLayout = Document.DocumentLayout;
			string footerText;

			switch (column)
			{
				case 1:
					footerText = docLayout.Footer1Resolved;
					break;
				case 2:
					footerText = docLayout.Footer2Resolved;
					break;
				case 3:
					footerText = docLayout.Footer3Resolved;
					break;
				case 4:
					footerText = docLayout.Footer4Resolved;
					break;
				default:
					throw new ArgumentOutOfRangeException("column");
			}

			return ResolveText(footerText);
		}

		/// <summary>
		/// Expands function placeholders through ReportingUtils.Resolve, using the instance
		/// callback below for each function it reports.
		/// </summary>
		public string ResolveText(string text)
		{
			return ReportingUtils.Resolve(text, ResolveDocumentFunctions);
		}

		/// <summary>
		/// The built-in names are tried first. Only when none match is the static
		/// ResolveDocumentFunction event raised, and a subscriber's non-null Value replaces the
		/// text. If neither handles the name, the incoming value is returned unchanged.
		/// </summary>
		string ResolveDocumentFunctions(Group functionNameGroup, Group indexGroup, Group formattingGroup, string value)
		{
			Document document = Document;
			string functionName = functionNameGroup.Value;

			if (!ResolveDocumentFunctions(document, functionName, indexGroup, formattingGroup, ref value))
			{
				// Copied to a local so the null check and the call use the same delegate list.
				var handler = ResolveDocumentFunction;
				if (handler != null)
				{
					var args = new ResolveFunctionEventArgs(this, functionName, value);
					handler(this, args);
					if (args.Value != null)
					{
						value = args.Value;
					}
				}
			}

			return value;
		}

		/// <summary>
		/// Sets value for a known document function name and returns true; for an unknown name it
		/// returns false and leaves value untouched. Names are matched by exact string equality
		/// against resource strings. A known name can still leave value unchanged, as with payment
		/// or delivery terms when the document type has no PaymentTerms field or its terms are
		/// null.
		/// </summary>
		public static bool ResolveDocumentFunctions(Document document, string functionName, Group indexGroup, Group formattingGroup, ref string value)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}

			bool result = true;

			if (functionName == Resources.LayoutFunctionCompanyName)
			{
				value = document.CompanyProfile.Name;
			}
			else
				if (functionName == Resources.LayoutFunctionDocumentName)
				{
					value = document.Name;
				}
				else
					if (functionName == Resources.LayoutFunctionCompanyAddress)
					{
						value = document.CompanyProfile.Address.ToString();
					}
					else
						if (functionName == Resources.LayoutFunctionBankAccounts)
						{
							value = ReportingUtils.ResolveCollection(document.CompanyProfile.BankAccounts, indexGroup, "\n\n");
						}
						else
							if (functionName == Resources.LayoutFunctionEmailAddresses)
							{
								value = ReportingUtils.ResolveCollection(document.CompanyProfile.EmailAddresses, indexGroup, "\n");
							}
							else
								if (functionName == Resources.LayoutFunctionPhoneNumbers)
								{
									value = ReportingUtils.ResolveCollection(document.CompanyProfile.PhoneNumbers, indexGroup, "\n");
								}
								else
									if (functionName == Resources.LayoutFunctionCustomerName)
									{
										value = document.Customer == null ? string.Empty : document.Customer.Name;
									}
									else
										if (functionName == Resources.LayoutFunctionContactPerson)
										{
											value = document.Customer == null ? string.Empty : document.Customer.ContactPerson;
										}
										else
											if (functionName == Resources.LayoutFunctionBillingAddress)
											{
												// For a delivery note, Address holds the delivery
												// address and BillingAddress holds the billing one;
												// for every other document type, Address is the
												// billing address. A null address yields an empty
												// string.
												if (document is DeliveryNote)
												{
													value = ((DeliveryNote)document).BillingAddress == null
													        	? string.Empty
													        	: ((DeliveryNote)document).BillingAddress.AsString;
												}
												else
												{
													value = document.Address == null ? string.Empty : document.Address.AsString;
												}
											}
											else
												if (functionName == Resources.LayoutFunctionDeliveryAddress)
												{
													// Only delivery notes and invoices yield a delivery
													// address here; any other document type resolves to
													// an empty string.
													if (document is DeliveryNote)
													{
														value = document.Address == null ? string.Empty : document.Address.AsString;
													}
													else
														if (document is Invoice)
														{
															value = ((Invoice)document).DeliveryAddress == null
															        	? string.Empty
															        	: ((Invoice)document).DeliveryAddress.AsString;
														}
														else
														{
															value = string.Empty;
														}
												}
												else
													if (functionName == Resources.LayoutFunctionDirector)
													{
														value = document.CompanyProfile.Director;
													}
													else
														if (functionName == Resources.LayoutFunctionOwner)
														{
															value = document.CompanyProfile.Owner;
														}
														else
															if (functionName == Resources.LayoutFunctionCompanyRegisterName)
															{
																value = document.CompanyProfile.CompanyRegisterName;
															}
															else
																if (functionName == Resources.LayoutFunctionCompanyRegisterId)
																{
																	value = document.CompanyProfile.CompanyRegisterId;
																}
																else
																	if (functionName == Resources.LayoutFunctionTaxNumber)
																	{
																		value = document.CompanyProfile.TaxNumber;
																	}
																	else
																		if (functionName == Resources.LayoutFunctionVatNumber)
																		{
																			value = document.CompanyProfile.VatNumber;
																		}
																		else
																			if (functionName == Localization.Strings.LayoutFunctionPaymentTerms)
																			{
																				// Checks the type metadata for a PaymentTerms field
																				// first, so GetProperty is only read on document
																				// types that have one.
																				if (document.Type.Fields["PaymentTerms"] != null)
																				{
																					var terms = (PaymentTerms)document.GetProperty("PaymentTerms");
																					if (terms != null)
																					{
																						value = ResolvePaymentTerms(document, terms, terms.Text);
																					}
																				}
																			}
																			else
																				if (functionName == Localization.Strings.LayoutFunctionDeliveryTerms)
																				{
																					if (document.Type.Fields["PaymentTerms"] != null)
																					{
																						var terms = (PaymentTerms)document.GetProperty("PaymentTerms");
																						if (terms != null)
																						{
																							value = ResolvePaymentTerms(document, terms, terms.DeliveryTerms);
																						}
																					}
																				}
																				else
																					if (functionName == Resources.LayoutFunctionVatComment)
																					{
																						// Starts empty, so non-sales documents and documents
																						// with VatMode.NoVat resolve to no text.
																						value = string.Empty;

																						var salesDoc = document as SalesDocument;
																						if (salesDoc != null && salesDoc.VatMode != VatMode.NoVat)
																						{
																							VatService vatService = document.Session.GetService<VatService>();

																							var comments = new List<VatCodeReference>();

																							// Collects each distinct VAT code reference once, in
																							// order of first appearance among the items, relying
																							// on VatCodeReference equality for Contains. Items
																							// with codes A, B, A give the list A, B.
																							foreach (SalesItem item in salesDoc.Items)
																							{
																								VatCodeReference codeRef = vatService.GetCodeReference
																								(salesDoc.VatZone, item.VatGroup, salesDoc.Date, true);
																							
																								if (!comments.Contains(codeRef))
																								{
																									comments.Add(codeRef);																							
																								}                                        
																							}

																							// Joins the non-empty comments with single spaces,
																							// so comments "x", "" and "y" give "x y" with no
																							// doubled space.
																							foreach (var codeRef in comments)
																							{
																								if (!string.IsNullOrEmpty(codeRef.Comment))
																								{
																									value = value + (value.Length > 0 ? " " : string.Empty) + codeRef.Comment;
																								}
																							}
																						}
																					}
																					else
																						if (functionName == Resources.LayoutFunctionCustomerVatNumber)
																						{
																							value = document.Customer == null ? string.Empty : document.Customer.VatNumber;
																						}																					
																						else
																						{
																							// An unknown name lets the instance callback fall
																							// back to the ResolveDocumentFunction event.
																							result = false;
																						}

			return result;
		}

		/// <summary>
		/// Raised only for names the built-in resolver does not know; a subscriber supplies text by
		/// setting Value.
		/// </summary>
		public static event EventHandler<ResolveFunctionEventArgs> ResolveDocumentFunction;

		/// <summary>
		/// Raised with a null sender from GetDocumentFunctions, before the list is sorted.
		/// </summary>
		public static event EventHandler<ListFunctionsEventArgs> ListDocumentFunctions;

		/// <summary>
		/// Builds the built-in document function names and wraps the list in the event args for
		/// ListDocumentFunctions subscribers. It then sorts the list with string.CompareTo, which
		/// compares using the current culture. A fresh list is built on every call.
		/// </summary>
		public static List<string> GetDocumentFunctions()
		{
			List<string> functions = new List<string>
			                         	{
			                         		Resources.LayoutFunctionBankAccounts,
			                         		Resources.LayoutFunctionBillingAddress,
			                         		Resources.LayoutFunctionCompanyAddress,
			                         		Resources.LayoutFunctionCompanyName,
			                         		Resources.LayoutFunctionCompanyRegisterId,
			                         		Resources.LayoutFunctionCompanyRegisterName,
			                         		Resources.LayoutFunctionContactPerson,
			                         		Resources.LayoutFunctionCustomerName,
                                            Resources.LayoutFunctionCustomerVatNumber,
			                         		Resources.LayoutFunctionDocumentName,
			                         		Resources.LayoutFunctionDeliveryAddress,
			                         		Resources.LayoutFunctionDirector,
			                         		Resources.LayoutFunctionEmailAddresses,
			                         		Resources.LayoutFunctionOwner,
			                         		Resources.LayoutFunctionPhoneNumbers,
			                         		Resources.LayoutFunctionTaxNumber,
			                         		Resources.LayoutFunctionVatNumber,                                            
			                         		Resources.LayoutFunctionVatComment,
			                         		Localization.Strings.LayoutFunctionDeliveryTerms,
			                         		Localization.Strings.LayoutFunctionPaymentTerms		                         		
			                         	};

			var args = new ListFunctionsEventArgs(functions);
			if (ListDocumentFunctions != null)
			{
				ListDocumentFunctions(null, args);
			}

			functions.Sort((x, y) => x.CompareTo(y));

			return functions;
		}

		/// <summary>
		/// Expands the payment terms text against this context's document; a null Text is treated
		/// as empty by ResolvePaymentTerms.
		/// </summary>
		public string ResolvePaymentTermsText(PaymentTerms terms)
		{
			return ResolvePaymentTerms(Document, terms, terms.Text);
		}

		public string ResolveDeliveryTermsText(PaymentTerms terms)
		{
			return ResolvePaymentTerms(Document, terms, terms.DeliveryTerms);
		}

		/// <summary>
		/// Expands payment-terms placeholders in text for the given document and terms. Money and
		/// discount functions accept an optional "N%" formatting that scales the result, with 100%
		/// as the default. Dates and numbers are formatted in the thread culture, which
		/// RenderDocument sets to the document language during a render. Unrecognised names keep
		/// the incoming value.
		/// </summary>
		public static string ResolvePaymentTerms(Document document, PaymentTerms terms, string text)
		{
			return ReportingUtils.Resolve(text ?? string.Empty,
				delegate(Group functionNameGroup, Group indexGroup, Group formattingGroup, string value)
					{
						if (functionNameGroup.Value == Resources.PaymentTermsFunctionDaysCredit)
						{
							value = terms.DaysCredit.ToString();
						}
						else
							if (functionNameGroup.Value == Resources.PaymentTermsFunctionDateDue)
							{
								// The due date is the document date plus DaysCredit, so a document
								// dated the 1st with 14 days credit is due on the 15th. It is
								// shown as a short date.
								value = document.Date.AddDays(terms.DaysCredit).ToShortDateString();
							}
							else
								if (functionNameGroup.Value == Resources.PaymentTermsFunctionCashDiscountDateDue)
								{
									value = document.Date.AddDays(terms.CashDiscountDays).ToShortDateString();
								}
								else
									if (functionNameGroup.Value == Resources.PaymentTermsFunctionCashDiscountDays)
									{
										value = terms.CashDiscountDays.ToString();
									}
									else
									{
										// Scale factor: formatting "50%" gives 0.5. Formatting
										// that is absent, or is not digits followed by %, leaves
										// the factor at 1.
										decimal percent = 1m;
										if (formattingGroup.Success)
										{
											Match percentMatch = Regex.Match(formattingGroup.Value, @"^(?<number>[0-9]+)%$");
											if (percentMatch.Success)
											{
												percent = decimal.Parse(percentMatch.Groups["number"].Value) / 100;
											}
										}

										if (functionNameGroup.Value == Resources.PaymentTermsFunctionCashDiscount)
										{
											decimal amount = terms.CashDiscount * percent;
											// CashDiscount is a fraction shown with the "p"
											// format, so 0.03 displays as 3 percent in the
											// culture's style.
											value = amount.ToString("p");
										}
										else
											if (functionNameGroup.Value == Resources.PaymentTermsFunctionNetAmount)
											{
												// The net, gross, rounded, rounding, cash credit and
												// cash credit amount functions cast the document to
												// SalesDocument. For any other document type these
												// names throw InvalidCastException.
												decimal amount = Calc.RoundMoney(((SalesDocument) document).NetTotal * percent);
												value = amount.ToString("n");
											}
											else
												if (functionNameGroup.Value == Resources.PaymentTermsFunctionGrossAmount)
												{
													decimal amount =
														Calc.RoundMoney(((SalesDocument) document).GrossTotal * percent);
													value = amount.ToString("n");
												}
												else
													if (functionNameGroup.Value == Localization.Strings.PaymentTermsFunctionRoundedGrossAmount)
													{
														// The rounded total and the rounding amount ignore
														// the percent factor.
														decimal amount = ((SalesDocument)document).RoundedTotal;
														value = amount.ToString("n");
													}
													else
														if (functionNameGroup.Value == Localization.Strings.PaymentTermsFunctionRoundingAmount)
														{
															decimal amount = ((SalesDocument)document).RoundingAmount;
															value = amount.ToString("n");
														}
														else
															if (functionNameGroup.Value == Resources.PaymentTermsFunctionCashCredit)
															{
																// Cash credit is the discount itself: GrossTotal 200
																// with CashDiscount 0.03 gives 6. With "50%"
																// formatting it gives 3, rounded by Calc.RoundMoney
																// after scaling.
																decimal amount =
																	((SalesDocument) document).GrossTotal*terms.CashDiscount;
																value = (Calc.RoundMoney(amount*percent)).ToString("n");
															}
															else
																if (functionNameGroup.Value == Resources.PaymentTermsFunctionCashCreditAmount)
																{
																	// Cash credit amount is what remains after the
																	// discount: 200 × 0.97 = 194, or 97 with "50%".
																	decimal amount =
																		((SalesDocument) document).GrossTotal*(1 - terms.CashDiscount);
																	value = (Calc.RoundMoney(amount*percent)).ToString("n");
																}
									}

						return value;
					});
		}

		/// <summary>
		/// Unlike GetDocumentFunctions, this list has no event hook; the fixed names are sorted
		/// with the current culture's string comparison.
		/// </summary>
		public static List<string> GetPaymentTermsFunctions()
		{
			List<string> functions = new List<string>
			                         	{
			                         		Resources.PaymentTermsFunctionCashDiscount,
			                         		Resources.PaymentTermsFunctionCashDiscountDateDue,
			                         		Resources.PaymentTermsFunctionCashDiscountDays,
			                         		Resources.PaymentTermsFunctionDateDue,
			                         		Resources.PaymentTermsFunctionDaysCredit,
			                         		Resources.PaymentTermsFunctionCashCreditAmount,
			                         		Resources.PaymentTermsFunctionCashCredit,
			                         		Resources.PaymentTermsFunctionNetAmount,
			                         		Resources.PaymentTermsFunctionGrossAmount,
			                         		Localization.Strings.PaymentTermsFunctionRoundingAmount,
			                         		Localization.Strings.PaymentTermsFunctionRoundedGrossAmount
			                         	};


			functions.Sort((x, y) => x.CompareTo(y));

			return functions;
		}

		/// <summary>
		/// Switches the session culture and both thread cultures to the document language for the
		/// render. The finally block restores the previous session culture even when rendering
		/// throws. The thread cultures are then set from that restored session culture, not from
		/// values saved from the thread.
		/// </summary>
		public override ReportDocument RenderDocument()
		{
			// set culture according to document language
			var oldCulture = Session.Culture;
			Session.Culture = Document.Language.Culture;
			System.Threading.Thread.CurrentThread.CurrentCulture = Session.Culture.Info;
			System.Threading.Thread.CurrentThread.CurrentUICulture = Session.Culture.Info;
			try
			{
				return base.RenderDocument();
			}
			finally
			{
				Session.Culture = oldCulture;
				System.Threading.Thread.CurrentThread.CurrentCulture = Session.Culture.Info;
				System.Threading.Thread.CurrentThread.CurrentUICulture = Session.Culture.Info;
			}
		}

		/// <summary>
		/// Uses the document layout's resolved template as the theme, so each named template comes
		/// from the document's own theme with its style applied.
		/// </summary>
		public override ReportDocument GetReportTemplate(string templateName)
		{
			return GetReportTemplate(Document.DocumentLayout.TemplateResolved, templateName);
		}

		public ReportDocument GetReportTemplate(string themeName, string templateName)
		{
			ReportDocument document = ReportingService.TemplateSource.GetReportTemplate(themeName, templateName);
			SetStyleSheet(document);

			return document;
		}

		/// <summary>
		/// Copies the style document's StyleSheet onto the template. It then scans the controls on
		/// the style document's first page, whose names take the form Template_Control_Child. When
		/// the first part equals template.Name, the remaining parts are walked from the template's
		/// first page with ControlByName, and the style control's GenerateScript is appended to the
		/// control found. "Letter_Header_Title" on template "Letter" reaches Header, then Title. A
		/// name of just "Letter" targets the page itself, and a lookup that returns null skips the
		/// entry.
		/// </summary>
		void SetStyleSheet(ReportDocument template)
		{
			ReportDocument styleDocument = GetStyleDoc();
			template.StyleSheet = styleDocument.StyleSheet;

			Page page = (Page) styleDocument.Pages[0];
			foreach (ReportControl control in page.Controls)
			{
				string[] parts = control.Name.Split('_');
				if (template.Name == parts[0])
				{
					Page templatePage = (Page) template.Pages[0];

					ReportControl containee = templatePage;

					// The update clause resolves parts[i] before advancing i, so the loop stops
					// after the last part or as soon as a lookup returns null.
					for (int i = 1; i < parts.Length && containee != null; containee = containee.ControlByName(parts[i]), i++)
					{
						;
					}

					if (containee != null)
					{
						containee.GenerateScript += control.GenerateScript;
					}
				}
			}
		}

		/// <summary>
		/// Looks up the style document named by the layout's resolved style sheet through the
		/// template source.
		/// </summary>
		ReportDocument GetStyleDoc()
		{
			string styleSheet = Document.DocumentLayout.StyleSheetResolved;
			ReportDocument styleDocument = ReportingService.TemplateSource.GetStyleDocument(styleSheet);
			return styleDocument;
		}
	}
}
