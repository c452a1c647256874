/* Stand-in for the vendor's image processing and AFIS engine APPIPLIB, which cannot be had here.
 * It does the real work the program asks of it: exposure measuring, level enhancement of raw
 * files and of bitmaps in memory, and area-average resizing of raw files and of bitmaps. */
#include "rawfile.h"

#define APPIP_IF_BGR 0
#define APPIP_IF_BGR0 1
#define APPIP_IF_PLANAR 2
#define RUN_ROWS 32

typedef struct { int ready; } Afis;

typedef struct {
    RawHeader header;        /* source layout */
    uint8_t *source;         /* source rows, NULL for a bitmap in memory */
    const uint8_t *scan0;    /* bitmap in memory */
    uint32_t srcWidth, srcHeight, srcStride, bpp;
    uint32_t dstWidth, dstHeight, dstStride, nextRow;
    char path[1024];
} Resize;

/* The session state lives in the work memory the caller allocates after Negotiate. */
typedef struct { Resize *resize; } Session;

void *AFISAPI_CreateInstance(void) { return calloc(1, sizeof(Afis)); }

int AFISAPI_Init(void *afis, int mode, uint16_t model, uint16_t subModel)
{
    (void)mode; (void)model; (void)subModel;
    if (!afis) return 0;
    ((Afis *)afis)->ready = 1;
    return 1;
}

int AFISAPI_MeasureExposure(void *afis, const char *raw, int16_t lamp, double *exposure)
{
    (void)afis; (void)lamp;
    RawHeader h;
    uint8_t *rows = raw_load(raw, &h);
    if (!rows) return 0;
    size_t size = (size_t)h.dwRowBytes * h.dwHeight;
    double sum = 0;
    for (size_t i = 0; i < size; i++) sum += rows[i];
    free(rows);
    double mean = size ? sum / size : 0;
    if (mean <= 0) return 0;
    *exposure = 128.0 / mean;
    return 1;
}

/* Stretches the samples between their lowest and highest value to 0..255. */
static void stretch(uint8_t *data, size_t rows, size_t stride, size_t width, size_t bpp, size_t channels)
{
    uint8_t lo = 255, hi = 0;
    for (size_t y = 0; y < rows; y++)
        for (size_t x = 0; x < width; x++)
            for (size_t c = 0; c < channels; c++) {
                uint8_t v = data[y * stride + x * bpp + c];
                if (v < lo) lo = v;
                if (v > hi) hi = v;
            }
    if (hi <= lo) return;
    for (size_t y = 0; y < rows; y++)
        for (size_t x = 0; x < width; x++)
            for (size_t c = 0; c < channels; c++) {
                uint8_t *v = &data[y * stride + x * bpp + c];
                *v = (uint8_t)((*v - lo) * 255 / (hi - lo));
            }
}

int AFISAPI_EnhanceWholeImage(void *afis, const char *raw, int16_t lamp, double exposure)
{
    (void)afis; (void)lamp;
    RawHeader h;
    uint8_t *rows = raw_load(raw, &h);
    if (!rows) return 0;
    size_t size = (size_t)h.dwRowBytes * h.dwHeight;
    for (size_t i = 0; i < size; i++) {
        double v = rows[i] * exposure;
        rows[i] = v > 255 ? 255 : (uint8_t)v;
    }
    size_t bpp = h.wFormat == 1 ? 3 : 1;
    stretch(rows, h.dwHeight, h.dwRowBytes, h.dwWidth, bpp, bpp);
    h.wCheckHeight = h.dwHeight < RAW_CHECK_ROWS ? h.dwHeight : RAW_CHECK_ROWS;
    int ok = raw_save(raw, &h, rows);
    free(rows);
    return ok;
}

static uint32_t format_bpp(uint32_t format) { return format == APPIP_IF_BGR ? 3 : format == APPIP_IF_BGR0 ? 4 : 1; }

int AFISAPI_EnhancePartImage(void *afis, uint8_t *scan0, uint32_t width, uint32_t height, uint32_t stride,
                             uint32_t pixelFormat, uint32_t format, uint32_t type)
{
    (void)afis; (void)pixelFormat; (void)type;
    if (!scan0) return 0;
    uint32_t bpp = format_bpp(format);
    stretch(scan0, height, stride, width, bpp, bpp == 4 ? 3 : bpp);
    return 1;
}

void *RESIZEAPI_CreateInstance(void) { return calloc(1, sizeof(Resize)); }

int RESIZEAPI_Init(void *resize) { return resize ? 1 : 0; }

void RESIZEAPI_DisposeInstance(void *resize)
{
    if (!resize) return;
    free(((Resize *)resize)->source);
    free(resize);
}

