using Alrato.Common.CommonService;

namespace Alrato.LiveUpdate
{
    /// <summary>
    /// <para>This class encapsulates all callbacks needed to use the <see cref="Downloader.DownloadPackage"/> method.</para>
    /// <para>
    /// The <see cref="DownloadPackageHandlers.NewVersionDownloaded"/> callback is invoked asynchronously when it is found that a previously-downloaded package for this version already exists, or when this method determines that there's a previous BITS job with the package already downloaded.
    /// You are passed the path to the package in disk, where you can start installing this package.
    /// </para>
    /// <para>
    /// The <see cref="DownloadPackageHandlers.NewVersionAvailable"/> callback is invoked whenever there's no previously-downloaded package and no previous BITS job for this version exists. This callback gives you the opportunity to dictate whether you want to start a BITS job to download this package or not.
    /// You can, for example, ask the user for explicit permission before starting a new download.
    /// If you chose to proceed, a new BITS job is created and resumed for this package and the method will exit. If you chose not to proceed, the method will exit without starting a download.
    /// </para>
    /// <para>
    /// The <see cref="DownloadPackageHandlers.IsDownloadingNewVersion"/> callback is called when that method determines that there is a BITS job for this version that has not downloaded the package completely yet.
    /// </para>
    /// </summary>
    public class DownloadPackageHandlers
    {
        private readonly NewVersionDownloadedHandler onNewVersionDownloadedHandler;
        private readonly NewVersionAvailableHandler onNewVersionAvailableHandler;
        private readonly IsDownloadingNewVersionHandler onIsDownloadingNewVersionHandler;

        /// <summary>
        /// None of the three handlers is checked for null here; each must be set if the path that
        /// invokes it can be reached, or the call throws.
        /// </summary>
        public DownloadPackageHandlers(NewVersionDownloadedHandler onNewVersionDownloadedHandler,
                                       NewVersionAvailableHandler onNewVersionAvailableHandler,
                                       IsDownloadingNewVersionHandler onIsDownloadingNewVersionHandler)
        {
            this.onNewVersionDownloadedHandler = onNewVersionDownloadedHandler;
            this.onNewVersionAvailableHandler = onNewVersionAvailableHandler;
            this.onIsDownloadingNewVersionHandler = onIsDownloadingNewVersionHandler;
        }

        public void NewVersionDownloaded(ProductReleasePackageData package, string setupFile)
        {
            // Runs through BeginInvoke, so the caller goes on and may return before the handler
            // has started. Nothing here waits for it or observes its result.
            onNewVersionDownloadedHandler.BeginInvoke(package, setupFile, null, null);
        }

        public void NewVersionAvailable(ProductReleasePackageData package, ref bool startDownload)
        {
            // Runs synchronously, so the decision written through startDownload is read right
            // after this returns.
            onNewVersionAvailableHandler(package, ref startDownload);
        }

        public void IsDownloadingNewVersion(ProductReleasePackageData package)
        {
            // Synchronous notification only; the running BITS job is left as it is.
            onIsDownloadingNewVersionHandler(package);
        }
    }
}
