// A shortcut file that points at a path (BootStrapper keeps the default database in it). There is no
// shell link COM object here, so the file holds the target in a plain text form of its own:
//   [Shortcut]
//   Target=<path>
using System.IO;
using System.Text;

namespace Alrato.Common {

    public class ShellShortcut {
        private const string Header = "[Shortcut]";
        private const string TargetKey = "Target=";
        private readonly string linkPath;

        /// <summary>Opens the shortcut at <paramref name="linkPath"/>; Path is read from it when the file exists.</summary>
        public ShellShortcut(string linkPath) {
            this.linkPath = linkPath;
            if (File.Exists(linkPath)) {
                foreach (var line in File.ReadAllLines(linkPath, Encoding.UTF8)) {
                    if (line.StartsWith(TargetKey))
                        Path = line.Substring(TargetKey.Length);
                }
            }
        }

        /// <summary>The target path.</summary>
        public string Path { get; set; }

        /// <summary>Writes the shortcut file.</summary>
        public void Save() {
            File.WriteAllText(linkPath, Header + "\n" + TargetKey + Path + "\n", new UTF8Encoding(false));
        }
    }
}