uint32_t RESIZEAPI_ALMEDEXNegotiate(void *handle, int16_t mode, const char *raw, uint32_t width, uint32_t height)
{
    (void)mode;
    Resize *r = handle;
    if (!r || !width || !height || !raw_read_header(raw, &r->header) || !raw_is_supported(&r->header)) return 0;
    snprintf(r->path, sizeof r->path, "%s", raw);
    r->bpp = r->header.wFormat == 1 ? 3 : 1;
    r->srcWidth = r->header.dwWidth;
    r->srcHeight = r->header.dwHeight;
    r->srcStride = r->header.dwRowBytes;
    r->dstWidth = width;
    r->dstHeight = height;
    r->dstStride = width * r->bpp;
    return sizeof(Session);
}

static int16_t session_start(Resize *r, void *work)
{
    if (!r || !work) return 0;
    ((Session *)work)->resize = r;
    r->nextRow = 0;
    return 1;
}

int16_t RESIZEAPI_ALMEDEXStart(void *handle, void *work)
{
    Resize *r = handle;
    if (!r) return 0;
    free(r->source);
    r->source = raw_load(r->path, &r->header);
    if (!r->source) return 0;
    r->scan0 = r->source;
    return session_start(r, work);
}

/* Writes up to `rows` resampled rows, area-averaged, to buf; returns how many. */
static int16_t session_run(void *work, uint8_t *buf, uint32_t rows)
{
    Resize *r = work ? ((Session *)work)->resize : NULL;
    if (!r || !r->scan0) return -1;
    uint32_t count = 0;
    for (; count < rows && r->nextRow < r->dstHeight; count++, r->nextRow++) {
        uint32_t y0 = (uint64_t)r->nextRow * r->srcHeight / r->dstHeight;
        uint32_t y1 = (uint64_t)(r->nextRow + 1) * r->srcHeight / r->dstHeight;
        if (y1 <= y0) y1 = y0 + 1;
        for (uint32_t x = 0; x < r->dstWidth; x++) {
            uint32_t x0 = (uint64_t)x * r->srcWidth / r->dstWidth;
            uint32_t x1 = (uint64_t)(x + 1) * r->srcWidth / r->dstWidth;
            if (x1 <= x0) x1 = x0 + 1;
            for (uint32_t c = 0; c < r->bpp; c++) {
                uint64_t sum = 0;
                for (uint32_t y = y0; y < y1; y++)
                    for (uint32_t sx = x0; sx < x1; sx++)
                        sum += r->scan0[(size_t)y * r->srcStride + (size_t)sx * r->bpp + c];
                buf[(size_t)count * r->dstStride + (size_t)x * r->bpp + c] = (uint8_t)(sum / ((uint64_t)(y1 - y0) * (x1 - x0)));
            }
        }
    }
    return (int16_t)count;
}

int16_t RESIZEAPI_ALMEDEXRun(void *handle, void *work, uint8_t *buf)
{
    (void)handle;
    return session_run(work, buf, RUN_ROWS);
}

void RESIZEAPI_ALMEDEXFinish(void *handle, void *work)
{
    Resize *r = handle;
    if (r) { free(r->source); r->source = NULL; r->scan0 = NULL; }
    if (work) ((Session *)work)->resize = NULL;
}

uint32_t RESIZEAPI_MemExNegotiate(void *handle, int16_t mode, const uint8_t *scan0, uint32_t width, uint32_t height,
                                  uint32_t stride, uint32_t pixelFormat, uint16_t format, uint16_t type,
                                  uint32_t dstWidth, uint32_t dstHeight)
{
    (void)mode; (void)pixelFormat; (void)type;
    Resize *r = handle;
    if (!r || !scan0 || !dstWidth || !dstHeight) return 0;
    r->scan0 = scan0;
    r->bpp = format_bpp(format);
    r->srcWidth = width;
    r->srcHeight = height;
    r->srcStride = stride;
    r->dstWidth = dstWidth;
    r->dstHeight = dstHeight;
    r->dstStride = (dstWidth * r->bpp + 3) / 4 * 4;
    return sizeof(Session);
}

int16_t APPIPRESIZE_MemExStart(void *handle, void *work) { return session_start(handle, work); }

int16_t APPIPRESIZE_MemExRun(void *handle, void *work, uint8_t *buf, uint32_t rows)
{
    (void)handle;
    return session_run(work, buf, rows);
}

void APPIPRESIZE_MemExFinish(void *handle, void *work)
{
    Resize *r = handle;
    if (r) r->scan0 = NULL;
    if (work) ((Session *)work)->resize = NULL;
}
