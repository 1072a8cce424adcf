/*
 * Asks an online service for an automatic upgrade package and downloads it to the temp folder.
 * Once downloaded, the user can start the installer, which exits the application. A check runs
 * either from the background worker, which marks it user-initiated and reports errors or an empty
 * result, or from OnDoBackgroundOnlineChecks, which discards all errors. Downloader callbacks are
 * marshalled onto the shell view before any dialog is shown. A lock-guarded flag allows one check
 * at a time, and a timer retries the download until a download completes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using Alrato.Common;
using Alrato.Common.CommonService;
using Alrato.Data;
using Alrato.Data.Exceptions;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Services;
using Alrato.LiveUpdate;
using static Alrato.Ff.Core.Settings;
using Alrato.Ff.App.Logic.Shared;
using LinkClickedEventArgs = Alrato.Ff.App.Logic.Shared.LinkClickedEventArgs;
using Alrato.Ff.App.Logic.Exceptions;

namespace Alrato.Ff.App.Logic {
	internal class UpgradeLogic {
		public class FailedToUpgradeException : GalsarixFakturaException {
			public FailedToUpgradeException(string message, Exception innerException)
				: base(message, innerException) {}
		}

		private readonly IBootStrapper bootStrapper;
		private readonly ShellController shell;
		private readonly IShellView view;

		/// <summary>
		/// Runs CheckForUpgrades off the UI thread; its completion handler shows errors or a
		/// no-upgrade notice.
		/// </summary>
		private readonly BackgroundWorker bwCheckForUpgrades = new BackgroundWorker();
		/// <summary>
		/// Created on the first new-version notice; retries the download every 30 seconds until a
		/// download completes.
		/// </summary>
		private System.Threading.Timer checkForUpgradeTimer;
		private bool isCheckingForUpgrades;
		private readonly object isCheckingForUpgradesLock = new object();
		/// <summary>
		/// Carries the download decision between the downloader thread and the UI thread.
		/// </summary>
		private bool startDownloadUserAnswer;
		private bool userInitiatedCheckForUpgrades;

		public UpgradeLogic(ShellController shell) {
			this.shell = shell;

			bootStrapper = shell.BootStrapper;
			view = shell.View;

			bwCheckForUpgrades.DoWork += bwCheckForUpgrades_DoWork;
			bwCheckForUpgrades.RunWorkerCompleted += bwCheckForUpgrades_RunWorkerCompleted;
		}

		/// <exception cref="CantConnectToFsException" />
		/// <exception cref="FailedToUpgradeException" />
		public ProductReleasePackageData CheckForUpgrades() {
			// A concurrent second caller gets AlreadyCheckingForUpgradesException. That throw
			// happens before the try, so the running check's flag stays set.
			lock (isCheckingForUpgradesLock) {
				if (isCheckingForUpgrades) {
					throw new AlreadyCheckingForUpgradesException();
				}

				isCheckingForUpgrades = true;
			}

			try {
				ProductReleaseData data = null;

				try {
					data = OnlineService.GetReleaseData();

					if (data != null) {
						ProductReleasePackageData packageData = data.AutoUpgradeTo;
						if (packageData != null) {
							DownloadPackageHandlers handlers =
								new DownloadPackageHandlers(onNewVersionDownloaded, newVersionAvailable, onIsDownloadingNewVersion);

							// The handlers decide whether to download, report that a download is
							// in progress, and handle completion. The package is returned once
							// DownloadPackage returns.
							Downloader.DownloadPackage(packageData, handlers, System.IO.Path.GetTempPath());
							return packageData;
						}
					}
				} catch (CantConnectToFsException) {
					// Connection failures pass through unchanged; anything else is wrapped with a
					// localized message.
					throw;
				} catch (Exception ex) {
					throw new FailedToUpgradeException(Properties.Resources.CheckForUpgradesError, ex);
				}
			} finally {
				// Runs on success, error and early return alike, so a later check can start.
				lock (isCheckingForUpgradesLock) {
					isCheckingForUpgrades = false;
				}
			}

			return null;
		}

		private void onIsDownloadingNewVersion(ProductReleasePackageData package) {
			// Re-enters itself through Invoke when called off the UI thread, so the box shows on
			// the UI thread.
			if (view.InvokeRequired) {
				view.Invoke(new IsDownloadingNewVersionHandler(onIsDownloadingNewVersion), package);
			} else {
				MessageBox.Show(view, Properties.Resources.UpdateIsBeingDownloadedMessage,
				                Properties.Resources.NewVersionMessageTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void onNewVersionDownloaded(ProductReleasePackageData package, string setupFile) {
			if (view.InvokeRequired) {
				view.Invoke(new NewVersionDownloadedHandler(onNewVersionDownloaded), package, setupFile);
			} else {
				if (checkForUpgradeTimer != null) {
					checkForUpgradeTimer.Dispose();
					checkForUpgradeTimer = null;
				}

				// A message with a body is shown with its links, and its StartInstall link closes
				// it and starts setup. Otherwise a Yes/No box asks.
				if (!string.IsNullOrEmpty(package.StartInstallMessage.Body)) {
					ApplicationMessageController ctl = null;

					// ctl is captured here but filled by ShowMessage. Clicks can only arrive while
					// its modal dialog is open, which is after the assignment.
					EventHandler<LinkClickedEventArgs> linkClicked = delegate(object sender, LinkClickedEventArgs e) {
						if (e.LinkRef == "StartInstall") {
							e.AddToVisitedLinks = false;
							e.OpenLink = false;

							ctl.OnClose();
							StartInstallation(package, setupFile);
						}
					};

					ShowMessage(package.StartInstallMessage, linkClicked, out ctl);
				} else {
					DialogResult result = MessageBox.Show(view, Properties.Resources.NewVersionDownloadedMessage,
					                                      Properties.Resources.NewVersionMessageTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

					if (result == DialogResult.Yes) {
						StartInstallation(package, setupFile);
					}
				}
			}
		}

		/// <summary>
		/// Shows the message in a hosted window, modal over the shell, so the call returns only
		/// after the window closes.
		/// </summary>
		private void ShowMessage(ApplicationMessage message, EventHandler<LinkClickedEventArgs> onLinkClicked, out ApplicationMessageController ctl) {
			IApplicationMessageView messageView;
			IControlFormView view = bootStrapper.CreateViewInWindow(out messageView);
			ctl = messageView.Controller;
			ctl.LoadMessage(message);

			view.Text = message.Subject;
			ctl.LinkClicked += onLinkClicked;

			view.StartPosition = FormStartPosition.CenterScreen;
			view.ShowDialog(shell.View);
		}

		private void StartInstallation(ProductReleasePackageData package, string setupFile) {
			// Cleared before exiting. If the setup file cannot be started, the method returns and
			// the application keeps running.
			shell.AskForExit = false;

			try {
				Process.Start(setupFile, package.ExecuteArguments);
			} catch (Win32Exception) {
				return;
			}
			Application.Exit();
		}

		private void newVersionAvailable(ProductReleasePackageData package, ref bool startDownload) {
			// If someone else wishes to answer share the answer between the threads
			this.startDownloadUserAnswer = startDownload;

			// Invoke blocks until onNewVersionAvailable has set startDownloadUserAnswer on the UI
			// thread, so the value read back is the answer.
			view.Invoke(new OnNewVersionAvailableHandlerTmp(onNewVersionAvailable), package);

			// Get the result
			startDownload = this.startDownloadUserAnswer;
		}

		private delegate void OnNewVersionAvailableHandlerTmp(ProductReleasePackageData package);

		private void onNewVersionAvailable(ProductReleasePackageData package) {
			if (checkForUpgradeTimer == null) {
				// Started once; it first fires after 30 seconds and receives the package as its
				// state.
				checkForUpgradeTimer = new System.Threading.Timer(checkForUpgradeTimer_Timer, package, TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(30));
			}
			
			// With a custom message, the download goes ahead unless Cancel was clicked. Without
			// one, only user-initiated checks ask via OK/Cancel.
			if (!string.IsNullOrEmpty(package.AvailableMessage.Body)) {
				bool cancel = false;
				ApplicationMessageController ctl = null;

				EventHandler<LinkClickedEventArgs> linkClicked = delegate(object sender, LinkClickedEventArgs e) {
					if (e.LinkRef == "Cancel") {
						e.AddToVisitedLinks = false;
						e.OpenLink = false;

						cancel = true;
						ctl.OnClose();
					}
				};

				ShowMessage(package.AvailableMessage, linkClicked, out ctl);
				startDownloadUserAnswer = !cancel;
			} else {
				if (userInitiatedCheckForUpgrades) {
					startDownloadUserAnswer = MessageBox.Show(view, Properties.Resources.NewVersionAvailableMessage,
					                                          Properties.Resources.NewVersionMessageTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) ==
					                          DialogResult.OK;
				} else {
					startDownloadUserAnswer = true;
				}
			}
		}
		
		private void checkForUpgradeTimer_Timer(object state) {
			// Retries with no-op available and downloading handlers, so ticks raise no prompts.
			// Completion still reaches onNewVersionDownloaded, which disposes the timer.
			ProductReleasePackageData package = state as ProductReleasePackageData;
			if (package != null) {
				NewVersionDownloadedHandler completed = onNewVersionDownloaded;
				NewVersionAvailableHandler available =
					delegate { };

				DownloadPackageHandlers handlers = new DownloadPackageHandlers(completed, available, delegate { });
				Downloader.DownloadPackage(package, handlers, System.IO.Path.GetTempPath());
			}
		}

		private void bwCheckForUpgrades_DoWork(object sender, DoWorkEventArgs e) {
			userInitiatedCheckForUpgrades = true;
			
			e.Result = CheckForUpgrades();
		}

		private void bwCheckForUpgrades_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			// Errors are converted by OnlineService before reaching the bootstrapper; a null
			// result means no package was offered.
			if (e.Error != null) {
				bootStrapper.HandleException(this, new ExceptionEventArgs(OnlineService.ConvertException(e.Error)));
			} else {
				ProductReleasePackageData pkg = (ProductReleasePackageData) e.Result;

				if (pkg == null) {
					MessageBox.Show(view, Properties.Resources.NoAvailableUpgrades, view.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}
		
		public void OnDoBackgroundOnlineChecks(DataObjects.NET.Session session) {
			// Every exception, including a concurrent-check refusal, is discarded.
			try {
				CheckForUpgrades();
			} catch {}
		}
	}
}
