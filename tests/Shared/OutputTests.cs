/*
 * Opens an invoice in the program's main window through OutputWindow, triggers a tool, and checks
 * what comes out: a PDF file, a delivered mail, or an error report. CreateInvoice, PdfText and
 * AnswerBoxes are shared by both test classes. OutputWindow answers the dialogs that open, typing
 * SaveAs into the file dialog and asking AnswerBoxes which button each message box gets. The tests
 * poll the message loop with WaitFor and then read the PDF with PdfPig, so they match on its text.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Alrato.Common.CommonService;
using Alrato.Ff.App.Logic;
using Alrato.Ff.App.UI.Documents;
using Alrato.Ff.App.UI.Shared;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Documents;
using Alrato.Tests.Online;
using Alrato.Tests.Support;
using UglyToad.PdfPig;
using PrintPreviewControl = Alrato.Ff.App.UI.Shared.PrintPreviewControl;
using Xunit;

namespace Alrato.Tests.Shared
{
	/// <summary>
	/// A document's PDF from its editor and from the print preview.
	/// </summary>
	public class OutputTests
	{
		/// <summary>
		/// The invoice, a customer with a contact, one e-mail address and a single item of 3 at 120
		/// are all made in one transaction. The address gives the mail test its recipient.
		/// </summary>
		internal static Invoice CreateInvoice(FfDatabase db, CompanyProfile profile)
		{
			var create = db.Service<CreationService>();
			Invoice invoice = null;
			db.Session.ExecTransactionally(delegate {
				invoice = (Invoice) db.Session.CreateObject(typeof(Invoice), profile, profile.InvoiceOptions.NumberSeries);
				invoice.Customer = create.Customer(profile, "Harbour Bakery");
				invoice.Customer.ContactPerson = "Ann Baker";
				create.EmailAddress(invoice.Customer.EmailAddresses, "Accounts", "accounts@bakery.example");
				SalesItem item = invoice.AppendNewItem();
				item.Description = "Consulting hours";
				item.Quantity = 3;
				item.UnitPrice = 120m;
			});
			return invoice;
		}

		internal static string PdfText(byte[] pdf)
		{
			using (PdfDocument document = PdfDocument.Open(pdf))
				return string.Join(" ", document.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
		}

		/// <summary>
		/// A Guid in the "N" format gives every test its own file in the temp folder, so runs never
		/// read each other's output.
		/// </summary>
		static string TempPdf()
		{
			return Path.Combine(Path.GetTempPath(), "alrato-output-" + Guid.NewGuid().ToString("N") + ".pdf");
		}

		/// <summary>
		/// Press returns false when no button has the returned text; OutputWindow then closes the
		/// box instead.
		/// </summary>
		internal static string AnswerBoxes(string text)
		{
			// Keep the document as a draft? No; information: OK.
			return text == Alrato.Ff.Localization.Strings.KeepDocumentAsDraftMessage ? "No" : "OK";
		}

		[Fact]
		public void ExportToPdfFromTheEditorWritesNumberAndTotal()
		{
			string path = TempPdf();
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Output Ltd");
				db.StoreLicense(profile);
				Invoice invoice = CreateInvoice(db, profile);
				try
				{
					using (var window = new OutputWindow(db))
					{
						window.SaveAs = path;
						window.Answer = AnswerBoxes;
						InvoiceControl editor = window.Open(invoice);
						DocumentsWindow.Click(DocumentsWindow.Tool(editor, "ExportToPdf"));
						// WaitFor pumps messages for up to 20 s while the export runs. On failure
						// the message lists the recorded boxes, the types of the windows that
						// opened and the error dialog details.
						Assert.True(OutputWindow.WaitFor(() => File.Exists(path), 20), "No PDF written; boxes: " + string.Join(" | ", window.MessageBoxes) + "; windows: " + string.Join(", ", window.Windows.Select(w => w.GetType().Name)) + window.Errors);
						// The file can exist before the export has finished writing it, so the
						// loop runs a little longer before the window is disposed and the bytes
						// are read.
						OutputWindow.Wait(500);
					}
					string text = PdfText(File.ReadAllBytes(path));
					Assert.Contains(invoice.Number.ToString(), text);
					// "N2" formats the total with two decimals and group separators in the current
					// culture, which must match how the document prints it.
					Assert.Contains(invoice.GrossTotal.ToString("N2"), text);
				}
				finally
				{
					// The finally removes the PDF whether or not the assertions passed.
					File.Delete(path);
				}
			}
		}

		[Fact]
		public void PreviewShowsThePagesAndExportsThePdf()
		{
			string path = TempPdf();
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Output Ltd");
				db.StoreLicense(profile);
				Invoice invoice = CreateInvoice(db, profile);
				try
				{
					using (var window = new OutputWindow(db))
					{
						window.SaveAs = path;
						window.Answer = AnswerBoxes;
						InvoiceControl editor = window.Open(invoice);
						DocumentsWindow.Click(DocumentsWindow.Tool(editor, "PrintPreview"));
						// The preview opens as its own window, and OutputWindow's timer records
						// its control in Windows.
						Assert.True(OutputWindow.WaitFor(() => window.Windows.OfType<PrintPreviewControl>().Any(), 20));
						PrintPreviewControl preview = window.Windows.OfType<PrintPreviewControl>().Single();
						PictureBox page = DocumentsWindow.Find<PictureBox>(preview, "pagePicture");
						Assert.NotNull(page.Image);
						// The small invoice fits on one page, so the preview's page tool must read
						// "Page 1 of 1", and an Image in pagePicture shows the page was rendered.
						Assert.Equal("Page 1 of 1", DocumentsWindow.Tool(preview, "page").Text);
						DocumentsWindow.Click(DocumentsWindow.Tool(preview, "Export"));
						Assert.True(OutputWindow.WaitFor(() => File.Exists(path), 20), "No PDF written; boxes: " + string.Join(" | ", window.MessageBoxes) + "; windows: " + string.Join(", ", window.Windows.Select(w => w.GetType().Name)) + window.Errors);
						OutputWindow.Wait(500);
					}
					string text = PdfText(File.ReadAllBytes(path));
					Assert.Contains(invoice.Number.ToString(), text);
					Assert.Contains(invoice.GrossTotal.ToString("N2"), text);
				}
				finally
				{
					File.Delete(path);
				}
			}
		}
	}

	/// <summary>
	/// A document sent by e-mail through the vendor's server, and the error dialog with its
	/// report to the vendor (the stand-in of the online service).
	/// </summary>
	[Collection("Online")]
	public class MailAndErrorTests
	{
		/// <summary>
		/// xUnit injects the "Online" collection's OnlineServiceStandIn. Tests of one collection
		/// share it and do not run in parallel, so its folders hold only this run's files.
		/// </summary>
		readonly OnlineServiceStandIn standIn;

		public MailAndErrorTests(OnlineServiceStandIn standIn)
		{
			this.standIn = standIn;
		}

		[Fact]
		public void EmailThroughTheVendorServerDeliversThePdf()
		{
			using (var db = new FfDatabase())
			{
				var online = db.Service<Alrato.Ff.Core.Services.OnlineService>();
				CompanyProfile profile = null;
				db.Session.ExecTransactionally(delegate {
					// A fresh account address from a Guid lets each run register a new company
					// profile through the online service.
					FsAccount account = online.CreateEmailAccount("output-" + Guid.NewGuid().ToString("N") + "@example.com");
					profile = online.RegisterCompanyProfile(account, db.Service<LocalizationService>().UnitedKingdom,
						"Output Ltd", "1 High Street", "", "AB1 2CD", "London", "01234 567890", "office@example.com", null);
				});
				db.StoreLicense(profile);
				Invoice invoice = OutputTests.CreateInvoice(db, profile);
				// The user setting is switched off so sending goes through the vendor's server and
				// not a MAPI client. The finally restores the saved value even when the test
				// fails.
				bool useMapi = UserSettings.Default.UseMapiClientForEmails;
				UserSettings.Default.UseMapiClientForEmails = false;
				try
				{
					using (var window = new OutputWindow(db))
					{
						window.Answer = OutputTests.AnswerBoxes;
						// When the send-email view opens, Send is pressed for the user.
						window.OnWindow = view => {
							if (view is SendEmailControl)
								OutputWindow.Press(view, "Send");
						};
						InvoiceControl editor = window.Open(invoice);
						DocumentsWindow.Click(DocumentsWindow.Tool(editor, "SendPdfEmail"));
						string mail = Path.Combine(standIn.DataFolder, "mail");
						// The stand-in keeps every mail (the new account's password as well) in its folder.
						Func<string> delivered = () => Directory.Exists(mail)
							? Directory.GetFiles(mail).FirstOrDefault(f => File.ReadAllText(f).Contains(invoice.Name + ".pdf")) : null;
						// Delivery is polled for up to 30 s. A file counts once its text names the
						// invoice's PDF attachment.
						Assert.True(OutputWindow.WaitFor(() => delivered() != null, 30),
							"Nothing delivered; boxes: " + string.Join(" | ", window.MessageBoxes) + "; windows: " + string.Join(", ", window.Windows.Select(w => w.GetType().Name)) + window.Errors);
						EmailMessage message;
						// Each delivered mail is stored as an XML-serialized EmailMessage, so the
						// same serializer reads it back.
						using (var file = File.OpenRead(delivered()))
							message = (EmailMessage) new XmlSerializer(typeof(EmailMessage)).Deserialize(file);
						Assert.Equal("accounts@bakery.example", message.Recipients);
						EmailAttachment pdf = message.Attachments.Single();
						Assert.Equal(invoice.Name + ".pdf", pdf.FileName);
						Assert.Contains(invoice.Number.ToString(), OutputTests.PdfText(pdf.Data));
						// The success box is waited for so the send finishes while the window is
						// still open.
						OutputWindow.WaitFor(() => window.MessageBoxes.Any(m => m.Contains(Alrato.Ff.App.Logic.Properties.Resources.SendEmailSuccess)), 10);
					}
				}
				finally
				{
					UserSettings.Default.UseMapiClientForEmails = useMapi;
				}
			}
		}

		[Fact]
		public void UnhandledExceptionShowsTheDialogAndItsReportReachesTheVendor()
		{
			using (var db = new FfDatabase())
			{
				CompanyProfile profile = db.CreateCompanyProfile("Output Ltd");
				db.StoreLicense(profile);
				Invoice invoice = OutputTests.CreateInvoice(db, profile);
				using (var window = new OutputWindow(db))
				{
					window.Answer = OutputTests.AnswerBoxes;
					// The first dialog's "Send error report" opens the report view. That view is
					// filled with a name, an address and a comment before Send.
					window.OnWindow = view => {
						if (view is UnhandledExceptionControl)
							OutputWindow.Press(view, "Send error report");
						else if (view is ReportExceptionControl) {
							DocumentsWindow.Find<TextBox>(view, "name").Text = "Ann Tester";
							DocumentsWindow.Find<TextBox>(view, "email").Text = "ann@example.com";
							DocumentsWindow.Find<TextBox>(view, "comment").Text = "Opened a related document";
							OutputWindow.Press(view, "Send");
						}
					};
					InvoiceControl editor = window.Open(invoice);
					// A related document's key with no object's ID behind it: the controller fails
					// in the message loop, as a click does.
					var click = new Timer { Interval = 10 };
					// Stopping first makes the tick run once. The catch passes the exception to
					// Application.OnThreadException, which OutputWindow routes to the boot
					// strapper's handler.
					click.Tick += delegate {
						click.Stop();
						// What the message loop does with an exception of an event handler.
						try { editor.Controller.OnToolClick("RelatedDocument_x"); }
						catch (Exception e) { Application.OnThreadException(e); }
					};
					// The timer fires while WaitFor pumps messages below, so the failure happens
					// inside the message loop.
					click.Start();
					string errors = Path.Combine(standIn.DataFolder, "errors");
					Func<string> reported = () => Directory.Exists(errors)
						? Directory.GetFiles(errors).Select(File.ReadAllText).FirstOrDefault(r => r.Contains("Ann Tester")) : null;
					Assert.True(OutputWindow.WaitFor(() => reported() != null, 30),
						"No report; boxes: " + string.Join(" | ", window.MessageBoxes) + "; windows: " + string.Join(", ", window.Windows.Select(w => w.GetType().Name)) + window.Errors);
					Assert.Contains(window.Windows, v => v is UnhandledExceptionControl);
					string report = reported();
					Assert.Contains("Opened a related document", report);
					// The report read back must carry the comment typed into the report view and
					// the exception type's name.
					Assert.Contains("FormatException", report);
				}
			}
		}
	}
}
