using System;

namespace Alrato.Ff.App.Logic
{
    /// <summary>
    /// Porovnavaci vysledek dvou verzi.
    /// </summary>
    [Flags]
    public enum AssemblyComparisionResult
    {
        /// <summary>
        /// Vetsi verze.
        /// </summary>
        Higher=1,
        /// <summary>
        /// Mensi verze.
        /// </summary>
        Lower=2,
        /// <summary>
        /// Stejne verze.
        /// </summary>
        Same=4,
        /// <summary>
        /// Major version je vetsi.
        /// </summary>
        HigherMajor=8+Higher,
        /// <summary>
        /// Major version je mensi.
        /// </summary>
        LowerMajor=8+Lower,
        /// <summary>
        /// Minor version je vetsi.
        /// </summary>
        HigherMinor=16+Higher,
        /// <summary>
        /// Minor version je mensi.
        /// </summary>
        LowerMinor=16+Lower,
        /// <summary>
        /// Build version je vetsi.
        /// </summary>
        HigherBuild=32+Higher,
        /// <summary>
        /// Build version je mensi.
        /// </summary>
        LowerBuild=32+Lower,
        /// <summary>
        /// Revision version je vetsi.
        /// </summary>
        HigherRevision=64+Higher,
        /// <summary>
        /// Revision version je mensi.
        /// </summary>
        LowerRevision=64+Lower,        
    }
    
    /// <summary>
    /// Provadi rozlozeni nazvu a nacitani informaci z nazvu assembly.
    /// </summary>
    public class AssemblyNameInfo
    {
        String name;
        AssemblyVersionInfo version;
        String culture;
        String publicKeyToken;

        /// <summary>
        /// Vytvori ze zadaneho stringu informacni objekt o nazvu assembly.
        /// </summary>
        /// <param name="assemblyName">Nazev assembly.</param>
        /// <exception cref="ArgumentNullException">Pokud je zadany nazev <c>null</c>.</exception>
        /// <exception cref="ArgumentException">Pokud je zadany neplatny nazev assembly.</exception>
        /// <example><code>new AssemblyNameInfo("myAssembly, Version=1.0.1.2, Culture=cs, PublicKeyToken=1628382812832");</code></example>
        public AssemblyNameInfo(String assemblyName)
        {
            // An empty string is also reported as ArgumentNullException, not ArgumentException.
            if (String.IsNullOrEmpty(assemblyName))
            {
                throw new ArgumentNullException("assemblyName");
            }
            if (assemblyName.StartsWith(","))
            {
                throw new ArgumentException(String.Format("The assembly name {0} is malformed.", assemblyName), "assemblyName");
            }
            // Exactly four comma-separated fields are required, in fixed order: name, Version,
            // Culture, PublicKeyToken. Extra attributes are rejected.
            String[] parts = assemblyName.Split(',');
            if (parts.Length != 4)
            {
                throw new ArgumentException(String.Format("The assembly name {0} is malformed.", assemblyName), "assemblyName");
            }
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = parts[i].Trim();
            }
            name = parts[0];
            // The minimum length of 9 means "version=" is 8 characters plus at least one character
            // of value. The prefix check is case-insensitive.
            if (!parts[1].ToLower().StartsWith("version=") || parts[1].Length < 9)
            {
                throw new ArgumentException(String.Format("The assembly name {0} is malformed.", assemblyName), "assemblyName");
            }
            version = new AssemblyVersionInfo(parts[1].Substring(8));
            if (!parts[2].ToLower().StartsWith("culture=") || parts[2].Length < 9)
            {
                throw new ArgumentException(String.Format("The assembly name {0} is malformed.", assemblyName), "assemblyName");
            }
            culture = parts[2].Substring(8);
            // The minimum length of 16 means "publickeytoken=" is 15 characters plus at least one
            // character of value. No format check is done on the token itself.
            if (!parts[3].ToLower().StartsWith("publickeytoken=") || parts[3].Length < 16)
            {
                throw new ArgumentException(String.Format("The assembly name {0} is malformed.", assemblyName), "assemblyName");
            }
            publicKeyToken = parts[3].Substring(15);
        }

        /// <summary>
        /// Vraci assembly jako string ve tvaru <c>myAssembly, Version=1.0.1.2, Culture=cs, PublicKeyToken=1628382812832</c>.
        /// </summary>
        public override String ToString()
        {
            return String.Format("{0}, Version={1}, Culture={2}, PublicKeyToken={3}", name, version, culture, publicKeyToken);
        }

        /// <summary>
        /// Vraci nazev assembly.
        /// </summary>
        public String Name
        {
            get { return name; }
        }

        /// <summary>
        /// Vraci verzi assembly.
        /// </summary>
        public AssemblyVersionInfo Version
        {
            get { return version; }
        }

        /// <summary>
        /// Vraci public key token.
        /// </summary>
        public String PublicKeyToken
        {
            get { return publicKeyToken; }
        }

