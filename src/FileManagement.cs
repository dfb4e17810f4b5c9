/*
 * Wraps the Win32 file-open and handle-close calls made through DLLImports so that failures are
 * logged and reported as a null handle or false, rather than thrown to callers. Each method turns
 * a failed call into an exception with Marshal.ThrowExceptionForHR(GetHRForLastWin32Error()) and
 * then catches it at once to log it. Log codes are the base in RtnCFileMgr.Code plus a per-site
 * offset. The enums hold raw numeric values for creation disposition, access rights and share
 * modes.
 */
using IXVEVO.Vision.Utils.Logging;
using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace IXVEVO.Vision.Utils.MgrFile
{
    using static RtnCFileMgr;

    internal class FileManagementConstants
    {
        /// <summary>
        /// Kept as a const because attribute arguments such as a DllImport library name must be
        /// compile-time constants.
        /// </summary>
        public const String kernel32 = "kernel32.dll";
    }

    public static class RtnCFileMgr
    {
        /// <summary>
        /// Base for all log codes in this file: entry traces log 24000 + 0x5 = 24005, and the four
        /// error sites log 24021 through 24024.
        /// </summary>
        public static int Code { get { return 24000; } }

    }

    public class FileManagement
    {
        private static ILogger LogOut = new LoggerEngine("IXVEVO.Vision.Utils.MgrFile.FileManagement", 0);

        /// <summary>
        /// Unified Open/Create a File or an Io Device.
        /// Returns a SafeFileHandle.
        /// </summary>
        /// <param name="filename">may be a path, a device name or a UNC name a string</param>
        /// <param name="access">Access, as the GENERIC_READ, GENERIC_WRITE or both</param>
        /// <param name="share">can be 0, FILE_SHARE_READ, FILE_SHARE_WRITE and FILE_SHARE_DELETE (may be combined)</param>
        /// <param name="securityAttributes">may be 0</param>
        /// <param name="creationDisposition">CREATE_NEW, CREATE_ALWAYS, OPEN_EXISTING(device, or pipe), OPEN_ALWAYS, TRUNCATE_EXISTING</param>
        /// <param name="flagsAndAttributes">files attributes and flags as,FILE_ATTRIBUTE_NORMAL, and advanced flags as FILE_FLAG_OVERLAPPED</param>
        /// <param name="templateFile">A template file HANDLE, may be 0</param>
        /// <returns>new file handle instance</returns>
        public static SafeFileHandle DCreateFile(string filename,
                                        FileAccess access,
                                        FileShare share,
                                        nint securityAttributes,
                                        FileMode creationDisposition,
                                        FileAttributes flagsAndAttributes,
                                        nint templateFile)
        {
            LogOut.Dbg3(Code + 0x5, "Entering FileManagement");

            SafeFileHandle retHandle;

            try
            {

                // Arguments are passed through to DLLImports.CreateFile in the same order; no
                // validation is done here.
                retHandle = DLLImports.CreateFile(filename,
                                    access,
                                    share,
                                    securityAttributes,
                                    creationDisposition,
                                    flagsAndAttributes,
                                    templateFile);

                // The last Win32 error is read immediately after the call so that no other call
                // can overwrite it first.
                if (retHandle.IsInvalid)
                {
                    // ThrowExceptionForHR may throw a specific exception type rather than
                    // COMException; the general catch below handles those.
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
            }
            catch (COMException ex)
            {
                LogOut.Error(Code + 0x15, string.Format("ThrowExceptionForHR; COMException:{0}", ex.Message));
                // On any failure the caller gets null rather than an invalid handle, so callers
                // must test for null.
                retHandle = null;
            }
            catch (Exception ex)
            {
                LogOut.Error(Code + 0x16, string.Format("Unknown Exception:{0}", ex.Message));
                retHandle = null;
            }

            return retHandle;
        }

        public static bool DCloseHandle(nint handle)
        {
            LogOut.Dbg3(Code + 0x5, "Entering DCloseHandle");

            // Starts false so that every exception path returns false.
            bool retVal = false;

            try
            {
                retVal = DLLImports.CloseHandle(handle);

                // CloseHandle reports failure only through a false return; the reason is then
                // taken from the last Win32 error.
                if (!retVal)
                {
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
            }
            catch (COMException ex)
            {
                LogOut.Error(Code + 0x17, string.Format("ThrowExceptionForHR; COMException:{0}", ex.Message));
            }
            catch (Exception ex)
            {
                LogOut.Error(Code + 0x18, string.Format("Unknown Exception:{0}", ex.Message));
            }

            return retVal;
        }
    }

    /// <summary>
    /// One member per creation-disposition name listed in the DCreateFile doc comment, numbered 1
    /// to 5.
    /// </summary>
    public enum ECreationDisposition : uint
    {
        New = 1,
        CreateAlways = 2,
        OpenExisting = 3,
        OpenAlways = 4,
        TruncateExisting = 5
    }

    public enum EFileAccess : uint
    {
        //
        // Standart Section
        //

        AccessSystemSecurity = 0x1000000,   // AccessSystemAcl access type
        MaximumAllowed = 0x2000000,     // MaximumAllowed access type

        Delete = 0x10000,
        ReadControl = 0x20000,
        WriteDAC = 0x40000,
        WriteOwner = 0x80000,
        Synchronize = 0x100000,

        StandardRightsRequired = 0xF0000,
        StandardRightsRead = ReadControl,
        StandardRightsWrite = ReadControl,
        StandardRightsExecute = ReadControl,
        StandardRightsAll = 0x1F0000,
        SpecificRightsAll = 0xFFFF,

        /// <summary>
        /// Some names share a value, such as FILE_READ_DATA and FILE_LIST_DIRECTORY at 1. The
        /// trailing comments give the kind of object each name applies to.
        /// </summary>
        FILE_READ_DATA = 0x00000001, // file & pipe
        FILE_LIST_DIRECTORY = 0x00000001, // directory
        FILE_WRITE_DATA = 0x00000002, // file & pipe
        FILE_ADD_FILE = 0x00000002, // directory
        FILE_APPEND_DATA = 0x00000004, // file
        FILE_ADD_SUBDIRECTORY = 0x00000004, // directory
        FILE_CREATE_PIPE_INSTANCE = 0x00000004, // named pipe
        FILE_READ_EA = 0x00000008, // file & directory
        FILE_WRITE_EA = 0x00000010, // file & directory
        FILE_EXECUTE = 0x00000020, // file
        FILE_TRAVERSE = 0x00000020, // directory
        FILE_DELETE_CHILD = 0x00000040, // directory
        FILE_READ_ATTRIBUTES = 0x00000080, // all
        FILE_WRITE_ATTRIBUTES = 0x00000100, // all

        //
        // Generic Section
        //

        GenericNone = 0x00000000,
        GenericRead = 0x80000000,
        GenericWrite = 0x40000000,
        GenericExecute = 0x20000000,
        GenericAll = 0x10000000,

        SPECIFIC_RIGHTS_ALL = 0x0000FFFF,
        /// <summary>
        /// Combines 0xF0000, 0x100000 and the nine low specific bits 0x1FF into 0x1F01FF.
        /// </summary>
        FILE_ALL_ACCESS = StandardRightsRequired | Synchronize | 0x1FF,

        /// <summary>
        /// Evaluates to 0x20000 | 0x1 | 0x80 | 0x8 | 0x100000 = 0x120089; the write and execute
        /// combinations below are built the same way.
        /// </summary>
        FILE_GENERIC_READ = StandardRightsRead | FILE_READ_DATA | FILE_READ_ATTRIBUTES | FILE_READ_EA | Synchronize,

        FILE_GENERIC_WRITE = StandardRightsWrite | FILE_WRITE_DATA | FILE_WRITE_ATTRIBUTES | FILE_WRITE_EA | FILE_APPEND_DATA | Synchronize,

        FILE_GENERIC_EXECUTE = StandardRightsExecute | FILE_READ_ATTRIBUTES | FILE_EXECUTE | Synchronize
    }

    [Flags]
    public enum EFileShare : uint
    {
        None = 0x00000000,
        Read = 0x00000001,
        Write = 0x00000002,
        Delete = 0x00000004,
        /// <summary>
        /// Equals Read | Write | Delete, which is 1 | 2 | 4 = 7.
        /// </summary>
        All = 0x00000007,
    }
}
