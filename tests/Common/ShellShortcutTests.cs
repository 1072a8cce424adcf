/*
 * Checks that a path saved through one ShellShortcut is read back by a second instance opened on
 * the same .lnk file.
 */
using System;
using System.IO;
using Alrato.Common;
using Xunit;

namespace Alrato.Tests.Common
{
    public class ShellShortcutTests
    {
        [Fact]
        public void SavedPathIsReadByANewInstance()
        {
            var linkPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lnk");
            try
            {
                var link = new ShellShortcut(linkPath);
                link.Path = "/home/user/Company data/firm.ffen";
                link.Save();

                // A fresh instance reads the path from the file, not from the object that saved
                // it.
                Assert.Equal("/home/user/Company data/firm.ffen", new ShellShortcut(linkPath).Path);
            }
            finally
            {
                File.Delete(linkPath);
            }
        }
    }
}
