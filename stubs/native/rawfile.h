/* Shared by the stand-ins of the vendor image libraries (MIIDTGAPI, APPIPLIB): reading and
 * writing the Almedex raw format that VelmeBex's SaveRawClass writes. A 608-byte header
 * (SD_AlmedexRawImgHeader, packed to 1 byte), dwHeight rows of dwRowBytes, then wCheckHeight
 * check rows that repeat the first rows. wDepth/wFormat 24/1 is RGB colour (R,G,B), 8/0 is grey. */
#ifndef RAWFILE_H
#define RAWFILE_H
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#pragma pack(push, 1)
typedef struct {
    uint32_t dwHeaderSize;
    uint8_t cVerMajor, cVerMinor;
    char szCompany[64];
    uint16_t wDepth, wFormat;
    uint32_t dwRowBytes, dwWidth, dwHeight, XResolution, YResolution;
    uint16_t wCheckHeight;
    char szICCProfileFilename[256];
    uint8_t cReserved[256];
} RawHeader;
#pragma pack(pop)

#define RAW_CHECK_ROWS 5

/* Windows paths reach these libraries as they are: a backslash is a separator. */
static inline char *raw_path(const char *p)
{
    char *s = strdup(p ? p : "");
    for (char *c = s; *c; c++)
        if (*c == '\\') *c = '/';
    return s;
}

static inline FILE *raw_fopen(const char *path, const char *mode)
{
    char *p = raw_path(path);
    FILE *f = fopen(p, mode);
    free(p);
    return f;
}

static inline int raw_read_header(const char *path, RawHeader *h)
{
    FILE *f = raw_fopen(path, "rb");
    if (!f) return 0;
    size_t n = fread(h, 1, sizeof(RawHeader), f);
    fclose(f);
    return n == sizeof(RawHeader);
}

static inline int raw_is_supported(const RawHeader *h)
{
    return (h->wDepth == 24 && h->wFormat == 1) || (h->wDepth == 8 && h->wFormat == 0);
}

/* Reads the header and all image rows; NULL when the file is missing, short or of another layout. */
static inline uint8_t *raw_load(const char *path, RawHeader *h)
{
    FILE *f = raw_fopen(path, "rb");
    if (!f) return NULL;
    uint8_t *rows = NULL;
    if (fread(h, 1, sizeof(RawHeader), f) == sizeof(RawHeader) && raw_is_supported(h)) {
        size_t size = (size_t)h->dwRowBytes * h->dwHeight;
        rows = malloc(size ? size : 1);
        if (rows && (fseek(f, h->dwHeaderSize, SEEK_SET) != 0 || fread(rows, 1, size, f) != size)) {
            free(rows);
            rows = NULL;
        }
    }
    fclose(f);
    return rows;
}

static inline void raw_init_header(RawHeader *h, uint32_t width, uint32_t height, int colour, uint32_t xres, uint32_t yres)
{
    memset(h, 0, sizeof(*h));
    h->dwHeaderSize = sizeof(RawHeader);
    h->cVerMajor = 1;
    strcpy(h->szCompany, "Torviza");
    h->wDepth = colour ? 24 : 8;
    h->wFormat = colour ? 1 : 0;
    h->dwRowBytes = width * (colour ? 3 : 1);
    h->dwWidth = width;
    h->dwHeight = height;
    h->XResolution = xres;
    h->YResolution = yres;
    h->wCheckHeight = height < RAW_CHECK_ROWS ? height : RAW_CHECK_ROWS;
}

/* Writes header, rows and check rows; 1 on success. */
static inline int raw_save(const char *path, const RawHeader *h, const uint8_t *rows)
{
    FILE *f = raw_fopen(path, "wb");
    if (!f) return 0;
    size_t size = (size_t)h->dwRowBytes * h->dwHeight;
    size_t check = (size_t)h->dwRowBytes * h->wCheckHeight;
    int ok = fwrite(h, 1, sizeof(RawHeader), f) == sizeof(RawHeader)
          && fwrite(rows, 1, size, f) == size
          && fwrite(rows, 1, check, f) == check;
    return fclose(f) == 0 && ok;
}
#endif
