/*
 * Picks the active company profile and makes sure it has a license, and refreshes every license
 * online in a background transaction. EnsureCompanyProfileExists asks the OnlineService for
 * profiles; if any exist, it puts one into the shell context and checks its license, otherwise it
 * runs the new-company wizard. EnsureCompanyProfileHasLicense asks the online service to update
 * the licenses of a profile that has no current license, and if there is still none it offers the
 * new-license wizard. All shell state and dialogs are reached through the ShellController given to
 * the constructor.
 */
using System.Windows.Forms;
using DataObjects.NET;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.App.Logic.Properties;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core.Services;
using Alrato;

namespace Alrato.Ff.App.Logic
{
  public class CompanyProfileLogic
  {
    #region Fields
    
    private readonly ShellController shell;
    
    #endregion Fields

    #region Constructor

    public CompanyProfileLogic(ShellController shell)
    {
      this.shell = shell;
    }

    #endregion Constructor

    #region Methods

    #region Public

    /// <summary>
    /// Executes some online checks in backgroud because they can take some seconds.
    /// Currently only for checking if active company has expired licenses.
    /// </summary>
    public void OnDoBackgroundOnlineChecks(Session session)
    {
      // The online check runs in its own separate transaction, so it does not join a transaction
      // the caller may have open.
      session.ExecTransactionally(TransactionMode.Separate, () =>
      {
        var rs = session.GetService<OnlineService>();
        TryUpdateAllLicenses(session, rs);
      });
    }

    /// <summary>
    /// New licenses could be activated but the client might not even be allowed
    /// to write to the local database.
    /// </summary>
    private static void TryUpdateAllLicenses(Session s, OnlineService rs)
    {
      // Any exception from the update, including a refused write to the local database, is
      // swallowed after the rollback, so a failed update leaves the stored licenses unchanged and
      // the caller never sees an error.
      var tc = s.CreateTransactionController(TransactionMode.NewLocks);
      try
      {
        rs.UpdateAllLicenses();
        tc.Commit();
      }
      catch
      {
        tc.Rollback();
      }
    }

    public bool EnsureCompanyProfileExists()
    {
      OnlineService rs = shell.Session.GetService<OnlineService>();
      var existing = rs.GetCompanyProfiles();
      if (existing.Count > 0)
      {
        // The user's selected profile wins; the first profile returned is only the fallback when
        // the user has none selected.
        shell.Context.CompanyProfile = shell.Context.User.SelectedCompanyProfile ?? existing[0];
        EnsureCompanyProfileHasLicense(shell.Context.CompanyProfile);
        return true;
      }

      shell.ShowNewCompanyWizard();
      // Returns false when the wizard ends without setting a company profile in the context.
      return shell.Context.CompanyProfile != null;
    }

    public void EnsureCompanyProfileHasLicense(CompanyProfile cp)
    {
      Session.TransactionalOperation backgroundOperation = null;
      if (cp.CurrentLicense == null)
      {
        // The local starts as null, so the delegate is always created and cached here on the first
        // pass.
        shell.TryExecTransactionally(backgroundOperation ?? (backgroundOperation = delegate
        {
          shell.Session.GetService<OnlineService>().UpdateLicenses(cp);
        }), true);
        // The license is read again because the update above may have attached one.
        if (cp.CurrentLicense == null)
        {
          // Only OK opens the license wizard; Cancel leaves the profile without a current license
          // and the method returns normally.
          if (MessageBox.Show(shell.View, Resources.LicenseIsExpiredMessage, shell.View.Text,
            MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
          {
            shell.ShowNewLicenseWizard(false);
          }
        }
      }
    }

    #endregion Public

    #endregion Methods
  }
}
