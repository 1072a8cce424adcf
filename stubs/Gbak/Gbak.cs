// Stands in for Firebird's gbak.exe, which the program starts from its own folder for -backup and -restore:
// hands the arguments on to the system's gbak (Debian's firebird3.0-utils, on the PATH) and ends with its
// exit code. A database given as a plain file path is opened embedded.
using System.Diagnostics;

namespace Gbak
{
	public static class Program
	{
		public static int Main( string[] args )
		{
			// Mono splits the argument string as a shell would: each argument is quoted again.
			string[] quoted = new string[args.Length];
			for( int i = 0; i < args.Length; i++ )
				quoted[i] = "\"" + args[i].Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" ) + "\"";
			ProcessStartInfo psi = new ProcessStartInfo( "gbak", string.Join( " ", quoted ) );
			psi.UseShellExecute = false;
			using( Process process = Process.Start( psi ) )
			{
				process.WaitForExit();
				return process.ExitCode;
			}
		}
	}
}
