/* Stand-in for Windows' shell32: there is no shell here to hand out folder icons, so
 * SHGetFileInfo finds none and the callers fall back to their blank icon. */
#include <stdint.h>
#include <string.h>

intptr_t SHGetFileInfo(const char *path, uint32_t attributes, void *info, uint32_t size, uint32_t flags)
{
    (void)path; (void)attributes; (void)flags;
    if (info) memset(info, 0, size);
    return 0;
}
