/*
 * Runs a scan job through a TWAIN source that transfers each pass to a raw file, and works on
 * those raw files afterwards. A click checks for a scanner and a folder, sets the first file name
 * and posts a message to the receive window, which calls EnableTwainSource to start the pass;
 * SetESCAbort and AbortScanJob end a job through the shared counter and flags.
 * drawRulerOnWholeImage copies a raw with rulers painted into its border band, WriteRawForImport
 * turns a 24-bit or 8-bit bitmap into a raw, and clipBtn_Click cuts a rotated frame out of a raw
 * and saves it as a bitmap with its resolution patched in.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using NTwain;
using NTwain.Data;
using VelmeBex;

namespace zeus
{
    public partial class MainForm : Form
    {
        #region Scan
        private void scanButton_Click(object sender, EventArgs e)
        {
            Log.EscapeChar("\n");
            Log.Write("scanButton_Click Start");
            // Nothing is scanned without an open TWAIN session and a chosen source; the user is
            // told and the window stays enabled.
            if (_twain == null || _twain.CurrentSource == null)
            {
                MessageBox.Show(string.Format(MDLocalize.GetString("Msg_DIInstalled"), MDUtilities.APName), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Log.Write("scanButton_Click End : no scanner");
                return;
            }
            // The raw files go into the current folder, so a scan needs one.
            if (string.IsNullOrEmpty(directoryBucket.currentPath))
            {
                MessageBox.Show(MDLocalize.GetString("Msg_NoDirectorySelected"), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Log.Write("scanButton_Click End : no directory");
                return;
            }

            // The job count comes from the ini settings; SetESCAbort and AbortScanJob set it to 0
            // to stop further jobs.
            this.nScanJobsNumLeft = Ini.nTotalScanJobs;
            // Fresh job state: the auto-exposure pass counter starts at 1 and neither escape flag
            // from a previous job is left set.
            this.autoExposureScanTime = 1;
            this.isEscapePress = false;
            this._stopScan = false;
            // The window stays disabled until AbortScanJob or the end of the job enables it again.
            EnableMainFormUI(false);
            progressBar.Value = 0;
            progressBar.Show();

            // The first transfer file; the SourceDisabled handler sets the next one after each scan.
            TWSetupFileXfer setupFile = new TWSetupFileXfer();
            // The name is the date prefix followed by the next thumbnail index padded to six
            // digits, so index 42 gives "...000042.raw" in the current folder.
            setupFile.FileName = Path.Combine(directoryBucket.currentPath, todayDate + lastIndexofthumbnails.ToString("D6") + ".raw");
            setupFile.Format = FileFormat.Tiff;
            setupFile.VRefNum = 0;
            // The source writes the coming transfer to this file instead of handing back memory.
            _twain.CurrentSource.DGControl.SetupRawFileXfer.CustomSet(setupFile);

            // The source is not enabled here: the receive window, found by its title, gets the
            // message and calls EnableTwainSource, so the pass starts after this handler returns.
            IntPtr hwnd = NativeMethods.FindWindow(null, receiveMessage.Text);
            NativeMethods.PostMessage(hwnd, MDUtilities.MSG_FROM_MAIN_TO_RECEIVE, 0, 0);
            Log.Write("scanButton_Click End");
        }

        /// <summary>
        /// Starts the next scan pass: ReceiveMessage calls it on MSG_FROM_MAIN_TO_RECEIVE.
        /// </summary>
        public void EnableTwainSource()
        {
            Log.Write("EnableTwainSource Start");
            // The conditions short-circuit, so Enable is only tried when a session and source
            // exist and Escape has not been pressed; any of these failing ends the job.
            if (_twain == null || _twain.CurrentSource == null || isEscapePress
                || _twain.CurrentSource.Enable(SourceEnableMode.NoUI, false, this.Handle) == ReturnCode.Failure)
            {
                Log.Write("EnableTwainSource : the source was not enabled");
                AbortScanJob();
            }
            Log.Write("EnableTwainSource End");
        }

        /// <summary>
        /// Escape during a scan: pending transfers are cancelled and no further pass or job starts;
        /// the SourceDisabled handler ends the job and gives the window back once the scanner has
        /// stopped.
        /// </summary>
        private void SetESCAbort()
        {
            Log.Write("SetESCAbort Start");
            // Only flags are set here; the running transfer is left to finish or cancel, and the
            // SourceDisabled handler acts on them.
            _stopScan = true;
            this.nScanJobsNumLeft = 0;
            Log.Write("SetESCAbort End");
        }

        /// <summary>
        /// Ends the scan job where it is and gives the window back.
        /// </summary>
        private void AbortScanJob()
        {
            // A zero count keeps the rest of the job from starting any further pass.
            this.nScanJobsNumLeft = 0;
            progressBar.Hide();
            imageViewPicBox.ClearScanProgressImage();
            EnableMainFormUI(true);
        }

        /// <summary>
        /// Writes a copy of the raw file with a ruler along each edge, inside the band fRulerW cm
        /// wide that the crop rectangles leave out; returns the copy's path, or null on failure.
        /// </summary>
        private string drawRulerOnWholeImage(string rawFilePath, ref SD_AlmedexRawImgHeader header)
        {
            Log.Write("drawRulerOnWholeImage Start");
            try
            {
                // The header is read from the file itself; its size, format, depth, row length and
                // resolution drive everything below.
                if (NativeMethods.MIIDTGAPI.MIIDTGAPI_GatAlmedexRAWInfo(rawFilePath, ref header) != 1)
                {
                    Log.Write("drawRulerOnWholeImage End : MIIDTGAPI_GatAlmedexRAWInfo fail");
                    return null;
                }
                // Only 24-bit colour (format 1) and 8-bit grey (format 0) are handled; any other
                // combination gives null.
                bool isColor = header.wFormat == 1 && header.wDepth == 24;
                if (!isColor && !(header.wFormat == 0 && header.wDepth == 8))
                {
                    Log.Write("drawRulerOnWholeImage End : image type not supported");
                    return null;
                }
                int width = (int)header.dwWidth;
                int height = (int)header.dwHeight;
                int rowBytes = (int)header.dwRowBytes;
                float dpi = header.XResolution;
                // fRulerW centimetres become pixels at the file's resolution, capped at half the
                // shorter side so the four bands cannot overlap: 1 cm at 500 dpi is 196 pixels,
                // and a 1000 x 300 image caps it at 150.
                int rulerWidth = Math.Min((int)(this.fRulerW / 2.54f * dpi), Math.Min(width, height) / 2);
                if (rulerWidth <= 0)
                {
                    Log.Write("drawRulerOnWholeImage End : no room for the ruler");
                    return null;
                }

                // The whole pixel block is held in memory at once, rowBytes per row with no
                // padding beyond what the header gives.
                byte[] rows = new byte[rowBytes * height];
                using (FileStream fs = new FileStream(rawFilePath, FileMode.Open, FileAccess.Read))
                {
                    // The pixels start after the header, whose size the header itself records.
                    fs.Seek(header.dwHeaderSize, SeekOrigin.Begin);
                    // A single read that returns fewer bytes than the block is treated as a short
                    // file.
                    if (fs.Read(rows, 0, rows.Length) != rows.Length)
                    {
                        Log.Write("drawRulerOnWholeImage End : raw file too short");
                        return null;
                    }
                }

                // Both string formats centre the number in the rectangle DrawRuler gives it.
                outerRulerStringFormat.Alignment = StringAlignment.Center;
                outerRulerStringFormat.LineAlignment = StringAlignment.Center;
                innerRulerStringFormat.Alignment = StringAlignment.Center;
                innerRulerStringFormat.LineAlignment = StringAlignment.Center;

                // The top and bottom bands are drawn along the width, the side bands along the
                // height; the last argument puts the ticks on the far side for the bottom and
                // right bands.
                bmpRgbUpRuler = DrawRuler(width, rulerWidth, dpi, false, false);
                bmpRgbBottomRuler = DrawRuler(width, rulerWidth, dpi, false, true);
                bmpRgbLeftRuler = DrawRuler(height, rulerWidth, dpi, true, false);
                bmpRgbRightRuler = DrawRuler(height, rulerWidth, dpi, true, true);
                // Grey raws take one byte per pixel, so the colour bands are converted to 8-bit
                // grey before pasting.
                if (!isColor)
                {
                    bmpGrayUpRuler = ToGray(bmpRgbUpRuler);
                    bmpGrayBottomRuler = ToGray(bmpRgbBottomRuler);
                    bmpGrayLeftRuler = ToGray(bmpRgbLeftRuler);
                    bmpGrayRightRuler = ToGray(bmpRgbRightRuler);
                }

                // Top and bottom bands run the whole width; the side bands fill the rows between.
                PasteRuler(rows, rowBytes, isColor ? bmpRgbUpRuler : bmpGrayUpRuler, 0, 0, width, rulerWidth);
                PasteRuler(rows, rowBytes, isColor ? bmpRgbBottomRuler : bmpGrayBottomRuler, 0, height - rulerWidth, width, rulerWidth);
                // The side bands start below the top band and end above the bottom band: for
                // height 800 and a 196-pixel ruler they cover rows 196 to 603, 408 rows.
                PasteRuler(rows, rowBytes, isColor ? bmpRgbLeftRuler : bmpGrayLeftRuler, 0, rulerWidth, rulerWidth, height - 2 * rulerWidth);
                PasteRuler(rows, rowBytes, isColor ? bmpRgbRightRuler : bmpGrayRightRuler, width - rulerWidth, rulerWidth, rulerWidth, height - 2 * rulerWidth);

                // The copy sits beside the raw: "a.raw" gives "a_ruler.raw", and an existing copy
                // is replaced.
                string rulerFilePath = Path.Combine(Path.GetDirectoryName(rawFilePath), Path.GetFileNameWithoutExtension(rawFilePath) + "_ruler.raw");
                int headerSize = Marshal.SizeOf(typeof(SD_AlmedexRawImgHeader));
                byte[] headerBytes = new byte[headerSize];
                // The header is rewritten with its own marshalled size, so readers find the pixels
                // right after it; the caller's header, passed by ref, changes too.
                header.dwHeaderSize = (uint)headerSize;
                // The struct is marshalled through unmanaged memory to get its byte layout for the
                // file.
                IntPtr ptr = Marshal.AllocHGlobal(headerSize);
                Marshal.StructureToPtr(header, ptr, false);
                Marshal.Copy(ptr, headerBytes, 0, headerSize);
                Marshal.FreeHGlobal(ptr);
                using (FileStream fs = new FileStream(rulerFilePath, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(headerBytes, 0, headerSize);
                    fs.Write(rows, 0, rows.Length);
                    fs.Write(rows, 0, Math.Min(rows.Length, rowBytes * header.wCheckHeight));
                }
                Log.Write("drawRulerOnWholeImage End");
                return rulerFilePath;
            }
            catch (Exception ex)
            {
                Log.Write(string.Format("drawRulerOnWholeImage End : {0}", ex.Message));
                return null;
            }
            finally
            {
                // The eight band bitmaps are fields, so they are disposed and cleared on every
                // exit, including a failure part way, and nothing carries over to the next call.
                foreach (Bitmap bmp in new[] { bmpRgbUpRuler, bmpRgbBottomRuler, bmpRgbLeftRuler, bmpRgbRightRuler, bmpGrayUpRuler, bmpGrayBottomRuler, bmpGrayLeftRuler, bmpGrayRightRuler })
                {
                    if (bmp != null)
                    {
                        bmp.Dispose();
                    }
                }
                bmpRgbUpRuler = bmpRgbBottomRuler = bmpRgbLeftRuler = bmpRgbRightRuler = null;
                bmpGrayUpRuler = bmpGrayBottomRuler = bmpGrayLeftRuler = bmpGrayRightRuler = null;
            }
        }

        /// <summary>
        /// A white band along one edge (length long, rulerWidth wide; upright for the sides) with
        /// black ticks from the image's edge every millimetre, longer every half and whole
        /// centimetre, and the centimetre numbers beyond them. farEdge is the bottom or right band.
        /// </summary>
        private Bitmap DrawRuler(int length, int rulerWidth, float dpi, bool vertical, bool farEdge)
        {
            // Side bands are upright, rulerWidth wide and length tall; top and bottom bands are
            // length wide and rulerWidth tall.
            Bitmap band = vertical ? new Bitmap(rulerWidth, length, PixelFormat.Format24bppRgb) : new Bitmap(length, rulerWidth, PixelFormat.Format24bppRgb);
            // Giving the band the image's resolution makes the font's point size come out at the
            // same physical size as on the scan.
            band.SetResolution(dpi, dpi);
            using (Graphics g = Graphics.FromImage(band))
            {
                g.FillRectangle(brushWhite, 0, 0, band.Width, band.Height);
                // At 500 dpi one millimetre is about 19.69 pixels, so tick mm falls at mm x 19.69
                // along the band.
                float pixelsPerMillimetre = dpi / 25.4f;
                // Near-edge bands grow their ticks from 0 towards rulerWidth; far-edge bands start
                // at rulerWidth and grow back towards 0.
                float edge = farEdge ? rulerWidth : 0;
                float inward = farEdge ? -1 : 1;
                // Ticks stop at the last millimetre inside the band's length.
                for (int mm = 0; mm * pixelsPerMillimetre < length; mm++)
                {
                    float along = mm * pixelsPerMillimetre;
                    // Tick length is 35% of the band at whole centimetres, 25% at half centimetres
                    // and 15% elsewhere: mm 20 gives 0.35, mm 15 gives 0.25, mm 3 gives 0.15.
                    float tick = rulerWidth * (mm % 10 == 0 ? 0.35f : mm % 5 == 0 ? 0.25f : 0.15f);
                    if (vertical)
                    {
                        g.DrawLine(penBlack3, edge, along, edge + inward * tick, along);
                    }
                    else
                    {
                        g.DrawLine(penBlack3, along, edge, along, edge + inward * tick);
                    }
                    // Numbers start at 1 cm; the zero mark has a tick only.
                    if (mm % 10 == 0 && mm > 0)
                    {
                        // The number sits in the part of the band that the ticks leave free.
                        float from = farEdge ? 0 : rulerWidth * 0.35f;
                        if (vertical)
                        {
                            // On side bands the number gets a box 65% of the band wide, next to
                            // the ticks, and one band width tall, centred on the tick.
                            g.DrawString((mm / 10).ToString(), rulerStringFont, brushBlack, new RectangleF(from, along - rulerWidth / 2f, rulerWidth * 0.65f, rulerWidth), innerRulerStringFormat);
                        }
                        else
                        {
                            // On top and bottom bands the box is two band widths wide, centred on
                            // the tick, and 65% of the band tall; the label is the centimetre
                            // count, mm / 10.
                            g.DrawString((mm / 10).ToString(), rulerStringFont, brushBlack, new RectangleF(along - rulerWidth, from, 2 * rulerWidth, rulerWidth * 0.65f), outerRulerStringFormat);
                        }
                    }
                }
            }
            return band;
        }

        /// <summary>
        /// The ruler as 8-bit grey, for grey raw files.
        /// </summary>
        private static Bitmap ToGray(Bitmap rgb)
        {
            // The grey copy is an indexed bitmap whose palette is replaced by a grey ramp, so each
            // index is its own grey level.
            Bitmap gray = new Bitmap(rgb.Width, rgb.Height, PixelFormat.Format8bppIndexed);
            gray.Palette = MDUtilities.SetGrayPalette(gray.Palette);
            // The buffer holds rows padded to a multiple of four bytes: a width of 1001 gives
            // 1004-byte rows.
            byte[] buffer = new byte[(rgb.Width + 3) / 4 * 4 * rgb.Height];
            MDUtilities.RgbtoGray(rgb, ref buffer);
            BitmapData data = gray.LockBits(new Rectangle(0, 0, gray.Width, gray.Height), ImageLockMode.WriteOnly, gray.PixelFormat);
            for (int y = 0; y < gray.Height; y++)
            {
                // Only Width bytes of each row are copied, because the bitmap's Stride and the
                // buffer's padded row need not match.
                Marshal.Copy(buffer, y * ((rgb.Width + 3) / 4 * 4), IntPtr.Add(data.Scan0, y * data.Stride), gray.Width);
            }
            gray.UnlockBits(data);
            return gray;
        }

        /// <summary>
        /// Copies width x height pixels of the ruler (24bpp BGR or 8bpp grey) into the raw rows at
        /// left, top (raw colour is R,G,B).
        /// </summary>
        private static void PasteRuler(byte[] rows, int rowBytes, Bitmap ruler, int left, int top, int width, int height)
        {
            // The source's pixel format decides one byte per pixel for grey and three for colour;
            // the raw has to be of the same kind.
            int bytesPerPixel = ruler.PixelFormat == PixelFormat.Format8bppIndexed ? 1 : 3;
            BitmapData data = ruler.LockBits(new Rectangle(0, 0, ruler.Width, ruler.Height), ImageLockMode.ReadOnly, ruler.PixelFormat);
            byte[] line = new byte[data.Stride];
            // Copying stops at the ruler's edge as well as at the given size.
            for (int y = 0; y < height && y < ruler.Height; y++)
            {
                Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), line, 0, data.Stride);
                // The destination is counted from the raw's own row length: top 196, y 0, left 0
                // and rowBytes 3000 start at byte 588000.
                int dst = (top + y) * rowBytes + left * bytesPerPixel;
                for (int x = 0; x < width && x < ruler.Width; x++)
                {
                    if (bytesPerPixel == 1)
                    {
                        rows[dst + x] = line[x];
                    }
                    else
                    {
                        // GDI+ stores 24-bit pixels as B, G, R, so the bytes are reversed into the
                        // raw's R, G, B order.
                        rows[dst + x * 3] = line[x * 3 + 2];
                        rows[dst + x * 3 + 1] = line[x * 3 + 1];
                        rows[dst + x * 3 + 2] = line[x * 3];
                    }
                }
            }
            ruler.UnlockBits(data);
        }
        #endregion

        #region Import and clip
        /// <summary>
        /// Writes a bitmap as a raw file through VelmeBex's SaveRawClass: 24-bit colour as RGB, 8-bit
        /// as grey. Returns 1 and fills header; 3 for another pixel format, 2 when it is too large.
        /// </summary>
        private int WriteRawForImport(string bitmapFilePath, string rawFilePath, ref SD_AlmedexRawImgHeader header)
        {
            // Returns 0 when the written file's header cannot be read back.
            Log.Write("WriteRawForImport Start");
            try
            {
                // The bitmap is opened from the file to get its pixels, pixel format and palette.
                using (Bitmap bitmap = new Bitmap(bitmapFilePath))
                {
                    bool isColor = bitmap.PixelFormat == PixelFormat.Format24bppRgb;
                    if (!isColor && bitmap.PixelFormat != PixelFormat.Format8bppIndexed)
                    {
                        Log.Write(string.Format("WriteRawForImport End : pixel format {0} not supported", bitmap.PixelFormat));
                        return 3;
                    }
                    int bytesPerPixel = isColor ? 3 : 1;
                    // The size is computed in 64 bits so a very large bitmap is reported as too
                    // large instead of wrapping: 50000 x 20000 x 3 is 3,000,000,000, above
                    // int.MaxValue, and gives 2.
                    long size = (long)bitmap.Width * bytesPerPixel * bitmap.Height;
                    if (size > int.MaxValue)
                    {
                        Log.Write("WriteRawForImport End : too large");
                        return 2;
                    }

                    SaveRawClass.SD_AlmedexRawImgHeader rawHeader = new SaveRawClass.SD_AlmedexRawImgHeader();
                    // The header size is the struct's marshalled size, so the pixels follow it
                    // directly.
                    rawHeader.dwHeaderSize = (uint)Marshal.SizeOf(typeof(SaveRawClass.SD_AlmedexRawImgHeader));
                    rawHeader.cVerMajor = 1;
                    rawHeader.szCompany = new byte[64];
                    Encoding.ASCII.GetBytes("Torviza").CopyTo(rawHeader.szCompany, 0);
                    rawHeader.wDepth = (ushort)(isColor ? 24 : 8);
                    rawHeader.wFormat = (ushort)(isColor ? 1 : 0);
                    // Raw rows carry no padding: width x 3 bytes for colour, width bytes for grey.
                    rawHeader.dwRowBytes = (uint)(bitmap.Width * bytesPerPixel);
                    rawHeader.dwWidth = (uint)bitmap.Width;
                    rawHeader.dwHeight = (uint)bitmap.Height;
                    // Resolution falls back to the BMP header and then 500 dpi when the bitmap
                    // reports none.
                    PointF resolution = BitmapResolution(bitmapFilePath, bitmap);
                    rawHeader.XResolution = (uint)Math.Round(resolution.X);
                    rawHeader.YResolution = (uint)Math.Round(resolution.Y);
                    // wCheckHeight is at most the image height.
                    rawHeader.wCheckHeight = (ushort)Math.Min(SaveRawClass.CheckHeight, bitmap.Height);
                    rawHeader.szICCProfileFilename = new byte[256];
                    rawHeader.cReserved = new byte[256];

                    // The palette is read once before locking, and only used for 8-bit files.
                    Color[] palette = bitmap.Palette.Entries;
                    BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
                    using (SaveRawClass saveRaw = new SaveRawClass())
                    {
                        saveRaw.InitRaw(MDUtilities.APName, rawFilePath, rawHeader, 0);
                        byte[] line = new byte[data.Stride];
                        // Rows are written in strips of 64: a height of 150 gives strips of 64, 64
                        // and 22 rows.
                        const int stripRows = 64;
                        for (int top = 0; top < bitmap.Height; top += stripRows)
                        {
                            int count = Math.Min(stripRows, bitmap.Height - top);
                            byte[] strip = new byte[count * rawHeader.dwRowBytes];
                            for (int y = 0; y < count; y++)
                            {
                                // Each row is read at the bitmap's Stride, which can include
                                // padding that the raw rows leave out.
                                Marshal.Copy(IntPtr.Add(data.Scan0, (top + y) * data.Stride), line, 0, data.Stride);
                                int dst = (int)(y * rawHeader.dwRowBytes);
                                for (int x = 0; x < bitmap.Width; x++)
                                {
                                    if (isColor)
                                    {
                                        strip[dst + x * 3] = line[x * 3 + 2];
                                        strip[dst + x * 3 + 1] = line[x * 3 + 1];
                                        strip[dst + x * 3 + 2] = line[x * 3];
                                    }
                                    else
                                    {
                                        // An index beyond the palette is taken as its own grey
                                        // level.
                                        Color c = palette.Length > line[x] ? palette[line[x]] : Color.FromArgb(line[x], line[x], line[x]);
                                        // Palette colours become grey with weights 30, 59 and 11
                                        // percent, +50 rounding to nearest: pure red (255, 0, 0)
                                        // gives (7650 + 50) / 100 = 77.
                                        strip[dst + x] = (byte)((c.R * 30 + c.G * 59 + c.B * 11 + 50) / 100);
                                    }
                                }
                            }
                            saveRaw.WriteRawImage(strip);
                        }
                        saveRaw.EndRaw();
                    }
                    // The bitmap is unlocked only after the raw writer has finished.
                    bitmap.UnlockBits(data);
                }

                // The header is read back from the finished file, so the caller gets what was
                // written.
                if (NativeMethods.MIIDTGAPI.MIIDTGAPI_GatAlmedexRAWInfo(rawFilePath, ref header) != 1)
                {
                    Log.Write("WriteRawForImport End : MIIDTGAPI_GatAlmedexRAWInfo fail");
                    return 0;
                }
                Log.Write("WriteRawForImport End");
                return 1;
            }
            catch (OutOfMemoryException ex)
            {
                Log.Write(string.Format("WriteRawForImport End : {0}", ex.Message));
                return 2;
            }
        }

        /// <summary>
        /// Writes the resolution into a BMP file's BITMAPINFOHEADER (pixels per metre), which the
        /// image library here leaves at its screen default when it saves a bitmap.
        /// </summary>
        private static void SetBitmapFileResolution(string bitmapFilePath, uint dpi)
        {
            // A missing file is skipped without error.
            if (!File.Exists(bitmapFilePath))
            {
                return;
            }
            // Dots per inch become pixels per metre: 500 dpi gives 500 / 0.0254 = 19685.
            byte[] pixelsPerMetre = BitConverter.GetBytes((int)Math.Round(dpi / 0.0254));
            using (FileStream fs = new FileStream(bitmapFilePath, FileMode.Open, FileAccess.Write))
            {
                // Offset 38 is the BITMAPINFOHEADER's horizontal pixels per metre, after the
                // 14-byte file header and 24 header bytes; the vertical value follows at 42, so
                // both are written in turn.
                fs.Seek(38, SeekOrigin.Begin);
                fs.Write(pixelsPerMetre, 0, 4);
                fs.Write(pixelsPerMetre, 0, 4);
            }
        }

        /// <summary>
        /// The bitmap's resolution in dpi; where the image library reads none, the pixels per metre
        /// of the file's BITMAPINFOHEADER, and 500 dpi where the file has none either.
        /// </summary>
        private static PointF BitmapResolution(string bitmapFilePath, Bitmap bitmap)
        {
            PointF resolution = new PointF(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            // A value under 1 counts as no resolution.
            if (resolution.X < 1 || resolution.Y < 1)
            {
                // 46 bytes reach the end of the vertical pixels-per-metre field; a shorter file
                // leaves zeros and ends with the 500 dpi default.
                byte[] head = new byte[46];
                using (FileStream fs = File.OpenRead(bitmapFilePath))
                {
                    fs.Read(head, 0, head.Length);
                }
                // Pixels per metre back to dpi: 19685 x 0.0254 gives about 500.
                resolution = new PointF(BitConverter.ToInt32(head, 38) * 0.0254f, BitConverter.ToInt32(head, 42) * 0.0254f);
            }
            return resolution.X < 1 || resolution.Y < 1 ? new PointF(500, 500) : resolution;
        }

        /// <summary>
        /// Cuts the area under the selected image's frame (finger or palm, turned by its angle) out
        /// of the raw, turns it upright and writes it as an 8-bit grey bitmap at the resolution
        /// ClipSettingForm asks for, into the save location.
        /// </summary>
        private void clipBtn_Click(object sender, EventArgs e)
        {
            Log.Write("clipBtn_Click Start");
            // Only the first selected thumbnail is clipped.
            if (thumbnailView.SelectedItems.Count == 0)
            {
                Log.Write("clipBtn_Click End : no items selected");
                return;
            }
            ListViewItem item = thumbnailView.SelectedItems[0];
            if (clipSettingForm.ShowDialog(this) != DialogResult.OK)
            {
                Log.Write("clipBtn_Click End : cancelled");
                return;
            }
            // The resolution the user picked in the dialog is the one the saved bitmap gets.
            uint resolution = clipSettingForm.GetResolution();

            string rawFilePath = getrawfilename(item);
            // The header goes into a shared field that the crop and resolution steps below read.
            if (NativeMethods.MIIDTGAPI.MIIDTGAPI_GatAlmedexRAWInfo(rawFilePath, ref stAlmedexRawImgHeader) != 1)
            {
                MessageBox.Show(this, string.Format(MDLocalize.GetString("Msg_GetRawInfoError") + "\n{0}", rawFilePath), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Log.Write("clipBtn_Click End : MIIDTGAPI_GatAlmedexRAWInfo fail");
                return;
            }

            // The frame for the current print type is stored in the list item as five consecutive
            // columns: X, Y, width, height and angle.
            int first = Properties.Settings.Default.PRINT_TYPE == (int)PRINTTYPE.FINGER ? (int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_X : (int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_X;
            Rectangle frame = new Rectangle(Convert.ToInt32(item.SubItems[first].Text), Convert.ToInt32(item.SubItems[first + 1].Text),
                                            Convert.ToInt32(item.SubItems[first + 2].Text), Convert.ToInt32(item.SubItems[first + 3].Text));
            float angle = Convert.ToSingle(item.SubItems[first + 4].Text);

            // The box that holds the turned frame, cut to the image.
            Size container = MDUtilities.CalculateContainerSize(frame.Width, frame.Height, angle);
            // The container is centred on the frame's centre: a frame at (10, 20) 100 wide with a
            // container 300 wide starts at 60 - 150 = -90 before being cut to the image.
            Rectangle area = imageViewPicBox.setCropRect(new Rectangle(frame.X + frame.Width / 2 - container.Width / 2, frame.Y + frame.Height / 2 - container.Height / 2,
                                                                      container.Width, container.Height), stAlmedexRawImgHeader);
            // The cut area is loaded as a 24-bit bitmap; null ends the click without a message.
            using (Image areaImage = LoadCropArea(rawFilePath, area, stAlmedexRawImgHeader.wDepth, stAlmedexRawImgHeader.wFormat, stAlmedexRawImgHeader.dwRowBytes,
                                                  stAlmedexRawImgHeader.dwHeaderSize, PixelFormat.Format24bppRgb))
            {
                if (areaImage == null)
                {
                    Log.Write("clipBtn_Click End : LoadCropArea fail");
                    return;
                }
                // The output has the frame's own size, so only the frame's inside is kept after
                // turning.
                using (Bitmap clipped = new Bitmap(frame.Width, frame.Height, PixelFormat.Format24bppRgb))
                {
                    clipped.SetResolution(stAlmedexRawImgHeader.XResolution, stAlmedexRawImgHeader.YResolution);
                    using (Graphics g = Graphics.FromImage(clipped))
                    {
                        // Corners that the turned area does not cover stay white.
                        g.Clear(Color.White);
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        // Turn the area back by the frame's angle around the frame's centre.
                        g.TranslateTransform(frame.Width / 2f, frame.Height / 2f);
                        g.RotateTransform(-angle);
                        // GDI+ applies these transforms to the drawn points from the last one
                        // back: a point of the area is first placed relative to the frame's
                        // centre, then turned by -angle, then moved to the middle of the output.
                        g.TranslateTransform(area.X - (frame.X + frame.Width / 2f), area.Y - (frame.Y + frame.Height / 2f));
                        g.DrawImage(areaImage, 0, 0, area.Width, area.Height);
                    }

                    string location = settingForm.GetCurrentSelectLocationPath();
                    Directory.CreateDirectory(location);
                    // The file is named by the current time to the second in the save location,
                    // which is created if missing.
                    string clipFilePath = Path.Combine(location, DateTime.Now.ToString("yyyyMMddHHmmss") + "_clip.bmp");
                    AlmedexResizeClipImage(clipped, resolution, clipFilePath);
                    // This has to follow the save, since it patches the written file's header in
                    // place.
                    SetBitmapFileResolution(clipFilePath, resolution);
                    Log.Write(string.Format("clipBtn_Click : {0}", clipFilePath));
                }
            }
            Log.Write("clipBtn_Click End");
        }
        #endregion
    }
}
