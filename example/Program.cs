/*
 * Command-line sample for the file-management wrappers. Arguments are handled in order, and a path
 * that cannot be opened is reported and skipped rather than ending the run.
 */
using IXVEVO.Vision.Utils.MgrFile;
using Microsoft.Win32.SafeHandles;
using System;
using System.IO;

// Opens or creates each path given, prints its length read through the handle, and closes it.
if (args.Length == 0)
{
    Console.WriteLine("usage: dotnet run --project example -- PATH...");
    return;
}

foreach (string path in args)
{
    SafeFileHandle handle = FileManagement.DCreateFile(path,
        unchecked((FileAccess)(EFileAccess.GenericRead | EFileAccess.GenericWrite)),
        (FileShare)EFileShare.Read, 0, (FileMode)ECreationDisposition.OpenAlways, FileAttributes.Normal, 0);
    if (handle == null)
    {
        Console.WriteLine("{0}: could not be opened", path);
        continue;
    }
    long length = RandomAccess.GetLength(handle);
    bool closed = FileManagement.DCloseHandle(handle.DangerousGetHandle());
    // The handle was already closed through its raw value just above, so marking it invalid keeps
    // the SafeFileHandle from closing the same value again.
    handle.SetHandleAsInvalid();
    Console.WriteLine("{0}: {1} bytes, closed: {2}", path, length, closed);
}
