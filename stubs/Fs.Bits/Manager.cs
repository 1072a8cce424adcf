// Stands for Fs.Bits' Manager: creates BITS jobs and lists the current user's jobs. Like the BITS service,
// it carries on transfers that a program which has ended left unfinished.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Fs.Bits.Fs.Bits
{
    public class Manager
    {
        internal static readonly int CurrentProcessId = Process.GetCurrentProcess().Id;

        /// <summary>
        /// The BITS service goes on transferring after the program ends. Here, a job left
        /// transferring by an ended process waits until a later process constructs a Manager, or
        /// resumes the job, to carry on.
        /// </summary>
        public Manager()
        {
            List<Guid> orphans = JobStore.Change(jobs =>
            {
                var found = new List<Guid>();
                foreach (JobRecord job in jobs)
                    if (job.State == JobState.BG_JOB_STATE_TRANSFERRING && !IsTransferring(job))
                    {
                        job.ProcessId = CurrentProcessId;
                        found.Add(job.Id);
                    }
                return found;
            });
            foreach (Guid id in orphans)
                Transfer.Start(id);
        }

        public Job CreateJob(string displayName, string description)
        {
            var record = new JobRecord
            {
                Id = Guid.NewGuid(),
                DisplayName = displayName,
                Description = description,
                State = JobState.BG_JOB_STATE_SUSPENDED,
                ProcessId = CurrentProcessId
            };
            JobStore.Change(jobs =>
            {
                jobs.Add(record);
                return record;
            });
            return new Job(record);
        }

        public IEnumerable<Job> GetListofJobs(JobType jobType)
        {
            return JobStore.Read().Select(r => new Job(r)).ToList();
        }

        private static bool IsTransferring(JobRecord job)
        {
            if (job.ProcessId == CurrentProcessId)
                return Transfer.IsRunning(job.Id);
            try
            {
                return !Process.GetProcessById(job.ProcessId).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
