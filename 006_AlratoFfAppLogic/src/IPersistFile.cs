/*
 * COM interface imported by its GUID and derived from IUnknown. Members must stay in vtable order.
 * PreserveSig makes IsDirty return its HRESULT directly, while the other methods throw when a
 * failure is returned.
 */
using System.Runtime.InteropServices;

namespace Alrato.Ff.App.Logic {
	[ComImport()]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("0000010B-0000-0000-C000-000000000046")]
	public interface IPersistFile {
		void GetClassID([Out] out System.Guid pClassID);
		[PreserveSig]
		int IsDirty();
		void Load([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, int dwMode);
		void Save([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, [MarshalAs(UnmanagedType.Bool)] bool fRemember);
		void SaveCompleted([MarshalAs(UnmanagedType.LPWStr)] string pszFileName);
		void GetCurFile([Out()] out System.IntPtr ppszFileName); 
	}
}
