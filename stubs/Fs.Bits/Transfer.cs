// Stands for the BITS service's transfer: downloads a job's files over HTTP on a background thread into
// temporary files beside their local names, going on from what an earlier run left, then marks the job
// transferred (or in error).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace Fs.Bits.Fs.Bits
{
    internal static class Transfer
    {
        private static readonly Dictionary<Guid, Thread> running = new Dictionary<Guid, Thread>();
        private static readonly HashSet<Guid> cancelled = new HashSet<Guid>();

        public static void Start(Guid id)
        {
            lock (running)
            {
                if (running.ContainsKey(id))
                    return;
                // The thread is a background thread, so the download stops when the process ends,
                // whereas the BITS service keeps transferring without the program.
                var thread = new Thread(() => Run(id)) { IsBackground = true, Name = "Fs.Bits " + id };
                running.Add(id, thread);
                thread.Start();
            }
        }

        public static bool IsRunning(Guid id)
        {
            lock (running)
                return running.ContainsKey(id);
        }

        /// <summary>
        /// Stop only sets a flag that Download checks after each read of up to 81920 bytes. The
        /// thread may still be writing, and the job may still be listed as running, after Cancel
        /// returns.
        /// </summary>
        public static void Stop(Guid id)
        {
            lock (running)
                if (running.ContainsKey(id))
                    cancelled.Add(id);
        }

        private static bool IsCancelled(Guid id)
        {
            lock (running)
                return cancelled.Contains(id);
        }

        private static void Run(Guid id)
        {
            JobState result = JobState.BG_JOB_STATE_TRANSFERRED;
            try
            {
                JobRecord job = JobStore.Find(id);
                if (job == null)
                    return;
                foreach (string[] file in job.Files)
                    if (!Download(id, file[1], file[2]))
                        return;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Fs.Bits: job " + id + " failed: " + ex.Message);
                result = JobState.BG_JOB_STATE_ERROR;
            }
            finally
            {
                lock (running)
                {
                    running.Remove(id);
                    cancelled.Remove(id);
                }
            }
            JobStore.Change(jobs =>
            {
                JobRecord job = jobs.Find(r => r.Id == id);
                if (job != null && job.State == JobState.BG_JOB_STATE_TRANSFERRING)
                    job.State = result;
                return job;
            });
        }

        /// <summary>
        /// Downloads <paramref name="remoteName"/> into <paramref name="temporaryName"/>; what an earlier run
        /// left there is kept and only the rest is asked for (an HTTP range), as BITS resumes a transfer.
        /// </summary>
        private static bool Download(Guid id, string remoteName, string temporaryName)
        {
            long done = File.Exists(temporaryName) ? new FileInfo(temporaryName).Length : 0;
            WebRequest request = WebRequest.Create(new Uri(remoteName));
            var httpRequest = request as HttpWebRequest;
            if (httpRequest != null && done > 0)
                httpRequest.AddRange(done);
            WebResponse response;
            try
            {
                response = request.GetResponse();
            }
            catch (WebException ex)
            {
                var rangeResponse = ex.Response as HttpWebResponse;
                if (rangeResponse == null || rangeResponse.StatusCode != HttpStatusCode.RequestedRangeNotSatisfiable)
                    throw;
                rangeResponse.Close();
                return true; // the file was complete already
            }
            using (response)
            using (Stream source = response.GetResponseStream())
            {
                var httpResponse = response as HttpWebResponse;
                bool append = httpResponse != null && httpResponse.StatusCode == HttpStatusCode.PartialContent;
                using (var target = new FileStream(temporaryName, append ? FileMode.Append : FileMode.Create, FileAccess.Write))
                {
                    var buffer = new byte[81920];
                    int count;
                    while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (IsCancelled(id))
                            return false;
                        target.Write(buffer, 0, count);
                    }
                }
            }
            return true;
        }
    }
}