        /// <summary>
        /// Vraci kulturu.
        /// </summary>
        public String Culture
        {
            get { return culture; }
        }
    }

    /// <summary>
    /// Provadi rozlozeni a porovnavani verzi.
    /// </summary>
    public class AssemblyVersionInfo : IComparable<AssemblyVersionInfo>, IComparable
    {
        int major;
        int minor;
        int build;
        int revision;

        /// <summary>
        /// Vytvori ze zadane verze informacni objekt verze.
        /// </summary>
        /// <param name="version">Verze.</param>
        /// <exception cref="ArgumentNullException">Pokud je zadana <c>null</c> hodnota verze.</exception>
        /// <exception cref="ArgumentException">Pokud je verze neplatna.</exception>
        public AssemblyVersionInfo(String version)
        {
            if (String.IsNullOrEmpty(version)) 
            {
                throw new ArgumentNullException("version");
            }
            // Exactly four numeric parts are required. Int32.Parse accepts a sign and surrounding
            // spaces. An OverflowException for a too-large part is not converted to
            // ArgumentException.
            String[] parts = version.Split('.');
            if (parts.Length != 4)
            {
                throw new ArgumentException("Malformed assembly version: " + version, "version");
            }
            try
            {
                major = Int32.Parse(parts[0]);
                minor = Int32.Parse(parts[1]);
                build = Int32.Parse(parts[2]);
                revision = Int32.Parse(parts[3]);
            }
            catch (FormatException e)
            {
                throw new ArgumentException("Malformed assembly version: " + version, "version", e);
            }
        }

        /// <summary>
        /// Vraci major verzi.
        /// </summary>
        public Int32 Major
        {
            get { return major; }
        }

        /// <summary>
        /// Vraci minor verzi.
        /// </summary>
        public Int32 Minor
        {
            get { return minor; }
        }

        /// <summary>
        /// Vraci build verzi.
        /// </summary>
        public Int32 Build
        {
            get { return build; }
        }

        /// <summary>
        /// Vraci revision verzi.
        /// </summary>
        public Int32 Revision
        {
            get { return revision; }
        }

        /// <summary>
        /// Provede podrobne porovnani verzi.
        /// </summary>
        /// <param name="other">Verze pro porovnani.</param>
        public AssemblyComparisionResult CompareTo(AssemblyVersionInfo other)
        {
            AssemblyComparisionResult lower = AssemblyComparisionResult.Lower;
            AssemblyComparisionResult higher = AssemblyComparisionResult.Higher;
            Int32 result;

            result = major.CompareTo(other.major);
            if (result != 0)
            {
                // Int32.CompareTo returns exactly -1, 0 or 1, so testing for -1 is enough to tell
                // the direction.
                return (result == -1) ? AssemblyComparisionResult.LowerMajor | lower : AssemblyComparisionResult.HigherMajor | higher;
            }
            result = minor.CompareTo(other.minor);
            if (result != 0)
            {
                return (result == -1) ? AssemblyComparisionResult.LowerMinor | lower : AssemblyComparisionResult.HigherMinor | higher;
            }
            result = build.CompareTo(other.build);
            if (result != 0)
            {
                return (result == -1) ? AssemblyComparisionResult.LowerBuild | lower : AssemblyComparisionResult.HigherBuild | higher;
            }
            result = revision.CompareTo(other.revision);
            if (result != 0)
            {
                return (result == -1) ? AssemblyComparisionResult.LowerRevision | lower : AssemblyComparisionResult.HigherRevision | higher;
            }
            return AssemblyComparisionResult.Same;
        }

        Int32 IComparable<AssemblyVersionInfo>.CompareTo(AssemblyVersionInfo other)
        {
            AssemblyComparisionResult result = CompareTo(other);
            // Same (4) shares no bits with the Lower or Higher variants, so this test only matches
            // equal versions.
            if ((result & AssemblyComparisionResult.Same) == AssemblyComparisionResult.Same)
            {
                return 0;
            }
            if ((result & AssemblyComparisionResult.Lower) == AssemblyComparisionResult.Lower)
            {
                return -1;
            }
            return 1;
        }

        Int32 IComparable.CompareTo(Object obj)
        {
            // A non-AssemblyVersionInfo argument throws InvalidCastException. A null argument
            // reaches CompareTo and throws NullReferenceException.
            return ((IComparable<AssemblyVersionInfo>)this).CompareTo((AssemblyVersionInfo)obj);
        }

        /// <summary>
        /// Vraci verzi assembly jako string ve tvaru <c>1.0.1.2</c>
        /// </summary>
        public override String ToString()
        {
            return String.Format("{0}.{1}.{2}.{3}", Major, Minor, Build, Revision);
        }

        public static Boolean operator <(AssemblyVersionInfo info1, AssemblyVersionInfo info2)
        {
            // These operators rely on CompareTo returning exactly -1, 0 or 1, which the explicit
            // implementation guarantees.
            return ((IComparable)info1).CompareTo(info2) == -1;
        }

        public static Boolean operator >(AssemblyVersionInfo info1, AssemblyVersionInfo info2)
        {
            return ((IComparable)info1).CompareTo(info2) == 1;
        }

        public static Boolean operator >=(AssemblyVersionInfo info1, AssemblyVersionInfo info2)
        {
            return ((IComparable)info1).CompareTo(info2) >= 0;
        }

        public static Boolean operator <=(AssemblyVersionInfo info1, AssemblyVersionInfo info2)
        {
            return ((IComparable)info1).CompareTo(info2) <= 0;
        }

        public override bool Equals(object obj)
        {
            return obj is AssemblyVersionInfo && CompareTo((AssemblyVersionInfo)obj) == AssemblyComparisionResult.Same;
        }

        public override int GetHashCode()
        {
            // This matches Equals, because equal versions format to the same "a.b.c.d" string.
            return ToString().GetHashCode();
        }
    }
}
