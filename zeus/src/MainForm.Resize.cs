/*
 * Turns scanned image data into GDI+ bitmaps at a new size, using the native APPIPLIB resize
 * library for every real scaling step. Both resize methods drive one handle through the same order
 * of calls: create an instance, Init it, Negotiate to learn the size of a work buffer, allocate
 * that buffer, Start, call Run repeatedly to receive output rows from top to bottom, Finish, then
 * dispose the instance and free the buffer. The first method reads a raw file with a header and
 * returns a bitmap. The second scales a locked in-memory bitmap and saves a grayscale BMP. A
 * static helper derives a .raw file name.
 */
#region using
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using NTwain;
using NTwain.Data;
#endregion

namespace zeus
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Returns a bitmap of the raw image in rawfilename that fits inside dstWidth x dstHeight
        /// with its aspect ratio kept. It returns null when the header is neither 24-bit color
        /// (wFormat 1) nor 8-bit gray (wFormat 0), when either target size is zero, or when any
        /// native step fails. An image strictly smaller than the target in both directions is
        /// decoded as is from the file. Otherwise the file name is handed to the native library,
        /// which delivers scaled rows. Exceptions inside are shown in a message box, not thrown.
        /// </summary>
        public Image AlmedexRawResized_IAPPIPRESIZE(string rawfilename, SD_AlmedexRawImgHeader stheader, uint dstWidth, uint dstHeight, PixelFormat outpixelformat)
        {
            Log.Write("AlmedexRawResized_IAPPIPRESIZE Start");
            // Both start as zero so the cleanup after the try and in the catch can tell what was
            // acquired; the direct-copy branch never sets either of them.
            IntPtr hResize = IntPtr.Zero;
            IntPtr unmanagedPointer = IntPtr.Zero;
            // Stays null on every path that produces no image, and that null is what the caller
            // receives in those cases.
            Image dstImage = null;

            try
            {
                // && binds tighter than ||, so exactly two header combinations pass: format 1 with
                // depth 24, or format 0 with depth 8. Any other combination skips all work and
                // returns null.
                if(stheader.wFormat == 1 && stheader.wDepth == 24 || stheader.wFormat == 0 && stheader.wDepth == 8)
                {
                    // A zero target size in either direction returns null without reading the file
                    // or creating a native instance.
                    if (dstWidth != 0 && dstHeight != 0)
                    {
                        // Zero is PixelFormat.Undefined, so the output format falls back to the
                        // one matching the source: 24bpp RGB for color headers, 8bpp indexed for
                        // gray ones.
                        if (outpixelformat == 0)
                        {
                            // outpixelformat is not initialized.
                            outpixelformat = stheader.wFormat == 1 && stheader.wDepth == 24 ? PixelFormat.Format24bppRgb : PixelFormat.Format8bppIndexed;
                        }
                        else
                        {
                            // Only three output formats are produced: 24bpp RGB, 32bpp ARGB and
                            // 8bpp indexed. Any other request becomes 24bpp RGB, so every later
                            // switch on outpixelformat hits one of its three cases.
                            switch (outpixelformat)
                            {
                                case PixelFormat.Format24bppRgb:
                                case PixelFormat.Format32bppArgb:
                                    break;
                                // Format8bppIndexed also lands in default and is kept by the check
                                // below; every other format is replaced.
                                default:
                                    if (outpixelformat != PixelFormat.Format8bppIndexed)
                                    {
                                        outpixelformat = PixelFormat.Format24bppRgb;
                                    }
                                    break;
                            }
                        }

                        // These start as the source dimensions and row size. The direct branch
                        // uses them unchanged, while the resize branch overwrites width, height
                        // and row size with the scaled values.
                        ushort wDepth = stheader.wDepth;
                        ushort wFormat = stheader.wFormat;
                        uint dstRealWidth = stheader.dwWidth;
                        uint dstRealHeight = stheader.dwHeight;
                        uint dwBitRowBytes = stheader.dwRowBytes;

                        // Strictly smaller in both directions means no scaling is needed. If
                        // either side equals or exceeds its target, the native resize path runs,
                        // even when only one side is too large.
                        if (stheader.dwWidth < dstWidth && stheader.dwHeight < dstHeight)
                        {
                            // Use original image data without resizing.
                            byte[] rawdata = File.ReadAllBytes(rawfilename);
                            // srcBuf holds dwRowBytes * dwHeight bytes of pixel data that follow
                            // dwHeaderSize bytes of header. Rows are then addressed by dwRowBytes
                            // from the header, not by width times bytes per pixel. A file shorter
                            // than that makes Array.Copy throw, and the catch returns null.
                            byte[] srcBuf = new byte[dwBitRowBytes * dstRealHeight];
                            System.Array.Copy(rawdata, stheader.dwHeaderSize, srcBuf, 0, dwBitRowBytes * dstRealHeight);

                            // The bitmap keeps the source pixel size and the header's X and Y
                            // resolution.
                            Bitmap bitmap = new Bitmap((int)dstRealWidth, (int)dstRealHeight, outpixelformat);
                            bitmap.SetResolution(stheader.XResolution, stheader.YResolution);
                            // Locked for writing. All six conversions below write through Scan0 or
                            // scan0, and the lock is released after the switch.
                            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
                            IntPtr scan0 = bitmapData.Scan0;

                            // Color source: three bytes per pixel in R, G, B order, as the labels
                            // in the 32bpp case show. GDI+ keeps 24bpp and 32bpp pixels as B, G, R
                            // (then A) in memory, so each conversion swaps the first and third
                            // bytes.
                            if (wFormat == 1 && wDepth == 24)
                            {
                                switch (outpixelformat)
                                {
                                    case PixelFormat.Format24bppRgb:
                                        {
                                            // A whole-image buffer laid out with the bitmap's
                                            // Stride is filled and then copied in one
                                            // Marshal.Copy. Row padding bytes past width * 3 stay
                                            // zero.
                                            byte[] bmpBuf = new byte[bitmapData.Height * bitmapData.Stride];
                                            int offsetsrc = 0;
                                            for (int y = 0; y < dstRealHeight; y++)
                                            {
                                                for (int x = 0; x < dstRealWidth; x++)
                                                {
                                                    offsetsrc = x * 3;
                                                    // Destination byte 0 (blue in GDI+) takes source
                                                    // byte 2, and byte 2 (red) takes source byte 0;
                                                    // green stays in the middle.
                                                    bmpBuf[y * bitmapData.Stride + x * 3 + 0] = srcBuf[y * dwBitRowBytes + offsetsrc + 2];
                                                    bmpBuf[y * bitmapData.Stride + x * 3 + 1] = srcBuf[y * dwBitRowBytes + offsetsrc + 1];
                                                    bmpBuf[y * bitmapData.Stride + x * 3 + 2] = srcBuf[y * dwBitRowBytes + offsetsrc + 0];
                                                }
                                            }
                                            Marshal.Copy(bmpBuf, 0, bitmapData.Scan0, bitmapData.Height * bitmapData.Stride);
                                        }
                                        break;
                                    case PixelFormat.Format32bppArgb:
                                        {
                                            byte[] bmpBuf = new byte[bitmapData.Height * bitmapData.Stride];
                                            int offsetdst = 0;
                                            int offsetsrc = 0;
                                            for (int y = 0; y < dstRealHeight; y++)
                                            {
                                                for (int x = 0; x < dstRealWidth; x++)
                                                {
                                                    offsetdst = x * 4;
                                                    offsetsrc = x * 3;
                                                    // Alpha is set to 255 for every pixel so the 32bpp
                                                    // result is fully opaque; a zero byte would make the
                                                    // image transparent.
                                                    bmpBuf[y * bitmapData.Stride + offsetdst + 3] = 255;	// Alpha
                                                    bmpBuf[y * bitmapData.Stride + offsetdst + 2] = srcBuf[y * dwBitRowBytes + offsetsrc + 0]; // R
                                                    bmpBuf[y * bitmapData.Stride + offsetdst + 1] = srcBuf[y * dwBitRowBytes + offsetsrc + 1]; // G
                                                    bmpBuf[y * bitmapData.Stride + offsetdst + 0] = srcBuf[y * dwBitRowBytes + offsetsrc + 2]; // B
                                                }
                                            }
                                            Marshal.Copy(bmpBuf, 0, bitmapData.Scan0, bitmapData.Height * bitmapData.Stride);
                                        }
                                        break;
                                    case PixelFormat.Format8bppIndexed:
                                        {
                                            // An indexed bitmap needs a palette, so the one
                                            // returned by MDUtilities.SetGrayPalette is assigned
                                            // before index values are written.
                                            bitmap.Palette = MDUtilities.SetGrayPalette(bitmap.Palette);
                                            int offsetdst = 0;
                                            int offsetsrc = 0;
                                            // Only one row is buffered here. Each row is converted
                                            // into bmpBuf and copied to scan0, and scan0 then
                                            // moves down by one Stride.
                                            byte[] bmpBuf = new byte[bitmapData.Stride];
                                            for (int y = 0; y < dstRealHeight; y++)
                                            {
                                                for (int x = 0; x < dstRealWidth; x++)
                                                {
                                                    offsetsrc = 3 * x;
                                                    // Weights of 30, 59 and 11 percent on the three
                                                    // source bytes; the +50 makes the integer division
                                                    // by 100 round to nearest. Example: bytes 200, 100,
                                                    // 50 give (6000 + 5900 + 550 + 50) / 100 = 125.
                                                    bmpBuf[x] = (byte)((srcBuf[y * dwBitRowBytes + offsetsrc + 0] * 30 + 
                                                                        srcBuf[y * dwBitRowBytes + offsetsrc + 1] * 59 + 
                                                                        srcBuf[y * dwBitRowBytes + offsetsrc + 2] * 11 + 50) / 100);
                                                }
                                                // A full Stride is copied per row. Bytes of bmpBuf
                                                // past the width are never written and stay zero, so
                                                // the padding is zero too.
                                                Marshal.Copy(bmpBuf, 0, scan0, bitmapData.Stride);
                                                offsetdst += (int)dwBitRowBytes;
                                                scan0 = IntPtr.Add(scan0, bitmapData.Stride);
                                            }
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                // Gray source: one byte per pixel, found at y * dwRowBytes + x in
                                // srcBuf.
                                switch (outpixelformat)
                                {
                                    case PixelFormat.Format24bppRgb:
                                        {
                                            byte[] bmpBuf = new byte[bitmapData.Height * bitmapData.Stride];
                                            int offsetdst = 0;
                                            for (int y = 0; y < dstRealHeight; y++)
                                            {
                                                for (int x = 0; x < dstRealWidth; x++)
                                                {
                                                    offsetdst = x * 3;
                                                    // The single gray byte is copied into all three
                                                    // channels, giving an RGB pixel with equal
                                                    // components.
                                                    bmpBuf[y * bitmapData.Stride + offsetdst + 2] =
                                                    bmpBuf[y * bitmapData.Stride + offsetdst + 1] =
                                                    bmpBuf[y * bitmapData.Stride + offsetdst + 0] = srcBuf[y * dwBitRowBytes + x];
                                                }
                                            }
                                            Marshal.Copy(bmpBuf, 0, bitmapData.Scan0, bitmapData.Height * bitmapData.Stride);
                                        }
                                        break;
                                    case PixelFormat.Format32bppArgb:
                                        {
                                            byte[] bmpBuf = new byte[bitmapData.Height * bitmapData.Stride];
                                            int offsetdst = 0;
                                            for (int y = 0; y < dstRealHeight; y++)
                                            {
                                                for (int x = 0; x < dstRealWidth; x++)
                                                {
                                                    offsetdst = x * 4;
                                                    bmpBuf[y * bitmapData.Stride + offsetdst + 3] = 255;	// Alpha
                                                    bmpBuf[y * bitmapData.Stride + offsetdst + 2] =
                                                    bmpBuf[y * bitmapData.Stride + offsetdst + 1] =
                                                    bmpBuf[y * bitmapData.Stride + offsetdst + 0] = srcBuf[y * dwBitRowBytes + x];
                                                }
                                            }
                                            Marshal.Copy(bmpBuf, 0, bitmapData.Scan0, bitmapData.Height * bitmapData.Stride);
                                        }
                                        break;
                                    case PixelFormat.Format8bppIndexed:
                                        {
                                            bitmap.Palette = MDUtilities.SetGrayPalette(bitmap.Palette);
                                            int offsetdst = 0;
                                            byte[] bmpBuf = new byte[bitmapData.Stride];
                                            for (int y = 0; y < dstRealHeight; y++)
                                            {
                                                // Each gray row is dwBitRowBytes bytes starting at
                                                // offsetdst in srcBuf. It passes through bmpBuf,
                                                // which is Stride bytes long, so a full Stride can
                                                // then be written to the bitmap.
                                                System.Array.Copy(srcBuf, offsetdst, bmpBuf, 0, dwBitRowBytes);
                                                Marshal.Copy(bmpBuf, 0, scan0, bitmapData.Stride);
                                                offsetdst += (int)dwBitRowBytes;
                                                scan0 = IntPtr.Add(scan0, bitmapData.Stride);
                                            }
                                        }
                                        break;
                                }
                            }

                            // Unlocking commits the written pixels; only then is the bitmap handed
                            // back as the result.
                            bitmap.UnlockBits(bitmapData);
                            dstImage = bitmap;
                        }
                        else
                        {
                            // Call resize API
                            float fRatio = Math.Min((float)dstWidth / (float)stheader.dwWidth,
                                                    (float)dstHeight / (float)stheader.dwHeight);
                            // fRatio is the smaller of the two scale factors, so the result fits
                            // inside the target box with its aspect ratio kept. This branch runs
                            // only when one side is at least its target, so the ratio is at most
                            // 1. Example: a 4000 x 2000 source into 1000 x 1000 gives min(0.25,
                            // 0.5) = 0.25, so 1000 x 500.
                            dstRealWidth = (uint)((float)stheader.dwWidth * fRatio);
                            dstRealHeight = (uint)((float)stheader.dwHeight * fRatio);

                            // Truncating a very small ratio can give 0 columns or rows; these are
                            // raised to 1 so a valid bitmap can be created. Example: 4000 x 10
                            // into 100 x 100 gives ratio 0.025, width 100 and height 0.25, which
                            // becomes 1.
                            if (dstRealWidth == 0) dstRealWidth = 1;
                            if (dstRealHeight == 0) dstRealHeight = 1;
                            // Rows of the native output are read as unpadded: width * 3 bytes for
                            // color and width bytes for gray. The size of dstBuf and the index y *
                            // dstRealWidth * 3 below rely on this, and it differs from the
                            // bitmap's 4-byte-aligned Stride.
                            dwBitRowBytes = (stheader.wFormat == 1 && stheader.wDepth == 24) ? dstRealWidth * (uint)3 : dstRealWidth;

                            Log.Write("AlmedexRawResized_IAPPIPRESIZE : RESIZEAPI_CreateInstance Start");
                            // A zero handle means no instance. The method then falls through to
                            // cleanup and returns null with only a log line, no message box.
                            hResize = NativeMethods.APPIPLIB.RESIZEAPI_CreateInstance();
                            Log.Write("AlmedexRawResized_IAPPIPRESIZE : RESIZEAPI_CreateInstance End");
                            if (hResize == IntPtr.Zero)
                            {
                                Log.Write("AlmedexRawResized_IAPPIPRESIZE : RESIZEAPI_CreateInstance End fail");
                            }
                            else
                            {
                                Log.Write("AlmedexRawResized_IAPPIPRESIZE : RESIZEAPI_Init Start");
                                // Init must return exactly 1. Any other value is logged and the
                                // method returns null after cleanup.
                                int nRet = NativeMethods.APPIPLIB.RESIZEAPI_Init(hResize);
                                Log.Write("AlmedexRawResized_IAPPIPRESIZE : RESIZEAPI_Init End");
                                if (nRet != 1)
                                {
                                    Log.Write($"AlmedexRawResized_IAPPIPRESIZE : RESIZEAPI_Init End Fail. Return Value = {nRet}");
                                }
                                else
                                {
                                    Log.Write("AlmedexRawResized_IAPPIPRESIZE : RESIZEAPI_ALMEDEXNegotiate Start");
                                    // Negotiate receives the raw file name and the already scaled
                                    // size. Its return value is taken as the byte count of the
                                    // work memory that Start, every Run and Finish are given.
                                    uint nResizeNego = NativeMethods.APPIPLIB.RESIZEAPI_ALMEDEXNegotiate(hResize, 1, rawfilename, dstRealWidth, dstRealHeight);
                                    Log.Write("AlmedexRawResized_IAPPIPRESIZE : RESIZEAPI_ALMEDEXNegotiate End");
                                    unmanagedPointer = Marshal.AllocHGlobal((int)nResizeNego);

                                    Bitmap bitmap = null;
                                    // nResizeNego is unsigned, so only 0 fails here. That case
                                    // shows a message box and returns null.
                                    if (nResizeNego > 0)
                                    {
                                        // Call Start API
                                        Log.Write("AlmedexRawResized_IAPPIPRESIZE : RESIZEAPI_ALMEDEXStart Start");
                                        // Start must return 1 before any Run call; other values
                                        // are logged and shown, and dstImage stays null.
                                        short nResizeStart = NativeMethods.APPIPLIB.RESIZEAPI_ALMEDEXStart(hResize, unmanagedPointer);
                                        Log.Write("AlmedexRawResized_IAPPIPRESIZE : RESIZEAPI_ALMEDEXStart End");
                                        if (nResizeStart == 1)
                                        {
                                            // scanOffset counts output rows already placed in the
                                            // bitmap and ends the loop when it reaches
                                            // dstRealHeight. dst and src are shared by the six
                                            // conversion cases below.
                                            uint scanOffset = 0;                                    
                                            short nRet2 = 0;
                                            int src = 0, dst = 0; // use when deplicate image data.

                                            // The result has the scaled size and the chosen output
                                            // format. It keeps the header's resolution values, not
                                            // values multiplied by fRatio.
                                            bitmap = new Bitmap((int)dstRealWidth, (int)dstRealHeight, outpixelformat);
                                            bitmap.SetResolution(stheader.XResolution, stheader.YResolution);
                                            // Locked once for the whole loop. scan0 walks down the
                                            // rows as each batch from Run is written, and the lock
                                            // is released after the loop.
                                            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
                                            IntPtr scan0 = bitmapData.Scan0;

                                            // Create Buffer
                                            byte[] dstBuf = new byte[dwBitRowBytes * dstRealHeight];

                                            // Circular resize API calls until scan over.
                                            do
                                            {
                                                // Each Run call fills the start of dstBuf with the
                                                // next group of output rows and returns how many
                                                // rows it wrote. No rows, or a negative value, means
                                                // failure and ends the loop.
                                                nRet2 = NativeMethods.APPIPLIB.RESIZEAPI_ALMEDEXRun(hResize, unmanagedPointer, dstBuf);
                                                // nRet2 keeps its value after the loop, where a
                                                // value of 0 or below marks the whole run as failed.
                                                if (nRet2 <= 0) break;

                                                // The conversion depends on the header format of the
                                                // source rows in dstBuf and on the requested output
                                                // format, giving six cases.
                                                if (wFormat == 1 && wDepth == 24)
                                                {
                                                    switch (outpixelformat)
                                                    {
                                                        case PixelFormat.Format24bppRgb:
                                                            {
                                                                // bmpBuf spans the whole image, but only this
                                                                // batch's rows are filled, at scanOffset * Stride.
                                                                // The copy below starts at dst, which equals the
                                                                // batch's first row times Stride, so only the new
                                                                // rows reach the bitmap.
                                                                byte[] bmpBuf = new byte[bitmapData.Stride * bitmapData.Height];
                                                                int offsetdst = 0;

                                                                for (int y = 0; y < nRet2; y++)
                                                                {
                                                                    for (int x = 0; x < dstRealWidth; x++)
                                                                    {
                                                                        offsetdst = 3 * x;
                                                                        // Row y of the batch is read at y * dstRealWidth * 3
                                                                        // in dstBuf and written in GDI+ B, G, R order, with
                                                                        // its first and third bytes swapped.
                                                                        bmpBuf[scanOffset * bitmapData.Stride + offsetdst + 2] = dstBuf[y * dstRealWidth * 3 + offsetdst + 0];
                                                                        bmpBuf[scanOffset * bitmapData.Stride + offsetdst + 1] = dstBuf[y * dstRealWidth * 3 + offsetdst + 1];
                                                                        bmpBuf[scanOffset * bitmapData.Stride + offsetdst + 0] = dstBuf[y * dstRealWidth * 3 + offsetdst + 2];
                                                                    }
                                                                    // scanOffset advances once per row, so it both
                                                                    // places rows in bmpBuf and counts progress toward
                                                                    // dstRealHeight.
                                                                    scanOffset++;
                                                                }

                                                                // Example with a Stride of 3000 and batches of 16
                                                                // rows: the first copy moves bytes 0 to 48000 of
                                                                // bmpBuf to the top of the bitmap. dst then becomes
                                                                // 48000 and scan0 moves 48000 bytes, so the second
                                                                // batch lands right below.
                                                                Marshal.Copy(bmpBuf, dst, scan0, nRet2 * bitmapData.Stride);
                                                                dst += nRet2 * bitmapData.Stride;
                                                                scan0 = IntPtr.Add(scan0, nRet2 * bitmapData.Stride);
                                                            }
                                                            break;
                                                        case PixelFormat.Format32bppArgb:
                                                            {
                                                                byte[] bmpBuf = new byte[bitmapData.Stride * bitmapData.Height];
                                                                int offsetdst = 0;
                                                                int offsetsrc = 0;

                                                                for (int y = 0; y < nRet2; y++)
                                                                {
                                                                    for (int x = 0; x < dstRealWidth; x++) 
                                                                    {
                                                                        offsetdst = x * 4;
                                                                        offsetsrc = x * 3;
                                                                        bmpBuf[scanOffset * bitmapData.Stride + offsetdst + 3] = 255;	// Alpha
                                                                        bmpBuf[scanOffset * bitmapData.Stride + offsetdst + 2] = dstBuf[y * dstRealWidth * 3 + offsetsrc + 0]; // R
                                                                        bmpBuf[scanOffset * bitmapData.Stride + offsetdst + 1] = dstBuf[y * dstRealWidth * 3 + offsetsrc + 1]; // G
                                                                        bmpBuf[scanOffset * bitmapData.Stride + offsetdst + 0] = dstBuf[y * dstRealWidth * 3 + offsetsrc + 2]; // B
                                                                    }
                                                                    scanOffset++;
                                                                }

                                                                Marshal.Copy(bmpBuf, dst, scan0, nRet2 * bitmapData.Stride);
                                                                dst += nRet2 * bitmapData.Stride;
                                                                scan0 = IntPtr.Add(scan0, nRet2 * bitmapData.Stride);
                                                            }
                                                            break;
                                                        case PixelFormat.Format8bppIndexed:
                                                            {
                                                                // For 8bpp output only one row is buffered, and each
                                                                // converted row goes straight to scan0. So dst is
                                                                // reset per batch and is not used to offset bmpBuf.
                                                                byte[] bmpBuf = new byte[dstRealWidth];

                                                                bitmap.Palette = MDUtilities.SetGrayPalette(bitmap.Palette);
                                                                dst = 0;
                                                                for (int y = 0; y < nRet2; y++)
                                                                {
                                                                    for (int x = 0; x < dstRealWidth; x++)
                                                                    {
                                                                        src = 3 * x;
                                                                        // Same rounded 30/59/11 weighting as in the direct
                                                                        // branch, read from the unpadded batch row in
                                                                        // dstBuf.
                                                                        bmpBuf[x] = (byte)((dstBuf[y * dstRealWidth * 3 + src + 0] * 30 + dstBuf[y * dstRealWidth * 3 + src + 1] * 59 + dstBuf[y * dstRealWidth * 3 + src + 2] * 11 + 50) / 100);
                                                                    }
                                                                    // Only bmpBuf.Length bytes, the width, are copied,
                                                                    // so the bitmap's padding bytes are left as they
                                                                    // were.
                                                                    Marshal.Copy(bmpBuf, 0, scan0, bmpBuf.Length);
                                                                    dst += (int)dwBitRowBytes;
                                                                    scan0 = IntPtr.Add(scan0, bitmapData.Stride);
                                                                    scanOffset++;
                                                                }
                                                            }
                                                            break;
                                                    }
                                                }
                                                else if (wFormat == 0 && wDepth == 8)
                                                {
                                                    switch (outpixelformat)
                                                    {
                                                        case PixelFormat.Format24bppRgb:
                                                            {
                                                                byte[] bmpBuf = new byte[bitmapData.Stride * bitmapData.Height];
                                                                for (int y = 0; y < nRet2; y++)
                                                                {
                                                                    for (int x = 0; x < dstRealWidth; x++)
                                                                    {
                                                                        // The gray value is repeated into B, G and R. The
                                                                        // gray batch row starts at y * dstRealWidth in
                                                                        // dstBuf.
                                                                        bmpBuf[scanOffset * bitmapData.Stride + (x * 3) + 2] =
                                                                        bmpBuf[scanOffset * bitmapData.Stride + (x * 3) + 1] =
                                                                        bmpBuf[scanOffset * bitmapData.Stride + (x * 3) + 0] = dstBuf[y * dstRealWidth + x];
                                                                    }
                                                                    scanOffset++;
                                                                }
                                                                Marshal.Copy(bmpBuf, dst, scan0, nRet2 * bitmapData.Stride);
                                                                dst += nRet2 * bitmapData.Stride;
                                                                scan0 = IntPtr.Add(scan0, nRet2 * bitmapData.Stride);
                                                            }
                                                            break;
                                                        case PixelFormat.Format32bppArgb:
                                                            {
                                                                byte[] bmpBuf = new byte[bitmapData.Stride * bitmapData.Height];
                                                                for (int y = 0; y < nRet2; y ++)
                                                                {
                                                                    for (int x = 0; x < dstRealWidth; x ++)
                                                                    {
                                                                        bmpBuf[scanOffset * bitmapData.Stride + (x * 4) + 3] = 255;	// Alpha
                                                                        bmpBuf[scanOffset * bitmapData.Stride + (x * 4) + 2] =
                                                                        bmpBuf[scanOffset * bitmapData.Stride + (x * 4) + 1] =
                                                                        bmpBuf[scanOffset * bitmapData.Stride + (x * 4) + 0] = dstBuf[y * dstRealWidth + x];
                                                                    }
                                                                    scanOffset++;
                                                                }
                                                                Marshal.Copy(bmpBuf, dst, scan0, nRet2 * bitmapData.Stride);
                                                                dst += nRet2 * bitmapData.Stride;
                                                                scan0 = IntPtr.Add(scan0, nRet2 * bitmapData.Stride);
                                                            }
                                                            break;
                                                        case PixelFormat.Format8bppIndexed:
                                                            {
                                                                byte[] bmpBuf = new byte[dstRealWidth];
                                                                bitmap.Palette = MDUtilities.SetGrayPalette(bitmap.Palette);
                                                                // dst restarts at 0 each batch because Run places
                                                                // every batch at the start of dstBuf. It then steps
                                                                // by one unpadded row (dwBitRowBytes) per output
                                                                // row.
                                                                dst = 0;
                                                                for (int y = 0; y < nRet2; y++)
                                                                {
                                                                    System.Array.Copy(dstBuf, dst, bmpBuf, 0, dwBitRowBytes);
                                                                    // Exactly dwBitRowBytes bytes are written per row,
                                                                    // so the bitmap's row padding is not touched.
                                                                    Marshal.Copy(bmpBuf, 0, scan0, (int)dwBitRowBytes);
                                                                    dst += (int)dwBitRowBytes;
                                                                    scan0 = IntPtr.Add(scan0, bitmapData.Stride);
                                                                    scanOffset++;
                                                                }
                                                            }
                                                            break;
                                                    }
                                                }
                                            } while (scanOffset < dstRealHeight);

                                            // The lock is released before Finish and before
                                            // success is decided, so a failed bitmap can be
                                            // disposed below.
                                            bitmap.UnlockBits(bitmapData);

                                            // Resize API finish
                                            NativeMethods.APPIPLIB.RESIZEAPI_ALMEDEXFinish(hResize, unmanagedPointer);

                                            // Success needs both a positive last Run result and
                                            // exactly dstRealHeight rows. A Run that fails partway
                                            // leaves scanOffset short; the partial bitmap is then
                                            // disposed and the method returns null.
                                            if (nRet2 <= 0 || scanOffset != dstRealHeight)
                                            {
                                                MessageBox.Show("RESIZEAPI_ALMEDEXRun() failed!", MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                                bitmap.Dispose();
                                            }
                                            else
                                            {
                                                // Ownership passes to the caller, which must dispose
                                                // the returned image.
                                                dstImage = bitmap;
                                            }
                                        }
                                        else
                                        {
                                            Log.Write($"AlmedexRawResized_IAPPIPRESIZE : RESIZEAPI_ALMEDEXStart End Fail. Return Value = {nResizeStart}");
                                            MessageBox.Show("RESIZEAPI_ALMEDEXStart() failed!", MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                        }
                                    }
                                    else
                                    {
                                        // Reached when Negotiate returned 0; no Start, Run or
                                        // Finish call is made, and cleanup after the try still
                                        // disposes the instance.
                                        MessageBox.Show("RESIZEAPI_ALMEDEXNegotiate() failed!", MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                    }
                                }
                            }
                        }
                    }
                }

                // Close resize API and free its work memory.
                if (hResize != IntPtr.Zero) NativeMethods.APPIPLIB.RESIZEAPI_DisposeInstance(hResize);
                // On the success path Finish has already run. The instance is disposed before its
                // work memory is freed, and both checks skip resources never acquired, as in the
                // direct-copy branch.
                if (unmanagedPointer != IntPtr.Zero) Marshal.FreeHGlobal(unmanagedPointer);

                Log.Write("AlmedexRawResized_IAPPIPRESIZE End");
                return dstImage;
            }
            catch (Exception e)
            {
                // Close resize API and free its work memory.
                if (hResize != IntPtr.Zero) NativeMethods.APPIPLIB.RESIZEAPI_DisposeInstance(hResize);
                // The catch repeats the cleanup because there is no finally block. Without it, an
                // exception after CreateInstance would leave the native instance and work memory
                // allocated.
                if (unmanagedPointer != IntPtr.Zero) Marshal.FreeHGlobal(unmanagedPointer);

                Log.Write("AlmedexRawResized_IAPPIPRESIZE End");
                // The exception is shown to the user and swallowed, so callers see only a null
                // result.
                MessageBox.Show(null, e.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return null;
            }
        }

        /// <summary>
        /// Scales srcImage to nDstRes dots per inch through the native memory-based resize calls,
        /// converts each scaled strip to gray, and saves the result as an 8bpp BMP at
        /// strClippedImgfilename. Only 24bpp RGB, 32bpp ARGB and 8bpp indexed sources are handled;
        /// other formats return without writing. Failures are logged or shown and exceptions in the
        /// try are caught. The finally block releases whatever was acquired.
        /// </summary>
        public void AlmedexResizeClipImage(Bitmap srcImage, uint nDstRes, string strClippedImgfilename)
        {
            Log.Write("AlmedexResizedClipImage Start");
            // Every disposable object and native handle is declared outside the try, so the
            // finally block can release whichever of them exist after any return or exception.
            IntPtr hResize = IntPtr.Zero;
            BitmapData sbitmapData = null;
            Bitmap dstImage = null;
            System.Drawing.Graphics gp = null;
            byte[] bmpbuf = null;
            Bitmap bitmap = null;
            BitmapData bitmapData = null;
            IntPtr scan0 = IntPtr.Zero;
            IntPtr unmanagedPointer = IntPtr.Zero;
            try
            {
                // The width is scaled by HorizontalResolution and the height by VerticalResolution.
                // For example, a 1700x2200 image at 200 dpi with nDstRes 100 gives 850x1100.
                uint nDstWidth = (uint)(srcImage.Width * ((float)nDstRes / (float)srcImage.HorizontalResolution));        // Width of Dst image.
                // The height is scaled by VerticalResolution independently of the width, so a
                // source with unequal dpi still comes out at nDstRes in both directions.
                uint nDstHeight = (uint)(srcImage.Height * ((float)nDstRes / (float)srcImage.VerticalResolution));      // Height of Dst image.

                // An unsupported source format returns before any native call. The finally block
                // then finds nothing to release but still writes its end log line.
                if (srcImage.PixelFormat != PixelFormat.Format32bppArgb && srcImage.PixelFormat != PixelFormat.Format24bppRgb && srcImage.PixelFormat != PixelFormat.Format8bppIndexed)
                {
                    return;
                }

                Log.Write("AlmedexResizedClipImage : RESIZEAPI_CreateInstance Start");
                hResize = NativeMethods.APPIPLIB.RESIZEAPI_CreateInstance(); // Create Resize instance
                // On failure the method returns, and finally sees only the zero handle, so no
                // native release is attempted.
                if (hResize == IntPtr.Zero)
                {
                    Log.Write("AlmedexResizedClipImage : RESIZEAPI_CreateInstance End fail");
                    return;
                }
                Log.Write("AlmedexResizedClipImage : RESIZEAPI_CreateInstance End");

                Log.Write("AlmedexResizedClipImage : RESIZEAPI_Init Start");
                int nRet = NativeMethods.APPIPLIB.RESIZEAPI_Init(hResize); // Init. reisze API obj.
                // Init must return exactly 1; otherwise the return still lets finally dispose the
                // created instance.
                if (nRet != 1)
                {
                    Log.Write($"AlmedexResizedClipImage : RESIZEAPI_Init End Fail. Return Value = {nRet}");
                    return;
                }
                Log.Write("AlmedexResizedClipImage : RESIZEAPI_Init End");

                // The GDI+ pixel format is mapped to the library's own format and type codes:
                // 24bpp to BGR color, 32bpp ARGB to BGR0 color, and 8bpp indexed to PLANAR gray.
                // After the check above, the default case is not reached.
                APPIP_IMAGEFORMAT format = APPIP_IMAGEFORMAT.APPIP_IF_BGR;
                APPIP_IMAGETYPE type = APPIP_IMAGETYPE.APPIP_IT_Color;

                switch (srcImage.PixelFormat)
                {
                    case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                        format = APPIP_IMAGEFORMAT.APPIP_IF_BGR;
                        type = APPIP_IMAGETYPE.APPIP_IT_Color;
                        break;
                    case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                        format = APPIP_IMAGEFORMAT.APPIP_IF_BGR0;
                        type = APPIP_IMAGETYPE.APPIP_IT_Color;
                        break;
                    case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
                        format = APPIP_IMAGEFORMAT.APPIP_IF_PLANAR;
                        type = APPIP_IMAGETYPE.APPIP_IT_Gray;
                        break;
                    default:
                        Log.Write($"AlmedexResizedClipImage End fail : srcImage.PixelFormat is {srcImage.PixelFormat}");
                        return;
                }

                // Negotiate is given this locked Scan0 address, so the lock is held until the
                // finally block, after the last Run and Finish.
                sbitmapData = srcImage.LockBits(new Rectangle(0, 0, srcImage.Width, srcImage.Height), ImageLockMode.ReadWrite, srcImage.PixelFormat);

                // Call RESIZEAPI_MemExNegotiate().
                Log.Write("AlmedexResizedClipImage : RESIZEAPI_ALMEDEXNegotiate Start");
                // Besides the pixel address, width, height and Stride, the call gets the GDI+
                // PixelFormat value cast to uint, the mapped format and type codes, and the target
                // size. The result is taken as the work memory size.
                uint nResizeNego = NativeMethods.APPIPLIB.RESIZEAPI_MemExNegotiate(hResize, 1, sbitmapData.Scan0, (uint)sbitmapData.Width, (uint)sbitmapData.Height, (uint)sbitmapData.Stride, (uint)sbitmapData.PixelFormat, (ushort)format, (ushort)type, nDstWidth, nDstHeight);
                Log.Write($"AlmedexResizedClipImage : RESIZEAPI_ALMEDEXNegotiate End : return nResizeNego = {nResizeNego}.  value > 0: success, other: fail");
                // nResizeNego is unsigned, so this check is true only for zero.
                if (nResizeNego <= 0)
                {
                    MessageBox.Show("AlmedexResizedClipImage() failed!", MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                // Marshal.AllocHGlobal throws OutOfMemoryException when it cannot allocate, which
                // sends a failed allocation to the catch block.
                unmanagedPointer = Marshal.AllocHGlobal((int)nResizeNego);
                if (unmanagedPointer == IntPtr.Zero)
                {
                    Log.Write("AlmedexResizedClipImage : Marshal.AllocHGlobal((int)nResizeNego) fail");
                    MessageBox.Show("Clip : Resize alloc fail!", MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                // Call APPIPRESIZE_MemExStart().
                Log.Write("AlmedexResizedClipImage : APPIPRESIZE_MemExStart Start");
                // Start must return 1. Otherwise the method returns, and the finally block
                // disposes the instance and frees the work memory.
                short nResizeStart = NativeMethods.APPIPLIB.APPIPRESIZE_MemExStart(hResize, unmanagedPointer);
                Log.Write($"AlmedexResizedClipImage : APPIPRESIZE_MemExStart End : return nResizeStart = {nResizeStart}.  (1: success, other: fail)");
                if (nResizeStart != 1)
                {
                    Log.Write("AlmedexRawResized_IAPPIPRESIZE_Mem : APPIPRESIZE_MemExStart End Fail.");
                    MessageBox.Show("Clip : MemExStart failed!", MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                // nRet2 keeps the last Run result for the completeness check after the loop.
                short nRet2 = 0;
                uint dwScanOffset = 0;
                uint dwGetHeight = 32; // dwScanOffset: Destination offset, dwGetHeight: Destination height

                // The output is always 8bpp indexed, with the gray palette and nDstRes in both
                // directions, whatever the source format. It stays locked during the loop while
                // strips are written through scan0.
                bitmap = new Bitmap((int)nDstWidth, (int)nDstHeight, PixelFormat.Format8bppIndexed);
                if (bitmap == null) return;
                bitmap.SetResolution(nDstRes, nDstRes);
                bitmap.Palette = MDUtilities.SetGrayPalette(bitmap.Palette);
                bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
                scan0 = bitmapData.Scan0;
                uint nStride = 0;
                // nStride is the row size of one strip in the source pixel format at the
                // destination width.
                if (sbitmapData.PixelFormat == PixelFormat.Format32bppArgb) nStride = nDstWidth * 4;
                else if (sbitmapData.PixelFormat == PixelFormat.Format24bppRgb) nStride = nDstWidth * 3;
                else if (sbitmapData.PixelFormat == PixelFormat.Format8bppIndexed) nStride = nDstWidth;
                // Rounded up to a multiple of 4, the row alignment GDI+ uses, so buf has the same
                // layout as the strip bitmap it is copied into. Example: 850 pixels at 24bpp give
                // 2550 bytes, rounded up to 2552.
                nStride = (nStride + 3) / 4 * 4;
                // buf holds one strip of up to 32 rows, and each Run call fills it from the start.
                byte[] buf = new byte[nStride * dwGetHeight];

                // dstImage is a strip bitmap in the source format that receives the raw Run
                // output, so each strip can be converted to gray as a whole bitmap.
                dstImage = new Bitmap((int)nDstWidth, (int)dwGetHeight, srcImage.PixelFormat);
                dstImage.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
                // Graphics cannot be made for an indexed bitmap, so an 8bpp source gets none.
                gp = srcImage.PixelFormat == PixelFormat.Format8bppIndexed ? null : System.Drawing.Graphics.FromImage(dstImage);
                // bmpbuf is sized for one 32-row strip of the 8bpp output, using the output
                // bitmap's Stride. It is passed by ref to RgbtoGray for every strip.
                bmpbuf = new byte[bitmapData.Stride * dwGetHeight];

                Log.Write("AlmedexResizedClipImage : MemExRun circle start");
                do // Get data from API, from the top to bottom sequently.
                {
                    // The request is clamped to the rows still missing. Example: nDstHeight 1100
                    // gives 34 strips of 32 rows (1088 rows), then a last strip of 12.
                    dwGetHeight = (dwGetHeight > nDstHeight - dwScanOffset) ? nDstHeight - dwScanOffset : dwGetHeight;

                    // Run writes the strip into buf. A result other than the requested row count,
                    // including 0 or a negative value, ends the loop early.
                    nRet2 = NativeMethods.APPIPLIB.APPIPRESIZE_MemExRun(hResize, unmanagedPointer, buf, dwGetHeight);
                    if (nRet2 != dwGetHeight)
                    {
                        Log.Write($"AlmedexResizedClipImage : MemExRun - nRet != dwGetHeight.  nRet= {nRet2}, dwGetHeight = {dwGetHeight}");
                        break;
                    }

                    // dwScanOffset only grows by a complete strip, so the while condition ends the
                    // loop right after the last clamped strip.
                    dwScanOffset += (uint)nRet2;

                    // Create new bitmap object.
                    if (dstImage.Height != dwGetHeight)
                    {
                        // The strip bitmap and its Graphics are rebuilt together when the height
                        // changes. That happens only for a shorter final strip, or for the first
                        // strip when the whole image is under 32 rows.
                        dstImage.Dispose();
                        dstImage = null;
                        dstImage = new Bitmap((int)nDstWidth, (int)dwGetHeight, srcImage.PixelFormat);
                        dstImage.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
                        gp?.Dispose();
                        gp = null;
                        gp = srcImage.PixelFormat == PixelFormat.Format8bppIndexed ? null : System.Drawing.Graphics.FromImage(dstImage);
                    }

                    // Copy to dstImage from buf.
                    BitmapData bitmapData2 = dstImage.LockBits(new Rectangle(0, 0, dstImage.Width, dstImage.Height), ImageLockMode.ReadWrite, dstImage.PixelFormat);
                    // Stride * nRet2 bytes are copied. This equals nStride * dwGetHeight, because
                    // both are 4-byte-aligned rows of the same width and format.
                    Marshal.Copy(buf, 0, bitmapData2.Scan0, bitmapData2.Stride * nRet2);
                    dstImage.UnlockBits(bitmapData2);

                    // Copy to the target bitmapData from dstImage.
                    MDUtilities.RgbtoGray(dstImage, ref bmpbuf);
                    // The gray rows for this strip are taken from bmpbuf as Stride * dwGetHeight
                    // bytes and written at scan0. scan0 then moves down by the same amount, so the
                    // next strip lands below.
                    Marshal.Copy(bmpbuf, 0, scan0, (int)(bitmapData.Stride * dwGetHeight));
                    scan0 = IntPtr.Add(scan0, (int)(bitmapData.Stride * dwGetHeight));
                }
                while (dwScanOffset < nDstHeight);
                Log.Write("AlmedexResizedClipImage : MemExRun circle End");

                // GDI+ saves no locked bitmap, so it is unlocked first.
                bitmap.UnlockBits(bitmapData);
                // Clearing bitmapData tells the finally block that the output is already unlocked,
                // so it is not unlocked twice.
                bitmapData = null;
                // The file is written in BMP format regardless of the extension in
                // strClippedImgfilename.
                bitmap.Save(strClippedImgfilename, ImageFormat.Bmp);

                // Call APPIPRESIZE_MemExFinish() to close API instance.
                Log.Write("APPIPRESIZE_MemExFinish : APPIPRESIZE_MemExStart Start");
                // Finish gets the same handle and work memory that Start received. The instance
                // itself is disposed only in the finally block.
                NativeMethods.APPIPLIB.APPIPRESIZE_MemExFinish(hResize, unmanagedPointer);
                Log.Write("APPIPRESIZE_MemExFinish : APPIPRESIZE_MemExStart End");

                // A last Run result of 0 or less, or a row count short of nDstHeight, is reported
                // to the user. The return then runs the finally block like any other exit.
                if (nRet2 <= 0 || dwScanOffset != nDstHeight)
                {
                    MessageBox.Show("APPIPRESIZE_MemExRun() failed!", MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and shown, not rethrown, and the finally block still
                // releases everything that was acquired.
                Log.Write($"AlmedexResizedClipImage : Exception - {e.Message}");
                MessageBox.Show(null, e.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                // Call RESIZEAPI_DisposeInstance() to release API instance.
                if (hResize != IntPtr.Zero)
                {
                    Log.Write("AlmedexResizedClipImage : RESIZEAPI_DisposeInstance Start");
                    // Runs on every exit once CreateInstance has succeeded, including failed Init,
                    // Negotiate or Start.
                    NativeMethods.APPIPLIB.RESIZEAPI_DisposeInstance(hResize);
                    Log.Write("AlmedexResizedClipImage : RESIZEAPI_DisposeInstance End");
                }
                if (unmanagedPointer != IntPtr.Zero)
                {
                    // The work memory is freed after the instance that used it has been disposed.
                    Marshal.FreeHGlobal(unmanagedPointer);
                }

                // Release memory.
                if (sbitmapData != null)
                {
                    // The source lock taken before Negotiate is released here on every path,
                    // success or failure, so srcImage can be used again by the caller.
                    srcImage.UnlockBits(sbitmapData);
                    sbitmapData = null;
                }
                // gp is null for 8bpp sources and whenever the method left before creating it, so
                // this check covers both.
                if (gp != null)
                {
                    gp.Dispose();
                    gp = null;
                }
                // dstImage is only a temporary strip buffer and never leaves the method.
                if (dstImage != null)
                {
                    dstImage.Dispose();
                    dstImage = null;
                }

                if (bitmap != null)
                {
                    // bitmap is unlocked, unless the save did so, and disposed here whatever the
                    // outcome, because it is created before the loop and locked right away.
                    if (bitmapData != null)
                    {
                        bitmap.UnlockBits(bitmapData);
                    }
                    bitmap.Dispose();
                    bitmap = null;
                }

                Log.Write("AlmedexResizedClipImage End");
            }
        }
        /// <summary>
        /// Builds the .raw name for a file by keeping its folder and base name and replacing the
        /// extension. Example: C:\scan\page1.tif becomes C:\scan\page1.raw, and page1.tif with no
        /// folder becomes page1.raw.
        /// </summary>
        public static string ChangeFileNametoRawName(string filename)
        {
            try
            {
                // A backslash is added only if there is a folder and the name does not already end
                // with one. GetDirectoryName has no trailing separator in the usual case.
                filename = Path.GetDirectoryName(filename) + (Path.GetDirectoryName(filename) == "" || filename.LastIndexOf("\\") == filename.Length - 1 ? "" : "\\") + Path.GetFileNameWithoutExtension(filename) + ".raw";
                return filename;
            }
            catch (Exception e)
            {
                // Any exception from the path calls is shown in a message box and null is
                // returned, so callers must check for null.
                MessageBox.Show(null, e.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return null;
            }
        }
    }
}
