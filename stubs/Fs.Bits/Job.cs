// Stands for Fs.Bits' Job: a BITS download job of the current user; its files and state live in the job list
// (JobStore), so a Job found later, or in another run of the program, sees the same job.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Fs.Bits.Fs.Bits
{
    public class Job
    {
        private readonly Guid id;
        private readonly string displayName;

        internal Job(JobRecord record)
        {
            id = record.Id;
            displayName = record.DisplayName;
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        public JobState State
        {
            get
            {
                JobRecord record = JobStore.Find(id);
                if (record == null)
                    throw new InvalidOperationException("The job '" + displayName + "' no longer exists.");
                return record.State;
            }
        }

        public IEnumerable<BITSFile> Files()
        {
            JobRecord record = JobStore.Find(id);
            if (record == null)
                return new BITSFile[0];
            return record.Files.Select(f => new BITSFile(f[0], f[1])).ToList();
        }

        /// <summary>Adds a file to download from <paramref name="remoteName"/> (a URL) to <paramref name="localName"/>.</summary>
        public void AddFile(string localName, string remoteName)
        {
            string temporaryName = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(localName)),
                                                "BIT" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".tmp");
            Change(record => record.Files.Add(new[] { localName, remoteName, temporaryName }));
        }

        /// <summary>Starts (or restarts) the transfer of the job's files in the background.</summary>
        public void ResumeJob()
        {
            bool start = false;
            Change(record =>
            {
                if (record.State == JobState.BG_JOB_STATE_TRANSFERRED)
                    return;
                if (record.Files.Count == 0)
                    throw new InvalidOperationException("The job '" + displayName + "' has no files.");
                record.State = JobState.BG_JOB_STATE_TRANSFERRING;
                record.ProcessId = Manager.CurrentProcessId;
                start = true;
            });
            if (start)
                Transfer.Start(id);
        }

        /// <summary>Ends a transferred job: its files are moved to their local names and the job is removed.</summary>
        public void Complete()
        {
            JobStore.Change(jobs =>
            {
                JobRecord record = jobs.Find(r => r.Id == id);
                if (record == null || record.State != JobState.BG_JOB_STATE_TRANSFERRED)
                    throw new InvalidOperationException("The job '" + displayName + "' has not transferred its files.");
                foreach (string[] file in record.Files)
                {
                    if (File.Exists(file[0]))
                        File.Delete(file[0]);
                    File.Move(file[2], file[0]);
                }
                jobs.Remove(record);
                return record;
            });
        }

        /// <summary>Stops the job, deletes what it has downloaded and removes it.</summary>
        public void Cancel()
        {
            Transfer.Stop(id);
            JobStore.Change(jobs =>
            {
                JobRecord record = jobs.Find(r => r.Id == id);
                if (record != null)
                {
                    foreach (string[] file in record.Files)
                        if (File.Exists(file[2]))
                            File.Delete(file[2]);
                    jobs.Remove(record);
                }
                return record;
            });
        }

        private void Change(Action<JobRecord> change)
        {
            JobStore.Change(jobs =>
            {
                JobRecord record = jobs.Find(r => r.Id == id);
                if (record == null)
                    throw new InvalidOperationException("The job '" + displayName + "' no longer exists.");
                change(record);
                return record;
            });
        }
    }
}
