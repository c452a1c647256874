/* Stand-in for the vendor's image file library MIIDTGAPI, which cannot be had here. It does the
 * real work the program asks of it: reading raw headers, importing TIFF and JPEG files into the
 * raw format (libtiff, libjpeg) and saving raw files as JPEG, TIFF or BMP. */
#include "rawfile.h"
#include <jpeglib.h>
#include <tiffio.h>
#include <strings.h>

#define IMPORT_UNSUPPORTED (-60001)
#define IMPORT_NO_MEMORY (-60003)
#define IMPORT_FAIL (-60000)
#define DEFAULT_RESOLUTION 500 /* dpi, for files that carry none */
#define FORMAT_TIFF 0
#define FORMAT_BMP 2
#define FORMAT_JPEG 102
#define STRIP_ROWS 64

typedef struct {
    uint32_t dwYOffset;
    uint32_t dwRows;
    uint32_t dwBytesPerRow;
} ACQ_IMAGEMEMXFER;

typedef void (*ProgressCallback)(uint16_t value);
typedef int (*XferCallback)(ACQ_IMAGEMEMXFER *xfer);

static ProgressCallback progress_cb;
static XferCallback xfer_cb;
static int icc_none = 1;
static char icc_profile[256];

int MIIDTGAPI_Init(int mode) { (void)mode; return 1; }

void MIIDTGAPI_SetICCProfileFilename(int none, const char *name)
{
    icc_none = none;
    snprintf(icc_profile, sizeof icc_profile, "%s", name ? name : "");
}

void MIIDTGAPI_ImageXferCallBack(XferCallback cb) { xfer_cb = cb; }

void MIIDTGAPI_SetProgressCallBack(ProgressCallback cb) { progress_cb = cb; }

int MIIDTGAPI_GatAlmedexRAWInfo(const char *path, RawHeader *header)
{
    RawHeader h;
    if (!raw_read_header(path, &h)) return 0;
    *header = h;
    return 1;
}

/* ---- import ---- */

typedef struct { uint32_t width, height, xres, yres; int colour; uint8_t *rows; } Picture;

static int read_tiff(const char *path, Picture *pic)
{
    TIFF *tif = TIFFOpen(path, "r");
    if (!tif) return IMPORT_FAIL;
    uint16_t bps = 1, spp = 1, photometric = 0, unit = RESUNIT_INCH;
    float xres = 0, yres = 0;
    TIFFGetFieldDefaulted(tif, TIFFTAG_BITSPERSAMPLE, &bps);
    TIFFGetFieldDefaulted(tif, TIFFTAG_SAMPLESPERPIXEL, &spp);
    TIFFGetField(tif, TIFFTAG_PHOTOMETRIC, &photometric);
    TIFFGetField(tif, TIFFTAG_IMAGEWIDTH, &pic->width);
    TIFFGetField(tif, TIFFTAG_IMAGELENGTH, &pic->height);
    int grey = spp == 1 && (photometric == PHOTOMETRIC_MINISBLACK || photometric == PHOTOMETRIC_MINISWHITE);
    int rgb = (spp == 3 || spp == 4) && photometric == PHOTOMETRIC_RGB;
    if (bps != 8 || !(grey || rgb)) {
        TIFFClose(tif);
        return IMPORT_UNSUPPORTED;
    }
    if (TIFFGetField(tif, TIFFTAG_XRESOLUTION, &xres) && TIFFGetField(tif, TIFFTAG_YRESOLUTION, &yres)) {
        TIFFGetFieldDefaulted(tif, TIFFTAG_RESOLUTIONUNIT, &unit);
        if (unit == RESUNIT_CENTIMETER) { xres *= 2.54f; yres *= 2.54f; }
        if (unit != RESUNIT_NONE) { pic->xres = (uint32_t)(xres + 0.5f); pic->yres = (uint32_t)(yres + 0.5f); }
    }
    pic->colour = rgb;
    size_t count = (size_t)pic->width * pic->height;
    uint32_t *rgba = _TIFFmalloc(count * sizeof(uint32_t));
    pic->rows = malloc(count * (rgb ? 3 : 1));
    if (!rgba || !pic->rows) {
        if (rgba) _TIFFfree(rgba);
        TIFFClose(tif);
        return IMPORT_NO_MEMORY;
    }
    int ok = TIFFReadRGBAImageOriented(tif, pic->width, pic->height, rgba, ORIENTATION_TOPLEFT, 0);
    for (size_t i = 0; ok && i < count; i++) {
        if (rgb) {
            pic->rows[3 * i] = TIFFGetR(rgba[i]);
            pic->rows[3 * i + 1] = TIFFGetG(rgba[i]);
            pic->rows[3 * i + 2] = TIFFGetB(rgba[i]);
        } else {
            pic->rows[i] = TIFFGetR(rgba[i]);
        }
    }
    _TIFFfree(rgba);
    TIFFClose(tif);
    return ok ? 1 : IMPORT_FAIL;
}

