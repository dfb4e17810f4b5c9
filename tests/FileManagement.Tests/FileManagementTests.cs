/*
 * Checks the file-management wrappers against a real temporary directory, judging both their
 * results and the lines they write to Console.Error. Each test instance gets its own directory and
 * its own StringWriter, which the constructor installs as Console.Error. Dispose puts the saved
 * writer back before deleting the directory, and the tests match expected codes in the captured
 * text.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using Xunit;

namespace IXVEVO.Vision.Utils.MgrFile.Tests
{
    // One class, so that no two tests redirect Console.Error at once.
    public class FileManagementTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory().FullName;
        private readonly StringWriter log = new StringWriter();
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the real error
        /// stream before it is replaced.
        /// </summary>
        private readonly TextWriter stderr = Console.Error;

        public FileManagementTests()
        {
            Console.SetError(log);
        }

        public void Dispose()
        {
            Console.SetError(stderr);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void CreatesAFileThatTakesBytesUntilItIsClosed()
        {
            string path = Path.Combine(dir, "new.bin");
            SafeFileHandle handle = FileManagement.DCreateFile(path,
                unchecked((FileAccess)(EFileAccess.GenericRead | EFileAccess.GenericWrite)),
                (FileShare)EFileShare.None, 0, (FileMode)ECreationDisposition.New, FileAttributes.Normal, 0);

            RandomAccess.Write(handle, new byte[] { 1, 2, 3 }, 0);
            Assert.True(FileManagement.DCloseHandle(handle.DangerousGetHandle()));
            handle.SetHandleAsInvalid();

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));
            Assert.Contains("DBG3 IXVEVO.Vision.Utils.MgrFile.FileManagement[0] 24005: Entering DCloseHandle", log.ToString());
        }

        [Fact]
        public void FailedCreatesReturnNullAndLogTheirOwnCodes()
        {
            // The empty file already exists, so the CreateNew open below must fail.
            File.WriteAllText(Path.Combine(dir, "old"), "");

            Assert.Null(Open("old", FileMode.CreateNew));
            Assert.Matches(@"ERROR .* 24021: ThrowExceptionForHR; COMException:", log.ToString());
            Assert.Null(Open("missing", FileMode.Open));
            // 0x80070002 is the HRESULT form of Win32 error 2, file not found, so the logged
            // message must carry the system error for the missing path.
            Assert.Matches(@"ERROR .* 24022: .*\s+\(0x80070002\)", log.ToString());
        }

        [Fact]
        public void ClosingAHandleThatIsNotOpenReturnsFalse()
        {
            // -1 is INVALID_HANDLE_VALUE and never an open handle, so the close must fail and log
            // its own code.
            Assert.False(FileManagement.DCloseHandle(-1));
            Assert.Matches(@"ERROR .* 24023: ThrowExceptionForHR; COMException:", log.ToString());
        }

        private SafeFileHandle Open(string name, FileMode mode)
        {
            return FileManagement.DCreateFile(Path.Combine(dir, name), FileAccess.ReadWrite, FileShare.None,
                0, mode, FileAttributes.Normal, 0);
        }
    }
}
