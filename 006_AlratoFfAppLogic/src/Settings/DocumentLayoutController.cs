/*
 * Connects a list of document layouts to a layout editor and carries out toolbar commands on them.
 * Each layout the list activates is loaded into the editor. OnToolClick either creates a layout of
 * the requested kind in the matching collection of the current company profile or deletes the
 * selected layout. It then reloads the list and selects any new layout.
 */
using System;
using System.Windows.Forms;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Localization;
using Alrato.Ff.Core.Services;
using DataObjects.NET;
using static DataObjects.NET.Session;

namespace Alrato.Ff.App.Logic.Settings
{
  /// <summary>
  /// Implements the controller for editing document layouts.
  /// </summary>
  public class DocumentLayoutController : ControlControllerBase
  {
    /// <summary>
    /// Initializes a new instance of <see cref="DocumentLayoutController"/> with the specified view.
    /// </summary>
    /// <param name="view">The controlled view.</param>
    public DocumentLayoutController(IDocumentLayoutView view)
      : base(view)
    {
    }

    /// <summary>
    /// Gets the underlying view.
    /// </summary>
    public IDocumentLayoutView View { get { return (IDocumentLayoutView) base.View; } }

    public override void OnLoad(EventArgs e)
    {
      View.List.DocumentLayoutActivate += List_OnDocumentLayoutActivate;
      base.OnLoad(e);
    }

    /// <summary>
    /// Loads each layout the list activates into the editor, so the editor always shows the list's
    /// active layout.
    /// </summary>
    private void List_OnDocumentLayoutActivate(DocumentLayout layout)
    {
      View.Editor.LoadLayout(layout);
    }

    /// <summary>
    /// An unknown key creates nothing, but the list is still reloaded.
    /// </summary>
    public void OnToolClick(string key, string title)
    {
      DocumentLayout selected = null;

      switch (key)
      {
        case "NewInvoiceLayout":
          selected = Create.InvoiceLayout(Context.CompanyProfile.InvoiceLayouts, title);
          break;

        case "NewCreditNoteLayout":
          selected = Create.CreditNoteLayout(Context.CompanyProfile.CreditNoteLayouts, title);
          break;

        case "NewQuoteLayout":
          selected = Create.QuoteLayout(Context.CompanyProfile.QuoteLayouts, title);
          break;

        case "NewSalesOrderLayout":
          selected = Create.SalesOrderLayout(Context.CompanyProfile.SalesOrderLayouts, title);
          break;

        case "NewDeliveryNoteLayout":
          selected = Create.DeliveryNoteLayout(Context.CompanyProfile.DeliveryNoteLayouts, title);
          break;
       
        case "NewReminderLayout":
          selected = Create.ReminderLayout(Context.CompanyProfile.ReminderLayouts, title);
          break;
       
        case "NewSalesDocumentLayout":
          selected = Create.SalesDocumentLayout(Context.CompanyProfile.DocumentLayouts, title);
          break;

        case "Delete":
          DocumentLayout current = View.List.Selected;
          if (current != null)
          {
            // A layout with more than one referer is not removed, and ObjectIsInUseException
            // propagates to the caller.
            if (current.Referers > 1)
            {
              throw new Core.Exceptions.ObjectIsInUseException(current);
            }

            // The selection moves to the first company layout before removal, so the list never
            // keeps the removed object selected.
            View.List.View.SelectLayout(Context.CompanyProfile.DocumentLayouts[0]);
            
            current.Remove();
          }
          break;
      }

      // The list is reloaded after every command so that it shows added or removed layouts, and a
      // new layout can be selected only after that reload.
      View.List.ReloadList();
      if (selected!=null) {
        View.List.View.SelectLayout(selected);
      }
    }
  }
}
