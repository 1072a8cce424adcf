// Starts the stand-in for the online service `Common` on this machine: an HttpListener at the address
// the program's UrlLocator names (setting CommonServiceUrl, else its default on 127.0.0.1), keeping its
// state in a data folder (setting DataFolder, relative to this program's folder).
//   mono OnlineService.exe [--url http://127.0.0.1:PORT/Common.asmx] [--data FOLDER] [--parent PID]
// With --parent it stops when the process PID has ended (the tests start it so).
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Alrato.Common.CommonService;

namespace OnlineService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var url = new Alrato.Common.UrlLocator.UrlLocator().GetUnsecuredCommonUrl();
            var folder = ConfigurationManager.AppSettings["DataFolder"] ?? "data";
            var parent = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--url")
                    url = args[i + 1];
                else if (args[i] == "--data")
                    folder = args[i + 1];
                else if (args[i] == "--parent" && int.TryParse(args[i + 1], out parent))
                    continue;
                else
                {
                    Console.Error.WriteLine("usage: OnlineService.exe [--url URL] [--data FOLDER] [--parent PID]");
                    return 2;
                }
            }

            var data = new DataFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder));
            var dispatcher = new SoapDispatcher(typeof(Common), new WebMethods(data));
            var uri = new Uri(url);
            var listener = new HttpListener();
            listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            Console.WriteLine("online service stand-in at {0}, data in {1}", url, data.Path);
            if (parent != 0)
                new Thread(() => {
                    while (IsRunning(parent))
                        Thread.Sleep(1000);
                    Environment.Exit(0);
                }) { IsBackground = true }.Start();

            // One request at a time, so the state needs no locking.
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    var response = context.Response;
                    if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != uri.AbsolutePath)
                    {
                        response.StatusCode = 404;
                        response.Close();
                        continue;
                    }
                    var output = new MemoryStream();
                    response.StatusCode = dispatcher.Handle(context.Request.InputStream, output);
                    response.ContentType = "text/xml; charset=utf-8";
                    response.ContentLength64 = output.Length;
                    output.WriteTo(response.OutputStream);
                    response.Close();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.Abort();
                }
            }
        }

        private static bool IsRunning(int pid)
        {
            try
            {
                return !Process.GetProcessById(pid).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
