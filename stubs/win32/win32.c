/*
 * Stand-in for the five Windows system calls (kernel32.dll, advapi32.dll) that
 * BridaRex.Utils' NativeMethods declares; BridaRex.Utils.dll.config maps both DLLs here.
 * Windows itself is not imitated: security descriptors are kept as their SDDL text.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/syscall.h>
#include <unistd.h>

/* The UTF-16 path as UTF-8, with its backslashes turned to '/'; free it after use. */
static char *path_of(const uint16_t *wide)
{
    size_t n = 0;
    while (wide[n])
        n++;
    char *path = malloc(3 * n + 1), *out = path;
    for (size_t i = 0; i < n; i++)
    {
        unsigned c = wide[i] == '\\' ? '/' : wide[i];
        if (c < 0x80)
            *out++ = c;
        else if (c < 0x800)
        {
            *out++ = 0xC0 | c >> 6;
            *out++ = 0x80 | (c & 0x3F);
        }
        else
        {
            *out++ = 0xE0 | c >> 12;
            *out++ = 0x80 | (c >> 6 & 0x3F);
            *out++ = 0x80 | (c & 0x3F);
        }
    }
    *out = 0;
    return path;
}

uint32_t GetCurrentThreadId(void)
{
    return (uint32_t)syscall(SYS_gettid);
}

void *LoadLibraryW(const uint16_t *name)
{
    char *path = path_of(name);
    void *handle = dlopen(path, RTLD_NOW);
    free(path);
    return handle;
}

int FreeLibrary(void *handle)
{
    return dlclose(handle) == 0;
}

int ConvertStringSecurityDescriptorToSecurityDescriptorW(const uint16_t *sddl, uint32_t revision, void **descriptor, uint32_t *size)
{
    if (revision != 1 || !sddl)
        return 0;
    size_t n = 0;
    while (sddl[n])
        n++;
    *descriptor = malloc((n + 1) * sizeof *sddl);
    memcpy(*descriptor, sddl, (n + 1) * sizeof *sddl);
    if (size)
        *size = (n + 1) * sizeof *sddl;
    return 1;
}

int SetFileSecurityW(const uint16_t *name, uint32_t information, void *descriptor)
{
    struct stat st;
    char *path = path_of(name);
    int found = stat(path, &st) == 0;
    free(path);
    return descriptor && found;
}
