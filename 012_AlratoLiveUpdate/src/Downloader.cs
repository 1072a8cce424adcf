using System;
using System.IO;
using Fs.Bits.Fs.Bits;
using Alrato.Common.CommonService;

namespace Alrato.LiveUpdate
{
    public static class Downloader
    {
        private static readonly object @lock = new object();

        /// <summary>
        /// Manages the download of a package. 
        /// This method first checks whether a previously-downloaded instance of this version is available in the download folder, and if one is, passes its file path to the <paramref name="handlers"/>.<see cref="DownloadPackageHandlers.NewVersionDownloaded"/> callback.
        /// Otherwise it looks for a BITS job for this version. If such a job has already transferred the package, the job is completed and <see cref="DownloadPackageHandlers.NewVersionDownloaded"/> is called; if the transfer has not finished yet, <see cref="DownloadPackageHandlers.IsDownloadingNewVersion"/> is called.
        /// BITS jobs for other versions of the product, and a failed job for this version, are cancelled.
        /// If no BITS job exists for this version, the <see cref="DownloadPackageHandlers.NewVersionAvailable"/> callback is called. Within this callback, you indicate if you want to proceed with downloading the package.
        /// If you do so, a new BITS job will be created for this package and resumed.
        /// If you chose not proceed with the download (using the <see cref="NewVersionAvailableHandler"/> callback), the method will exit.
        /// </summary>
        public static void DownloadPackage(ProductReleasePackageData package, DownloadPackageHandlers handlers,
                                           string downloadFolder)
        {
            ProductReleaseData releaseData = package.ProductRelease;
            string customName = string.Format("{0} v{1}.{2}.{3}.{4}", package.ProductRelease.Product,
                                              releaseData.MajorVersion, releaseData.MinorVersion,
                                              releaseData.BuildNumber, releaseData.Revision);
            // A SetupUrl ending in ".msi" gives "<Product> v2.1.0.5.msi" in downloadFolder.
            var localFile = Path.Combine(downloadFolder, customName + Path.GetExtension(package.SetupUrl));
            // A completed file wins over any BITS job, so no job lookup or cancelling happens in
            // that case.
            if (File.Exists(localFile))
            {
                handlers.NewVersionDownloaded(package, localFile);
                return;
            }
            var manager = new Manager();
            Job job;
            while (true)
            {
                job = FindBitsJob(manager, package, customName, localFile);
                if (job != null)
                    break;
                // Starts true, so a handler that leaves the flag alone starts the download.
                bool jobWasCreated = true;
                handlers.NewVersionAvailable(package, ref jobWasCreated);
                if (!jobWasCreated)
                    return;
                // Looks for the job again under the lock, because another thread may have created
                // it while the handler was running. Finding it loops back so its state is handled
                // below. The lock only covers this process.
                lock (@lock)
                {
                    job = FindBitsJob(manager, package, customName, localFile);
                    if (job != null)
                        continue;
                    job = manager.CreateJob(customName, "Upgrade to " + customName);
                    var localDownloadFolder = Path.GetDirectoryName(localFile);
                    if (!Directory.Exists(localDownloadFolder))
                        Directory.CreateDirectory(localDownloadFolder);
                    // The destination folder is created before the file is added to the job.
                    job.AddFile(localFile, package.SetupUrl);
                }
                // New BITS jobs start suspended; nothing transfers until this call.
                job.ResumeJob();
                return;
            }
            if (job.State == JobState.BG_JOB_STATE_TRANSFERRED)
            {
                // BITS moves the file to its local name only on Complete, so a later call finds it
                // through File.Exists.
                job.Complete();
                handlers.NewVersionDownloaded(package, localFile);
            }
            else
                handlers.IsDownloadingNewVersion(package);
        }

        /// <summary>
        /// Returns the current user's job for this exact version, or null. As a side effect it
        /// cancels jobs named with the same product prefix but another name. It also cancels a
        /// same-named job that lacks this URL and local path or has failed.
        /// </summary>
        private static Job FindBitsJob(Manager manager, ProductReleasePackageData package, string name, string localFile)
        {
            Job foundJob = null;
            foreach (Job job in manager.GetListofJobs(JobType.CurrentUser))
                if (job.DisplayName.StartsWith(package.ProductRelease.Product.ToString()))
                    if (job.DisplayName == name)
                    {
                        foreach (BITSFile file in job.Files())
                            if (file.RemoteName == package.SetupUrl && file.LocalName == localFile)
                                foundJob = job;
                        if (foundJob == null || foundJob.State == JobState.BG_JOB_STATE_ERROR)
                        {
                            job.Cancel();
                            foundJob = null;
                        }
                    }
                    else
                        job.Cancel();
            return foundJob;
        }
    }
}
