using System;
using System.IO;

namespace Alrato.Ff.Localization {
    /// <summary>
    ///   Turns a text of <see cref="Links"/> into something Process.Start can open: an absolute
    ///   address is kept, a relative one is taken as a file beside the program.
    /// </summary>
    public static class Link {
        public static string Get(string link) {
            Uri uri;
            if (Uri.TryCreate(link, UriKind.Absolute, out uri))
                return uri.AbsoluteUri;
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, link);
        }
    }
}
