// The data folder of the stand-in for the online service: the accounts and company profiles it keeps
// (state.xml), the files an operator puts there (licence templates, messages, releases, vendor invoices
// and orders) and the files it writes (sent e-mails, error reports). Everything lives in files, so it
// survives a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace OnlineService
{
    public class Account
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }

    public class Profile
    {
        public int Number { get; set; }
        public int AccountId { get; set; }
        public string CountryCode { get; set; }
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string Telephone { get; set; }
        public string Email { get; set; }
        public string OrganisationNumber { get; set; }
        public string VatNumber { get; set; }
    }

    public class LicenseRequest
    {
        public int CustomerNumber { get; set; }
        public long TemplateId { get; set; }
        public DateTime Requested { get; set; }
    }

    /// <summary>What the stand-in keeps: written to state.xml after every change.</summary>
    public class State
    {
        public State()
        {
            Accounts = new List<Account>();
            Profiles = new List<Profile>();
            LicenseRequests = new List<LicenseRequest>();
        }

        public int LastAccountId { get; set; }
        public int LastProfileNumber { get; set; }
        public List<Account> Accounts { get; set; }
        public List<Profile> Profiles { get; set; }
        public List<LicenseRequest> LicenseRequests { get; set; }
    }

    public class DataFolder
    {
        private readonly string path;
        private int written;

        public DataFolder(string path)
        {
            this.path = System.IO.Path.GetFullPath(path);
            Directory.CreateDirectory(this.path);
            State = Read<State>("state.xml") ?? new State();
        }

        public string Path
        {
            get { return path; }
        }

        public State State { get; private set; }

        public void SaveState()
        {
            var file = System.IO.Path.Combine(path, "state.xml");
            using (var stream = File.Create(file + ".new"))
                new XmlSerializer(typeof(State)).Serialize(stream, State);
            File.Delete(file);
            File.Move(file + ".new", file);
        }

        /// <summary>An operator's file in the data folder read as <typeparamref name="T"/> (XmlSerializer form), or default when it is absent.</summary>
        public T Read<T>(string name)
        {
            var file = System.IO.Path.Combine(path, name);
            if (!File.Exists(file))
                return default(T);
            using (var stream = File.OpenRead(file))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        /// <summary>The text of each file in the folder <paramref name="folder"/>/<paramref name="customerNumber"/>, by file name.</summary>
        public List<string> ReadCustomerFiles(string folder, int customerNumber)
        {
            var result = new List<string>();
            var directory = System.IO.Path.Combine(path, folder, customerNumber.ToString());
            if (!Directory.Exists(directory))
                return result;
            var files = Directory.GetFiles(directory);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var file in files)
                result.Add(File.ReadAllText(file, Encoding.UTF8));
            return result;
        }

        /// <summary>Writes <paramref name="value"/> (XmlSerializer form) or a string as a new file in <paramref name="folder"/>.</summary>
        public string Write(string folder, string extension, object value)
        {
            var directory = System.IO.Path.Combine(path, folder);
            Directory.CreateDirectory(directory);
            var file = System.IO.Path.Combine(directory, string.Format("{0:yyyyMMdd-HHmmss-fff}-{1}{2}", DateTime.UtcNow, ++written, extension));
            if (value is string)
                File.WriteAllText(file, (string)value, new UTF8Encoding(false));
            else
                using (var stream = File.Create(file))
                    new XmlSerializer(value.GetType()).Serialize(stream, value);
            return file;
        }
    }
}
