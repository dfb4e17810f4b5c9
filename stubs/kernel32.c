/*
 * Stand-in for Windows' kernel32.dll on Linux: kernel32.targets builds it into kernel32.dll beside
 * the program. It exports only CreateFile and CloseHandle and does the real work over POSIX open
 * and close. POSIX has no share modes, so the share mode, security attributes, flags and template
 * file are taken and not used. On failure errno is set to the Win32 error code, which .NET reads
 * as the last error after a SetLastError call.
 */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <unistd.h>

static int win32_error(int error)
{
    switch (error) {
    case ENOENT: return 2;  /* ERROR_FILE_NOT_FOUND */
    case EACCES: return 5;  /* ERROR_ACCESS_DENIED */
    case EBADF: return 6;   /* ERROR_INVALID_HANDLE */
    case EEXIST: return 80; /* ERROR_FILE_EXISTS */
    default: return error;
    }
}

intptr_t CreateFile(const char *filename, uint32_t access, uint32_t share, intptr_t security_attributes,
                    uint32_t creation_disposition, uint32_t flags_and_attributes, intptr_t template_file)
{
    /* CREATE_NEW, CREATE_ALWAYS, OPEN_EXISTING, OPEN_ALWAYS, TRUNCATE_EXISTING: 1 to 5 */
    static const int dispositions[] = { 0, O_CREAT | O_EXCL, O_CREAT | O_TRUNC, 0, O_CREAT, O_TRUNC };
    /* GENERIC_READ, GENERIC_ALL, FILE_READ_DATA; GENERIC_WRITE, GENERIC_ALL, FILE_WRITE_DATA, FILE_APPEND_DATA */
    int read = (access & (0x80000000u | 0x10000000u | 0x1u)) != 0;
    int write = (access & (0x40000000u | 0x10000000u | 0x2u | 0x4u)) != 0;
    int fd;

    if (creation_disposition < 1 || creation_disposition > 5) {
        errno = 87; /* ERROR_INVALID_PARAMETER */
        return -1;  /* INVALID_HANDLE_VALUE */
    }
    fd = open(filename, (read && write ? O_RDWR : write ? O_WRONLY : O_RDONLY) | dispositions[creation_disposition], 0666);
    if (fd < 0)
        errno = win32_error(errno);
    return fd;
}

int CloseHandle(intptr_t handle)
{
    if (close((int)handle) == 0)
        return 1;
    errno = win32_error(errno);
    return 0;
}
