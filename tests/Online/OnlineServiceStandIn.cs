using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Alrato.Tests.Online
{
    /// <summary>
    /// Starts the online service stand-in (stubs/OnlineService, copied beside the tests) at <see cref="Url"/>
    /// with a new data folder in temp; stops it and deletes the folder on Dispose. The tests' App.config
    /// points the program's UrlLocator setting at the same address.
    /// </summary>
    public sealed class OnlineServiceStandIn : IDisposable
    {
        public const string Url = "http://127.0.0.1:8732/Common.asmx";
        const int Port = 8732;

        readonly string folder;
        readonly int pid;

        public OnlineServiceStandIn()
        {
            // Another test run's stand-in may still hold the port for a while.
            for (int i = 0; Answers(); i++)
            {
                if (i == 60)
                    throw new InvalidOperationException("Something else listens at " + Url + " already.");
                Thread.Sleep(1000);
            }
            folder = Path.Combine(Path.GetTempPath(), "alrato-online-" + Guid.NewGuid().ToString("N"));
            DataFolder = Path.Combine(folder, "data");
            Directory.CreateDirectory(DataFolder);
            var exe = Path.Combine(Path.GetDirectoryName(typeof(OnlineServiceStandIn).Assembly.Location), "OnlineService.exe");

            // A shell starts it in the background and ends, so it is no child of the tests: with Firebird's
            // client library loaded, Mono may hang (at exit, or while waiting) for a child process it started.
            // It stops by itself when the tests' process ends without Dispose (a run that was killed).
            var start = new ProcessStartInfo("/bin/sh", "-c 'mono \"$0\" --url \"$1\" --data \"$2\" --parent $4 >\"$3\" 2>&1 & echo $!'") {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.Arguments += string.Format(" \"{0}\" {1} \"{2}\" \"{3}\" {4}", exe, Url, DataFolder, Path.Combine(folder, "online-service.log"),
                Process.GetCurrentProcess().Id);
            using (var shell = Process.Start(start))
            {
                pid = int.Parse(shell.StandardOutput.ReadToEnd().Trim());
                shell.WaitForExit();
            }

            // Wait until it listens.
            for (int i = 0; i < 150; i++)
            {
                if (!Running)
                    throw new InvalidOperationException("The online service stand-in stopped at start: " + Log);
                if (Answers())
                    return;
                Thread.Sleep(100);
            }
            Dispose();
            throw new TimeoutException("The online service stand-in does not answer at " + Url + ".");
        }

        bool Running
        {
            get
            {
                // A stopped stand-in may stay a zombie of whoever adopted it.
                try { return File.ReadAllText("/proc/" + pid + "/stat").Split(' ')[2] != "Z"; }
                catch (IOException) { return false; }
            }
        }

        static bool Answers()
        {
            try
            {
                using (new TcpClient("127.0.0.1", Port))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>The stand-in's data folder; an operator's files (templates.xml ...) go here.</summary>
        public string DataFolder { get; private set; }

        string Log
        {
            get { return File.ReadAllText(Path.Combine(folder, "online-service.log")); }
        }

        public void Dispose()
        {
            if (Running)
            {
                Process.GetProcessById(pid).Kill();
                for (int i = 0; i < 50 && Running; i++)
                    Thread.Sleep(100);
            }
            try { Directory.Delete(folder, true); }
            catch (IOException) { }
        }
    }

    /// <summary>The tests that talk to the stand-in share one instance of it, one test at a time.</summary>
    [CollectionDefinition("Online")]
    public class OnlineCollection : ICollectionFixture<OnlineServiceStandIn>
    {
    }
}
