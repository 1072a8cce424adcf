/*
 * Declares the three callback signatures that DownloadPackageHandlers wraps and
 * Downloader.DownloadPackage calls through that class.
 */
using Alrato.Common.CommonService;

namespace Alrato.LiveUpdate
{
    public delegate void NewVersionDownloadedHandler(ProductReleasePackageData package, string setupFile);

    /// <summary>
    /// startDownload arrives as true; setting it to false makes DownloadPackage return without
    /// creating a BITS job.
    /// </summary>
    public delegate void NewVersionAvailableHandler(ProductReleasePackageData package, ref bool startDownload);

    public delegate void IsDownloadingNewVersionHandler(ProductReleasePackageData package);
}