static int read_jpeg(const char *path, Picture *pic)
{
    FILE *f = fopen(path, "rb");
    if (!f) return IMPORT_FAIL;
    struct jpeg_decompress_struct cinfo;
    struct jpeg_error_mgr jerr;
    cinfo.err = jpeg_std_error(&jerr);
    jpeg_create_decompress(&cinfo);
    jpeg_stdio_src(&cinfo, f);
    jpeg_read_header(&cinfo, TRUE);
    if (cinfo.num_components != 1 && cinfo.num_components != 3) {
        jpeg_destroy_decompress(&cinfo);
        fclose(f);
        return IMPORT_UNSUPPORTED;
    }
    pic->colour = cinfo.num_components == 3;
    cinfo.out_color_space = pic->colour ? JCS_RGB : JCS_GRAYSCALE;
    if (cinfo.density_unit == 1) { pic->xres = cinfo.X_density; pic->yres = cinfo.Y_density; }
    if (cinfo.density_unit == 2) { pic->xres = (uint32_t)(cinfo.X_density * 2.54 + 0.5); pic->yres = (uint32_t)(cinfo.Y_density * 2.54 + 0.5); }
    jpeg_start_decompress(&cinfo);
    pic->width = cinfo.output_width;
    pic->height = cinfo.output_height;
    size_t stride = (size_t)pic->width * cinfo.output_components;
    pic->rows = malloc(stride * pic->height);
    if (!pic->rows) {
        jpeg_destroy_decompress(&cinfo);
        fclose(f);
        return IMPORT_NO_MEMORY;
    }
    while (cinfo.output_scanline < cinfo.output_height) {
        JSAMPROW row = pic->rows + stride * cinfo.output_scanline;
        jpeg_read_scanlines(&cinfo, &row, 1);
    }
    jpeg_finish_decompress(&cinfo);
    jpeg_destroy_decompress(&cinfo);
    fclose(f);
    return 1;
}

int MIIDTGAPI_ImportImageToAlmedexRaw(const char *src, const char *dst, uint32_t *color, uint32_t *pixel,
                                      uint32_t *pixel2, uint16_t *srcDepth, uint16_t *srcFormat,
                                      uint16_t *srcRowBytes, uint32_t *underRGB, uint32_t *under, uint32_t *tcc)
{
    Picture pic = {0};
    char *path = raw_path(src);
    const char *ext = strrchr(path, '.');
    int ret = IMPORT_FAIL;
    if (ext && (!strcasecmp(ext, ".tif") || !strcasecmp(ext, ".tiff")))
        ret = read_tiff(path, &pic);
    else if (ext && (!strcasecmp(ext, ".jpg") || !strcasecmp(ext, ".jpeg")))
        ret = read_jpeg(path, &pic);
    free(path);
    if (ret == 1) {
        RawHeader h;
        raw_init_header(&h, pic.width, pic.height, pic.colour,
                        pic.xres ? pic.xres : DEFAULT_RESOLUTION, pic.yres ? pic.yres : DEFAULT_RESOLUTION);
        *srcDepth = h.wDepth;
        *srcFormat = h.wFormat;
        *srcRowBytes = (uint16_t)h.dwRowBytes;
        *color = *pixel = *pixel2 = *underRGB = *under = *tcc = 0;
        if (!raw_save(dst, &h, pic.rows)) ret = IMPORT_FAIL;
    }
    free(pic.rows);
    return ret;
}

