// Stands for the BITS service's own job list: the current user's jobs and their state, kept in
// <application data>/Fs.Bits/jobs.xml so that they outlive the Manager and Job objects and the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace Fs.Bits.Fs.Bits
{
    internal class JobRecord
    {
        public Guid Id;
        public string DisplayName;
        public string Description;
        public JobState State;
        public int ProcessId;
        public readonly List<string[]> Files = new List<string[]>(); // local name, remote name, temporary name
    }

    /// <summary>
    /// Unlike BITS, whose job list is kept by the service and reached through its interfaces, this
    /// stub keeps the jobs in a per-user XML file, so all processes of the user share them through
    /// this file and the lock file.
    /// </summary>
    internal static class JobStore
    {
        private static readonly object @lock = new object();

        private static string Folder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fs.Bits"); }
        }

        public static List<JobRecord> Read()
        {
            lock (@lock)
                using (OpenLock())
                    return Load();
        }

        public static JobRecord Find(Guid id)
        {
            return Read().FirstOrDefault(r => r.Id == id);
        }

        /// <summary>Reads the jobs, lets <paramref name="change"/> alter them and writes them back, all under the lock.</summary>
        public static T Change<T>(Func<List<JobRecord>, T> change)
        {
            lock (@lock)
                using (OpenLock())
                {
                    List<JobRecord> jobs = Load();
                    T result = change(jobs);
                    Save(jobs);
                    return result;
                }
        }

        /// <summary>
        /// Another process holding the lock file makes this retry every 20 ms; after 500 failed
        /// retries, about ten seconds, the IOException is thrown to the caller.
        /// </summary>
        private static FileStream OpenLock()
        {
            Directory.CreateDirectory(Folder);
            string path = Path.Combine(Folder, "jobs.lock");
            for (int attempt = 0; ; attempt++)
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    if (attempt == 500)
                        throw;
                    Thread.Sleep(20);
                }
        }

        private static List<JobRecord> Load()
        {
            string path = Path.Combine(Folder, "jobs.xml");
            var jobs = new List<JobRecord>();
            if (!File.Exists(path))
                return jobs;
            foreach (XElement job in XDocument.Load(path).Root.Elements("job"))
            {
                var record = new JobRecord
                {
                    Id = new Guid((string)job.Attribute("id")),
                    DisplayName = (string)job.Attribute("name"),
                    Description = (string)job.Attribute("description"),
                    State = (JobState)Enum.Parse(typeof(JobState), (string)job.Attribute("state")),
                    ProcessId = (int)job.Attribute("process")
                };
                foreach (XElement file in job.Elements("file"))
                    record.Files.Add(new[] { (string)file.Attribute("local"), (string)file.Attribute("remote"), (string)file.Attribute("temporary") });
                jobs.Add(record);
            }
            return jobs;
        }

        private static void Save(List<JobRecord> jobs)
        {
            string path = Path.Combine(Folder, "jobs.xml");
            var document = new XDocument(new XElement("jobs",
                jobs.Select(r => new XElement("job",
                    new XAttribute("id", r.Id), new XAttribute("name", r.DisplayName ?? ""),
                    new XAttribute("description", r.Description ?? ""), new XAttribute("state", r.State),
                    new XAttribute("process", r.ProcessId),
                    r.Files.Select(f => new XElement("file", new XAttribute("local", f[0]),
                        new XAttribute("remote", f[1]), new XAttribute("temporary", f[2])))))));
            document.Save(path + ".new");
            if (File.Exists(path))
                File.Delete(path);
            File.Move(path + ".new", path);
        }
    }
}
