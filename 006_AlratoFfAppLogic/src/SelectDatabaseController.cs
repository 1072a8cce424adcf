/*
 * Backs a dialog where the user either picks an existing database file or names a new one. OnLoad
 * builds a default path under the user's Personal folder, makes sure its folder exists and fills
 * the view's paths with it. The view keeps paths without the ".ffen" extension. The browse
 * handlers strip the extension from what the file dialogs return, and OnOk adds it back and checks
 * whether the file exists in the way the chosen mode requires. On success OnOk raises
 * DatabaseLocated with the full path and closes the form. OnLoad must run before OnBrowseOpen,
 * because defaultPath is that method's fallback starting point.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Localization;
using DataObjects.NET;
using DataObjects.NET.Validations;

namespace Alrato.Ff.App.Logic
{
  /// <summary>
  /// Controller for dialog for selecting a database.
  /// </summary>
  public class SelectDatabaseController : ControlControllerBase
  {
    /// <summary>
    /// Folder that holds defaultPath; it is set and, if missing, created in OnLoad.
    /// </summary>
    private string linkFolder;
    /// <summary>
    /// Default database path without the ".ffen" extension; it stays null until OnLoad runs.
    /// </summary>
    private string defaultPath;

    /// <summary>
    /// Gets an the associated view instance.
    /// </summary>
    public ISelectDatabaseView View { get { return (ISelectDatabaseView) base.View; } }

    /// <summary>
    /// Initializes a new <see cref="SelectDatabaseController"/> with the specified view.
    /// </summary>
    /// <param name="view">The associated view.</param>
    public SelectDatabaseController(ISelectDatabaseView view)
      : base(view)
    {}

    ///<summary>
    /// Processes the View's <see cref="Form.Load"/> event.
    /// </summary>
    /// <param name="e">The <see cref="EventArgs"/> data associated with the event.</param>
    public override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      defaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                                 Properties.Resources.DefaultDatabasePath);
      linkFolder = Path.GetDirectoryName(defaultPath);

      // CreateDirectory also creates any missing parent folders, so both file dialogs can open in
      // this folder.
      if (!Directory.Exists(linkFolder))
      {
        Directory.CreateDirectory(linkFolder);
      }

      // The locate path is filled only when a database already exists at the default location,
      // while the create path always gets the default.
      if (File.Exists(defaultPath + ".ffen"))
      {
        View.LocatePath = defaultPath;
      }
      View.CreatePath = defaultPath;
    }

    public void OnBrowseOpen()
    {
      // With DereferenceLinks set, picking a shortcut returns the path of its target.
      OpenFileDialog dialog = new OpenFileDialog
                                {
                                  Filter = string.Format("{0} (*{1})|*{1}", Properties.Resources.GalsarixFakturaDatabase, ".ffen"),
                                  DereferenceLinks = true
                                };

      // An empty or null locate path falls back to the default, so the dialog opens in the default
      // folder.
      string initialDbFilePath = string.IsNullOrEmpty(View.LocatePath) ? defaultPath : View.LocatePath;

      dialog.InitialDirectory = Path.GetDirectoryName(initialDbFilePath);
      dialog.FileName = Path.GetFileName(initialDbFilePath);

      if (dialog.ShowDialog(View) == DialogResult.OK)
      {
        // Stored without the extension, for example "C:\Data\Shop.ffen" becomes "C:\Data\Shop", so
        // that OnOk can append ".ffen" once.
        View.LocatePath = GetPathWithoutExtension(dialog.FileName);
      }
    }

    /// <summary>
    /// Rebuilds the folder plus the bare file name and drops only the last extension, for example
    /// "C:\Data\Shop.ffen" gives "C:\Data\Shop".
    /// </summary>
    private static string GetPathWithoutExtension(string file)
    {
      return Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file));
    }

    public void OnBrowseCreate()
    {
      SaveFileDialog dialog = new SaveFileDialog
                                {
                                  Filter = string.Format("{0} (*{1})|*{1}", Properties.Resources.GalsarixFakturaDatabase, ".ffen"),
                                };

      // No fallback is needed here, since OnLoad always sets CreatePath.
      string initialDbFilePath = View.CreatePath;

      // The dialog's overwrite prompt is off because OnOk itself refuses a file that already
      // exists.
      dialog.OverwritePrompt = false;
      dialog.InitialDirectory = Path.GetDirectoryName(initialDbFilePath);
      dialog.FileName = Path.GetFileNameWithoutExtension(initialDbFilePath);

      if (dialog.ShowDialog(View) == DialogResult.OK)
      {
        View.CreatePath = GetPathWithoutExtension(dialog.FileName);
      }
    }

    /// <summary>
    /// Backing delegate for the explicit event accessors below; OnOk invokes it directly.
    /// </summary>
    private EventHandler<DatabaseLocatedEventArgs> OnDatabaseLocated;
    /// <summary>
    /// Raised when the selecting a database is completed.
    /// </summary>
    public event EventHandler<DatabaseLocatedEventArgs> DatabaseLocated {
      add { OnDatabaseLocated += value; }
      remove { OnDatabaseLocated -= value; }
    }

    public void OnOk()
    {
      // The view's mode decides which of its two paths is validated and reported.
      string selectedDatabasePath = View.IsLocatingDatabase ? View.LocatePath : View.CreatePath;
      if (string.IsNullOrEmpty(selectedDatabasePath))
      {
        MessageBox.Show(View, Properties.Resources.PleaseSpecifyDatabasePath,
                        FormController.View.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return;
      }
      // The path is made absolute after the extension is appended, so a relative "Shop" resolves
      // against the current directory to "<cwd>\Shop.ffen".
      selectedDatabasePath = Path.GetFullPath(selectedDatabasePath + ".ffen");
      // Locating requires the file to exist and creating requires it to be absent; each failure
      // shows a warning and returns, which leaves the dialog open.
      if (View.IsLocatingDatabase)
      {
        if (!File.Exists(selectedDatabasePath))
        {
          MessageBox.Show(View, Properties.Resources.SpecifiedDatabaseCannotBeFoundText,
                          FormController.View.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          return;
        }
      }
      else
      {
        if (File.Exists(selectedDatabasePath))
        {
          MessageBox.Show(View, string.Format(Properties.Resources.SpecifiedDatabaseDoesAlreadyExistText, selectedDatabasePath),
                          FormController.View.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          return;
        }
      }

      // The null check covers the case where nothing has subscribed.
      if (OnDatabaseLocated != null)
      {
        OnDatabaseLocated(this, new DatabaseLocatedEventArgs(selectedDatabasePath));
      }

      // The form closes only after the subscribers have received the path.
      CloseForm();
    }
  }

  /// <summary>
  /// Event arguments for <see cref="SelectDatabaseController.DatabaseLocated"/>.
  /// </summary>
  public class DatabaseLocatedEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of <see cref="DatabaseLocatedEventArgs"/>
    /// with the specified database path.
    /// </summary>
    /// <param name="databasePath">The database path.</param>
    public DatabaseLocatedEventArgs(string databasePath) {
      DatabasePath = databasePath;
    }

    /// <summary>
    /// Gets the chosen database path.
    /// </summary>
    public string DatabasePath { get; private set; }
  }
}