/* ---- save ---- */

typedef struct {
    FILE *file;
    TIFF *tif;
    struct jpeg_compress_struct jpeg;
    struct jpeg_error_mgr jerr;
} Writer;

static void put16(FILE *f, uint16_t v) { fputc(v & 0xff, f); fputc(v >> 8, f); }
static void put32(FILE *f, uint32_t v) { put16(f, v & 0xffff); put16(f, v >> 16); }

static int writer_open(Writer *w, const char *path, int format, const RawHeader *h)
{
    int colour = h->wFormat == 1;
    if (format == FORMAT_TIFF) {
        w->tif = TIFFOpen(path, "w");
        if (!w->tif) return 0;
        TIFFSetField(w->tif, TIFFTAG_IMAGEWIDTH, h->dwWidth);
        TIFFSetField(w->tif, TIFFTAG_IMAGELENGTH, h->dwHeight);
        TIFFSetField(w->tif, TIFFTAG_BITSPERSAMPLE, 8);
        TIFFSetField(w->tif, TIFFTAG_SAMPLESPERPIXEL, colour ? 3 : 1);
        TIFFSetField(w->tif, TIFFTAG_PHOTOMETRIC, colour ? PHOTOMETRIC_RGB : PHOTOMETRIC_MINISBLACK);
        TIFFSetField(w->tif, TIFFTAG_PLANARCONFIG, PLANARCONFIG_CONTIG);
        TIFFSetField(w->tif, TIFFTAG_ROWSPERSTRIP, STRIP_ROWS);
        TIFFSetField(w->tif, TIFFTAG_XRESOLUTION, (float)h->XResolution);
        TIFFSetField(w->tif, TIFFTAG_YRESOLUTION, (float)h->YResolution);
        TIFFSetField(w->tif, TIFFTAG_RESOLUTIONUNIT, RESUNIT_INCH);
        return 1;
    }
    w->file = fopen(path, "wb");
    if (!w->file) return 0;
    if (format == FORMAT_JPEG) {
        w->jpeg.err = jpeg_std_error(&w->jerr);
        jpeg_create_compress(&w->jpeg);
        jpeg_stdio_dest(&w->jpeg, w->file);
        w->jpeg.image_width = h->dwWidth;
        w->jpeg.image_height = h->dwHeight;
        w->jpeg.input_components = colour ? 3 : 1;
        w->jpeg.in_color_space = colour ? JCS_RGB : JCS_GRAYSCALE;
        jpeg_set_defaults(&w->jpeg);
        jpeg_set_quality(&w->jpeg, 90, TRUE);
        w->jpeg.density_unit = 1;
        w->jpeg.X_density = (UINT16)h->XResolution;
        w->jpeg.Y_density = (UINT16)h->YResolution;
        jpeg_start_compress(&w->jpeg, TRUE);
        return 1;
    }
    /* BMP: bottom-up rows, so the whole file is laid out here and rows are placed by offset. */
    uint32_t stride = (h->dwWidth * (colour ? 3 : 1) + 3) / 4 * 4;
    uint32_t palette = colour ? 0 : 256 * 4;
    uint32_t offset = 14 + 40 + palette;
    fputc('B', w->file); fputc('M', w->file);
    put32(w->file, offset + stride * h->dwHeight); put32(w->file, 0); put32(w->file, offset);
    put32(w->file, 40); put32(w->file, h->dwWidth); put32(w->file, h->dwHeight);
    put16(w->file, 1); put16(w->file, colour ? 24 : 8); put32(w->file, 0);
    put32(w->file, stride * h->dwHeight);
    put32(w->file, (uint32_t)(h->XResolution / 0.0254 + 0.5)); put32(w->file, (uint32_t)(h->YResolution / 0.0254 + 0.5));
    put32(w->file, colour ? 0 : 256); put32(w->file, 0);
    for (int i = 0; !colour && i < 256; i++) { fputc(i, w->file); fputc(i, w->file); fputc(i, w->file); fputc(0, w->file); }
    return 1;
}

