using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using Alrato.Data;
using Alrato.WinForms.Mapi;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Reporting;
using Alrato.Common.CommonService;
using Alrato.Ff.Core.Services;
using DataObjects.NET;

namespace Alrato.Ff.App.Logic.Shared
{
	/// <summary>
	/// The controller of the PrintPreview form
	/// </summary>
	public class PrintPreviewController : ControlControllerBase
	{
		/// <summary>
		/// Stays null until ShowDocument is called; Export checks it, but Print passes it on
		/// unchecked.
		/// </summary>
		private PerpetuumSoft.Reporting.DOM.Document currentDocument;
		/// <summary>
		/// When set, Export passes it to the view as the suggested file name; when null, the view
		/// chooses the name.
		/// </summary>
		private string documentName;

		/// <summary>
		/// Initializes a new instance of the <see cref="PrintPreviewController"/> class that displays
		/// the preview of <see cref="PerpetuumSoft.Reporting.DOM.Document"/> in specified <paramref name="view"/>.
		/// </summary>
		/// <param name="view">An object running the <see cref="IPrintPreviewView"/> on whose behalf the controller is operating.</param>
		public PrintPreviewController(IPrintPreviewView view) : base(view)
		{
		}

		#region Properties

		/// <summary>
		/// Gets the <see cref="IPrintPreviewView"/> the controller manages.
		/// </summary>
		/// <value><inheritdoc cref="SimpleController.View"/></value>
		public new IPrintPreviewView View
		{
			get { return (IPrintPreviewView)base.View; }
		}

		#endregion

		/// <summary>
		/// Renders the specified <paramref name="document"/> and sets it as current document in the <see cref="ControlView.Form"/>.
		/// </summary>
		/// <param name="document">The <see cref="PerpetuumSoft.Reporting.DOM.Document" /> to render and show.</param>
		public void ShowDocument(PerpetuumSoft.Reporting.DOM.Document document)
		{
			currentDocument = document;
			View.ShowDocument(currentDocument);
		}

		/// <summary>
		/// Renders the specified <paramref name="document"/> and sets it as current document in the <see cref="ControlView.Form"/>.
		/// </summary>
		/// <param name="document">The <see cref="PerpetuumSoft.Reporting.DOM.Document" /> to render and show.</param>
		/// <param name="documentName">The name of the document.</param>
		public void ShowDocument(PerpetuumSoft.Reporting.DOM.Document document,
			string documentName)
		{
			currentDocument = document;
			this.documentName = documentName;
			View.ShowDocument(currentDocument);
		}

		#region Nested Types

		private event EventHandler printed;

		/// <summary>
		/// Occurs when the document has been printed.
		/// </summary>
		public event EventHandler Printed
		{
			add { printed += value; }
			remove { printed -= value; }
		}

		private event EventHandler exported;

		/// <summary>
		/// Occurs when the document has been exported.
		/// </summary>
		public event EventHandler Exported
		{
			add { exported += value; }
			remove { exported -= value; }
		}
		#endregion

		/// <summary>
		/// Called when toolButton on the master form is clicked.
		/// </summary>
		/// <param name="key">A <see cref="string"/> representing key to determine what tool button is clicked</param>
		public void OnToolClick(string key)
		{
			PrinterSettings printerSettings;
			string fileName;
			Session.TransactionalOperation printedTrans = null;
			Session.TransactionalOperation exportedTrans = null;
			Session.TransactionalOperation exportedSendTrans = null;

			switch (key)
			{
				case "Print":
					// The view returns false when the user cancels the print dialog, and then
					// nothing is printed or raised.
					if (View.Print(out printerSettings))
					{
						ReportingUtils.PrintDocument(currentDocument, printerSettings);
						if (printed != null)
						{
							if (printedTrans == null)
							{
								printedTrans = new Session.TransactionalOperation(() => 
								{
									// Subscribers run inside a transaction, so data they change
									// while handling the print is committed together.
									printed(this, EventArgs.Empty);
								});
							}

							ExecTransactionally(printedTrans);
						}
					}
					break;
				case "Export":
					if (documentName != null)
					{
						if (currentDocument != null && View.Export(documentName, out fileName))
						{
							// The PDF is written before the viewer is opened, and any existing
							// file at that path is overwritten.
							File.WriteAllBytes(fileName, ReportingUtils.GetPdf(currentDocument));

							try
							{
								// Opened through the shell so that the default PDF viewer for the
								// file type is used.
								Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
							}
							// Suppress exception if there is not application associated to PDF files.
							catch (System.ComponentModel.Win32Exception) { }

							if (exported != null)
							{
								if (exportedSendTrans == null)
								{
									exportedSendTrans = new Session.TransactionalOperation(() => 
									{
										// Raised only after the file has been written, even when
										// no viewer could be opened.
										exported(this, EventArgs.Empty);
									});
								}

								ExecTransactionally(exportedSendTrans);
							}
						}
					}
					else
					{
						if (currentDocument != null && View.Export(out fileName))
						{
							File.WriteAllBytes(fileName, ReportingUtils.GetPdf(currentDocument));

							try
							{
								Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
							}
							// Suppress exception if there is not application associated to PDF files.
							catch (System.ComponentModel.Win32Exception) { }

							if (exported != null)
							{
								if (exportedTrans == null)
								{
									exportedTrans = new Session.TransactionalOperation(() => 
									{
										exported(this, EventArgs.Empty);
									});
								}

								ExecTransactionally(exportedTrans);
							}
						}
					}
					break;
				case "Close":
					CloseForm();
					break;
			}
		}
	}
}
