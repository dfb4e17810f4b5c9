/*
 * Declares the kernel32 entry points that open and close Windows file handles, with .NET file
 * enums standing in for the raw flag words, so callers cast their own flag enums to these types.
 */
using Microsoft.Win32.SafeHandles;
using System.IO;
using System.Runtime.InteropServices;

namespace IXVEVO.Vision.Utils.MgrFile
{
    internal static class DLLImports
    {
        /// <summary>
        /// SetLastError keeps the Win32 error code for Marshal.GetLastWin32Error after a failed
        /// call, and CharSet.Auto selects the wide-character CreateFileW on Windows.
        /// </summary>
        [DllImport(FileManagementConstants.kernel32, SetLastError = true, CharSet = CharSet.Auto)]
        public static extern SafeFileHandle CreateFile(string filename,
                                        FileAccess access,
                                        FileShare share,
                                        nint securityAttributes,
                                        FileMode creationDisposition,
                                        FileAttributes flagsAndAttributes,
                                        nint templateFile);

        [DllImport(FileManagementConstants.kernel32, SetLastError = true)]
        public static extern bool CloseHandle(nint handle);
    }
}