static int writer_rows(Writer *w, int format, const RawHeader *h, const uint8_t *rows, uint32_t y, uint32_t count)
{
    for (uint32_t i = 0; i < count; i++) {
        const uint8_t *row = rows + (size_t)i * h->dwRowBytes;
        if (format == FORMAT_TIFF) {
            if (TIFFWriteScanline(w->tif, (void *)row, y + i, 0) < 0) return 0;
        } else if (format == FORMAT_JPEG) {
            JSAMPROW r = (JSAMPROW)row;
            jpeg_write_scanlines(&w->jpeg, &r, 1);
        } else {
            int colour = h->wFormat == 1;
            uint32_t stride = (h->dwWidth * (colour ? 3 : 1) + 3) / 4 * 4;
            uint32_t offset = 14 + 40 + (colour ? 0 : 1024);
            uint8_t *line = calloc(stride, 1);
            for (uint32_t x = 0; x < h->dwWidth; x++) {
                if (colour) {
                    line[3 * x] = row[3 * x + 2];
                    line[3 * x + 1] = row[3 * x + 1];
                    line[3 * x + 2] = row[3 * x];
                } else {
                    line[x] = row[x];
                }
            }
            fseek(w->file, offset + (long)stride * (h->dwHeight - 1 - (y + i)), SEEK_SET);
            size_t n = fwrite(line, 1, stride, w->file);
            free(line);
            if (n != stride) return 0;
        }
    }
    return 1;
}

static int writer_close(Writer *w, int format, int finish)
{
    int ok = 1;
    if (format == FORMAT_TIFF) {
        TIFFClose(w->tif);
        return 1;
    }
    if (format == FORMAT_JPEG) {
        if (finish) jpeg_finish_compress(&w->jpeg);
        jpeg_destroy_compress(&w->jpeg);
    }
    ok = fclose(w->file) == 0;
    return ok;
}

int16_t MIIDTGAPI_SaveImage(const char *raw, const char *dst, uint16_t format, int flag)
{
    (void)flag;
    RawHeader h;
    uint8_t *rows = raw_load(raw, &h);
    if (!rows || (format != FORMAT_TIFF && format != FORMAT_BMP && format != FORMAT_JPEG)) {
        free(rows);
        return 0;
    }
    char *path = raw_path(dst);
    Writer w;
    memset(&w, 0, sizeof w);
    int16_t result = writer_open(&w, path, format, &h) ? 1 : 0;
    for (uint32_t y = 0; result == 1 && y < h.dwHeight; y += STRIP_ROWS) {
        uint32_t count = h.dwHeight - y < STRIP_ROWS ? h.dwHeight - y : STRIP_ROWS;
        if (progress_cb) progress_cb((uint16_t)(y * 100 / h.dwHeight));
        if (!writer_rows(&w, format, &h, rows + (size_t)y * h.dwRowBytes, y, count)) {
            result = 0;
            break;
        }
        ACQ_IMAGEMEMXFER xfer = { y, count, h.dwRowBytes };
        if (xfer_cb && xfer_cb(&xfer) != 1) result = 3;
    }
    if (w.file || w.tif) {
        if (!writer_close(&w, format, result == 1)) result = 0;
        if (result != 1) remove(path);
        else if (progress_cb) progress_cb(100);
    }
    free(path);
    free(rows);
    return result;
}
