/*
 * Imports one external image into the current working directory as a raw file, registers it as a
 * thumbnail with initial crop frames, and reads rectangular regions back out of such raw files as
 * bitmaps. ImportImage either copies a validated raw file or converts other formats through the
 * native library or WriteRawForImport, then fills the shared stAlmedexRawImgHeader that the
 * crop-rectangle math relies on. MainForm_KeyDown sets the shared isEscapePress flag, which
 * ImportImage polls between stages; each time it sees the flag it deletes the partial output and
 * clears the flag. LoadCropArea seeks row by row through a raw file's pixel data and converts
 * between 24-bit colour and 8-bit gray.
 */
using NTwain;
using NTwain.Data;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using static zeus.MDUtilities;

namespace zeus
{
    public partial class MainForm : Form
    {
        #region Private Methods

        /// <summary>
        /// Import Images.
        /// </summary>
        /// <param name="importCount">The numver of imported pictures</param>  
        /// <param name="totalCount">The total number of imported pictures</param> 
        /// <returns>Success or failure</returns>
        private bool ImportImage(ref int importCount, string path, int totalCount, DoubleProgress progress)
        {
            // Returns false only when Escape aborted the import or a .raw source was rejected;
            // native or WriteRawForImport conversion failures show a dialog and still return true.
            Log.Write("ImportImage Start");
            Log.Write(string.Format("ImportImage : FileNames is {0}", path));


            if (progress != null)
            {
                // Post-increment passes the old count to the display and then advances the
                // caller's counter, e.g. 0 is shown and importCount becomes 1. The counter only
                // advances when a progress object is given.
                progress.SetScanCount(importCount++, totalCount);
                progress.SetPartProgressValue(0);
                progress.SetDescription(MDLocalize.GetString("Msg_Progress_LoadImage"));
            }

            //File name
            CultureInfo ci = CultureInfo.CreateSpecificCulture("en-US");
            // CreateSpecificCulture returns a new, writable culture, so its date patterns can be
            // changed here without affecting other code. The "d" format then gives a
            // four-digit-year, month, day string.
            DateTimeFormatInfo dtfi = ci.DateTimeFormat;
            dtfi.ShortDatePattern = "yyyy-MM-dd";
            dtfi.ShortTimePattern = "h:mm:ss tt";
            todayDate = DateTime.Now.ToString("d", ci);
            // The name is the date followed by the thumbnail index padded to six digits, e.g.
            // index 42 becomes "000042". The todayDate field is updated as a side effect.
            string fileName = todayDate + lastIndexofthumbnails.ToString("D6");

            fileName = Path.Combine(directoryBucket.currentPath, fileName + ".raw");

            // Aborts before anything is written; the target is deleted only if a file already
            // exists under the new name.
            if (isEscapePress)
            {
                Log.Write("ImportImage : isEscapePress is true");

                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                isEscapePress = false;
                Log.Write("ImportImage End");

                return false;
            }

            // AutoAddSuffixToFileName may change fileName. A -1 result deletes the file it then
            // names, so the copy or conversion below can create it. Any other result advances
            // lastIndexofthumbnails.
            if (File.Exists(fileName))
            {
                int ret = AutoAddSuffixToFileName(ref fileName, 6);
                if (ret == -1)
                {
                    File.Delete(fileName);
                }
                else
                {
                    lastIndexofthumbnails++;
                }
            }

            // The selection is cleared so that only the newly added item is selected further down.
            thumbnailView.SelectedItems.Clear();

            if (progress != null)
                progress.SetPartProgressValue(20);

            string ext = Path.GetExtension(path);
            // The extension is compared case-insensitively, so ".RAW" also takes this branch. A
            // raw source must pass the header read and the company-field check before being copied
            // byte for byte.
            if (string.Compare(ext, ".raw", true) == 0)
            {
                if (NativeMethods.MIIDTGAPI.MIIDTGAPI_GatAlmedexRAWInfo(path, ref stAlmedexRawImgHeader) != 1)
                {
                    Log.Write(string.Format("ImportImage : MIIDTGAPI_GatAlmedexRAWInfo failed! File : {0}", path));
                    Log.Write("ImportImage End");
                    MessageBox.Show(string.Format("MIIDTGAPI_GatAlmedexRAWInfo failed! File : {0}", path), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // The header's company bytes are decoded as UTF-8 and compared case-sensitively
                // with the expected name. Any mismatch rejects the file.
                if (string.Compare(Encoding.UTF8.GetString(stAlmedexRawImgHeader.szCompany), "Torviza") != 0)
                {
                    Log.Write(string.Format("ImportImage : Current file is not ALMEDEX raw file! File : {0}", path));
                    Log.Write("ImportImage End");
                    MessageBox.Show(string.Format("Current file is not ALMEDEX raw file! File : {0}", path), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                File.Copy(path, fileName);
            }
            else
            {
                // Every extension except .bmp goes to the native converter, which writes fileName
                // directly. A .bmp file goes through WriteRawForImport instead.
                bool isRawDependingOnSizeLimit = true;//workaround : if not raw file

                if (string.Compare(ext, ".bmp", true) == 0)
                {
                    isRawDependingOnSizeLimit = false;
                }

                if (isRawDependingOnSizeLimit == true)
                {
                    uint uiColor = 0;
                    uint uiPixel = 0;
                    uint uiPixel2 = 0;
                    uint uiUnderRGB = 0;
                    uint uiUnder = 0;
                    uint uiTCC = 0;
                    ushort u2srcDepth = 0, u2srcFormat = 0, u2srcRowBytes = 0;

                    int ret = 0;
                    Log.Write("ImportImage : MIIDTGAPI_ImportImageToAlmedexRaw start");
                    ret = NativeMethods.MIIDTGAPI.MIIDTGAPI_ImportImageToAlmedexRaw(path, fileName, ref uiColor, ref uiPixel, ref uiPixel2, ref u2srcDepth, ref u2srcFormat, ref u2srcRowBytes, ref uiUnderRGB, ref uiUnder, ref uiTCC);

                    Log.Write(string.Format("ImportImage : MIIDTGAPI_ImportImageToAlmedexRaw end : {0},  ", ret));
                    if (ret != 1) // import fail
                    {
                        if (progress != null)
                            progress.Hide();

                        // Error dialog
                        string message = "";
                        // Maps the native result to a message: -60001 selects the pixel-format
                        // text, -60003 the memory text, and any other value the generic import
                        // failure. The raw code and the source path are then appended.
                        if (ret == -60001)
                            message = MDLocalize.GetString("Msg_Import_Image_Fail_PixelFormat_Not_Support");
                        else if (ret == -60003)
                            message = MDLocalize.GetString("Msg_AllocateMemoryFail");
                        else
                            message = MDLocalize.GetString("Msg_Import_Image_Fail");

                        message += "\n\n" + string.Format("Error : {0}", ret) + "\n\n" + string.Format("({0})", path);
                        // The temporary maximized, topmost owner form keeps the dialog above other
                        // windows. The using block disposes the form after the dialog closes.
                        using (Form owner = new Form() { WindowState = FormWindowState.Maximized, TopMost = true })
                            MessageBox.Show(owner, message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }

                        // Re-enables the form and resets the cursor, because this path returns
                        // early and skips any later restore.
                        this.Enabled = true;
                        this.Cursor = Cursors.Default;

                        Log.Write("ImportImage : " + string.Format("  Error : {0},  ", ret) + string.Format("  ({0})", path));
                        Log.Write("ImportImage : MIIDTGAPI_ImportImageToAlmedexRaw Fail");
                        Log.Write("ImportImage End");
                        return true;
                    }
                    else
                    {
                        // The header is re-read from the converted output so that
                        // stAlmedexRawImgHeader describes the new file before the crop rectangles are
                        // computed from it.
                        NativeMethods.MIIDTGAPI.MIIDTGAPI_GatAlmedexRAWInfo(fileName, ref stAlmedexRawImgHeader);
                    }
                }
                else
                {
                    // WriteRawForImport fills stAlmedexRawImgHeader through ref. A result of 3
                    // selects the pixel-format message, and any other result other than 1 selects
                    // the size-too-big message.
                    int ret = WriteRawForImport(path, fileName, ref stAlmedexRawImgHeader);
                    if (ret != 1)// import fail
                    {
                        if (progress != null)
                            progress.Hide();

                        Log.Write("ImportImage : WriteRawForImport Fail");

                        string message = "";
                        switch (ret)
                        {
                            case 3:
                                message = MDLocalize.GetString("Msg_Import_Image_Fail_PixelFormat_Not_Support");
                                break;
                            default:
                                {
                                    message = MDLocalize.GetString("Msg_Import_Image_Fail_Size_Too_Big");
                                    break;
                                }
                        }
                        using (Form owner = new Form() { WindowState = FormWindowState.Maximized, TopMost = true })
                            MessageBox.Show(owner, message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }

                        this.Enabled = true;
                        this.Cursor = Cursors.Default;
                        Log.Write("ImportImage End");
                        return true;
                    }
                }
            }

            // Checked again after conversion, because the Escape key may have been pressed while
            // the file was being written. The finished output is then discarded.
            if (isEscapePress)
            {
                Log.Write("ImportImage : isEscapePress is true");

                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                isEscapePress = false;
                Log.Write("ImportImage End");

                return false;
            }

            if (progress != null)
                progress.SetPartProgressValue(70);

            if (isEscapePress)
            {
                Log.Write("ImportImage : isEscapePress is true");

                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                isEscapePress = false;
                Log.Write("ImportImage End");

                return false;
            }

            if (isEscapePress)
            {
                Log.Write("ImportImage : isEscapePress is true");

                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                isEscapePress = false;
                Log.Write("ImportImage End");

                return false;
            }

            if (progress != null)
                progress.SetPartProgressValue(90);

            //Check if aborting scanning
            if (isEscapePress)
            {
                Log.Write("ImportImage : isEscapePress is true");

                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                isEscapePress = false;
                Log.Write("ImportImage End");

                return false;
            }
            // The finger frame starts at (100,100). Both sides are scaled by XResolution, e.g.
            // nfingerWidth 2 at 500 gives 1000 pixels. The rectangle is then passed with the
            // header to setCropRect.
            System.Drawing.Rectangle fingerCropRect = imageViewPicBox.setCropRect(new System.Drawing.Rectangle(100, 100, nfingerWidth * (int)stAlmedexRawImgHeader.XResolution, nfingerHeight * (int)stAlmedexRawImgHeader.XResolution), stAlmedexRawImgHeader);
            // Divides by 2.54 to turn fRulerW from centimetres into inches, then multiplies by
            // XResolution. For example, fRulerW 0.5 at 500 gives (0.5 / 2.54) * 500 = 98.4,
            // truncated to 98.
            int pointFiveCmInPixels = (int)((fRulerW / 2.54f) * (float)stAlmedexRawImgHeader.XResolution);
            // The ruler rectangle is the whole image inset by that margin on every side. For
            // example, a 3000-pixel-wide image with a margin of 98 gives a width of 3000 - 196 =
            // 2804.
            System.Drawing.Rectangle rulerToolRect = imageViewPicBox.setCropRect(new System.Drawing.Rectangle(pointFiveCmInPixels, pointFiveCmInPixels, (int)stAlmedexRawImgHeader.dwWidth - (pointFiveCmInPixels * 2), (int)stAlmedexRawImgHeader.dwHeight - (pointFiveCmInPixels * 2)), stAlmedexRawImgHeader);
            // Looks for a .dat file with the same base name, next to the source file, to decide
            // the isScanned flag stored with the image.
            string datFilePath = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + ".dat");
            bool isScanned = this.ReadDatToConfirmIfImageIsFromScanner(datFilePath);
            AddImage(fileName, fingerCropRect, rulerToolRect, isScanned, path);

            // Set cropRect
            ListViewItem lvi = thumbnailView.Items[thumbnailView.Items.Count - 1];
            lvi.Selected = true;

            // PRINT_TYPE chooses whether the finger or palm frame subitems are drawn. Their text
            // is parsed with Convert.ToInt32, which throws if the text is not a number.
            if (zeus.Properties.Settings.Default.PRINT_TYPE == (int)PRINTTYPE.FINGER)
            {
                imageViewPicBox.convertCropRectFromDraw2Paint(new System.Drawing.Rectangle(Convert.ToInt32(lvi.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_X].Text),
                                                                          Convert.ToInt32(lvi.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_Y].Text),
                                                                          Convert.ToInt32(lvi.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_WIDTH].Text),
                                                                          Convert.ToInt32(lvi.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_HEIGHT].Text)));

            }
            else
            {
                imageViewPicBox.convertCropRectFromDraw2Paint(new System.Drawing.Rectangle(Convert.ToInt32(lvi.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_X].Text),
                                                              Convert.ToInt32(lvi.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_Y].Text),
                                                              Convert.ToInt32(lvi.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_WIDTH].Text),
                                                              Convert.ToInt32(lvi.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_HEIGHT].Text)));
            }

            if (progress != null)
                progress.SetPartProgressValue(95);

            imageViewPicBox.Refresh();
            // Settings are saved only when a current path is set; the directory is saved in every
            // case.
            if (!string.IsNullOrEmpty(directoryBucket.currentPath))
            {
                // Save setting infomation for the current path
                SaveSettings(directoryBucket.currentPath);
            }
            SaveDirectory();

            // The total bar receives the incremented count, so after the first file it shows 1.
            if (progress != null)
            {
                progress.SetPartProgressValue(100);
                progress.SetTotalProgressValue(importCount);
            }

            Log.Write("ImportImage End");

            return true;
        }

        /// <summary>
        /// Handles Escape, Tab key.
        /// </summary>
        /// <param name="sender">The object is triggered by keydown.</param>  
        /// <param name="e">KeyEventArgs</param> 
        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Escape is acted on. SuppressKeyPress stops the key from reaching the focused
            // control, and setting isEscapePress makes ImportImage abort at its next check.
            if (e.KeyCode == Keys.Escape)
            {
                Log.Write("ProgressBarForm_KeyDown : e.KeyCode == Keys.Escape");
                e.SuppressKeyPress = true;
                isEscapePress = true;
                SetESCAbort();
                progressBar.Hide();
            }
        }

        /// <summary>
        /// Returns a new bitmap that the caller must dispose, or null. It shows a dialog when the
        /// file is missing or an exception occurs, and returns null silently when the source type
        /// is unsupported.
        /// </summary>
        public Image LoadCropArea(string rawfilename, Rectangle croprect, UInt16 srcDepth, UInt16 srcFormat, UInt32 srcRowBytes, Int64 dataposition, PixelFormat outpixelformat = PixelFormat.Undefined)
        {
            FileStream fs = null;
            Bitmap bitmap = null;
            try
            {
                Log.Write("LoadCropArea Start");

                if (!File.Exists(rawfilename))
                {
                    Log.Write(string.Format("LoadCropArea End : {0} not exist", rawfilename));
                    MessageBox.Show(string.Format(MDLocalize.GetString("Msg_RawImageNotExist"), rawfilename), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }

                // Only two source layouts are accepted: format 1 with 24-bit depth, and format 0
                // with 8-bit depth.
                if (!(srcFormat == 1 && srcDepth == 24) && !(srcFormat == 0 && srcDepth == 8))
                {
                    Log.Write(string.Format("LoadCropArea End : image type not supported(srcFormat = {0}, srcDepth = {1})", srcFormat, srcDepth));
                    return null; //In case that colortype is not 24bit color or 8bit gray
                }


                // Undefined means "match the source" (24bpp RGB or 8bpp indexed). Any requested
                // format other than 24bpp, 32bpp ARGB or 8bpp indexed falls back to 24bpp RGB.
                if (outpixelformat == PixelFormat.Undefined)
                {
                    outpixelformat = (srcFormat == 1 && srcDepth == 24) ? PixelFormat.Format24bppRgb : PixelFormat.Format8bppIndexed;
                }
                else if (!(outpixelformat == PixelFormat.Format24bppRgb || outpixelformat == PixelFormat.Format32bppArgb || outpixelformat == PixelFormat.Format8bppIndexed))
                {
                    outpixelformat = PixelFormat.Format24bppRgb;
                }

                int width = croprect.Width;
                int height = croprect.Height;
                // The number of source bytes in one cropped row, e.g. width 100 gives 300 bytes
                // for colour and 100 for gray.
                int lineCount = (srcFormat == 1 && srcDepth == 24) ? width * 3 : width;

                fs = new FileStream(rawfilename, FileMode.Open, FileAccess.Read);

                bitmap = new Bitmap(width, height, outpixelformat);

                BitmapData bmpData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);

                IntPtr Scan0 = bmpData.Scan0;

                if (srcFormat == 1 && srcDepth == 24)
                {
                    if (outpixelformat == PixelFormat.Format24bppRgb)
                    {
                        int pos = 0;
                        byte[] src = new byte[lineCount];
                        byte[] dst = new byte[bmpData.Stride];
                        // Byte offset of the crop's top-left pixel. For example, dataposition
                        // 1024, Y 10, srcRowBytes 3000 and X 5 give 1024 + 30000 + 15 = 31039. An
                        // int times a uint is computed as long in C#, so the product cannot
                        // overflow 32 bits.
                        long offsetReadpos = dataposition + croprect.Y * srcRowBytes + croprect.X * 3;

                        fs.Seek(offsetReadpos, SeekOrigin.Begin);
                        for (int i = 0; i < height; i++)
                        {
                            fs.Read(src, 0, lineCount);
                            for (int j = 0; j < width; j++)
                            {
                                pos = 3 * j;
                                // GDI+ keeps 24bpp pixels in memory as blue, green, red, so bytes
                                // 0 and 2 of each source pixel are swapped. Any row padding beyond
                                // 3 * width stays zero.
                                dst[pos + 2] = src[pos];
                                dst[pos + 1] = src[pos + 1];
                                dst[pos] = src[pos + 2];
                            }
                            Marshal.Copy(dst, 0, Scan0, dst.Length);
                            // Skips the rest of the source row after the cropped part, e.g. 3000 -
                            // 300 = 2700 bytes. This lands the stream on the crop's first pixel in
                            // the next row.
                            fs.Seek(srcRowBytes - lineCount, SeekOrigin.Current);
                            // Moves the destination pointer one stride down, because the stride
                            // includes padding to a 4-byte boundary.
                            Scan0 = IntPtr.Add(Scan0, bmpData.Stride);
                        }
                    }
                    else if (outpixelformat == PixelFormat.Format32bppArgb)
                    {
                        int x = 0, y = 0;
                        byte[] srcLine = new byte[lineCount];
                        byte[] dstLine = new byte[bmpData.Stride];
                        long offsetReadpos = dataposition + croprect.Y * srcRowBytes + croprect.X * 3;

                        fs.Seek(offsetReadpos, SeekOrigin.Begin);

                        for (int i = 0; i < height; i++)
                        {
                            fs.Read(srcLine, 0, lineCount);
                            for (int j = 0; j < width; j++)
                            {
                                // Each output pixel takes four bytes: the three colour bytes
                                // swapped as in the 24-bit case, and an alpha byte of 255.
                                x = 4 * j;
                                y = 3 * j;

                                //BGR
                                dstLine[x + 3] = 255; //Magenta Bug
                                dstLine[x + 2] = srcLine[y];
                                dstLine[x + 1] = srcLine[y + 1];
                                dstLine[x] = srcLine[y + 2];
                            }
                            Marshal.Copy(dstLine, 0, Scan0, dstLine.Length);
                            fs.Seek(srcRowBytes - lineCount, SeekOrigin.Current);
                            Scan0 = IntPtr.Add(Scan0, bmpData.Stride);
                        }
                    }
                    else if (outpixelformat == PixelFormat.Format8bppIndexed)
                    {
                        // Image.Palette returns a copy, so the adjusted palette has to be assigned
                        // back for it to take effect.
                        bitmap.Palette = SetGrayPalette(bitmap.Palette); //2015.02.20
                        byte[] srcLine = new byte[lineCount];
                        byte[] dstLine = new byte[bmpData.Stride];
                        long offsetReadpos = dataposition + croprect.Y * srcRowBytes + croprect.X * 3;

                        fs.Seek(offsetReadpos, SeekOrigin.Begin);

                        int X;
                        for (int i = 0; i < height; i++)
                        {
                            fs.Read(srcLine, 0, lineCount);
                            for (int j = 0; j < width; j++)
                            {
                                X = 3 * j;
                                // Weighted sum with weights 30, 59 and 11; adding 50 before
                                // dividing by 100 rounds the result. For example, (200, 100, 50)
                                // gives (6000 + 5900 + 550 + 50) / 100 = 125.
                                dstLine[j] = (byte)((srcLine[X] * 30 + srcLine[X + 1] * 59 + srcLine[X + 2] * 11 + 50) / 100);
                            }
                            Marshal.Copy(dstLine, 0, Scan0, dstLine.Length);
                            fs.Seek(srcRowBytes - lineCount, SeekOrigin.Current);
                            Scan0 = IntPtr.Add(Scan0, bmpData.Stride);
                        }
                    }
                }
                else if (srcFormat == 0 && srcDepth == 8)
                {
                    if (outpixelformat == PixelFormat.Format24bppRgb)
                    {
                        int x = 0;
                        byte[] srcLine = new byte[lineCount];
                        byte[] dstLine = new byte[bmpData.Stride];
                        long offsetReadpos = dataposition + croprect.Y * srcRowBytes + croprect.X;

                        fs.Seek(offsetReadpos, SeekOrigin.Begin);

                        for (int i = 0; i < height; i++)
                        {
                            fs.Read(srcLine, 0, lineCount);
                            for (int j = 0; j < width; j++)
                            {
                                x = 3 * j;
                                // The gray value is written into all three channels, so the 24-bit
                                // output looks the same as the 8-bit source.
                                dstLine[x + 2] = dstLine[x + 1] = dstLine[x] = srcLine[j];
                            }
                            Marshal.Copy(dstLine, 0, Scan0, bmpData.Stride);
                            fs.Seek(srcRowBytes - lineCount, SeekOrigin.Current);
                            Scan0 = IntPtr.Add(Scan0, bmpData.Stride);
                        }
                    }
                    else if (outpixelformat == PixelFormat.Format32bppArgb)
                    {
                        int x = 0;
                        byte[] srcLine = new byte[lineCount];
                        byte[] dstLine = new byte[bmpData.Stride];
                        long offsetReadpos = dataposition + croprect.Y * srcRowBytes + croprect.X;

                        fs.Seek(offsetReadpos, SeekOrigin.Begin);

                        for (int i = 0; i < height; i++)
                        {
                            fs.Read(srcLine, 0, lineCount);
                            for (int j = 0; j < width; j++)
                            {
                                x = 4 * j;
                                dstLine[x + 3] = 255; //Magenta Bug
                                dstLine[x + 2] = dstLine[x + 1] = dstLine[x] = srcLine[j];
                            }
                            Marshal.Copy(dstLine, 0, Scan0, bmpData.Stride);
                            fs.Seek(srcRowBytes - lineCount, SeekOrigin.Current);
                            Scan0 = IntPtr.Add(Scan0, bmpData.Stride);
                        }
                    }
                    else if (outpixelformat == PixelFormat.Format8bppIndexed)
                    {
                        bitmap.Palette = SetGrayPalette(bitmap.Palette); //2015.02.20
                        byte[] dstLine = new byte[bmpData.Stride];
                        long offsetReadpos = dataposition + croprect.Y * srcRowBytes + croprect.X;

                        fs.Seek(offsetReadpos, SeekOrigin.Begin);

                        for (int i = 0; i < height; i++)
                        {
                            // Source rows can be read straight into the stride-sized buffer,
                            // because lineCount never exceeds the stride. For example, width 101
                            // gives a stride of 104.
                            fs.Read(dstLine, 0, lineCount);
                            Marshal.Copy(dstLine, 0, Scan0, dstLine.Length);
                            fs.Seek(srcRowBytes - lineCount, SeekOrigin.Current);
                            Scan0 = IntPtr.Add(Scan0, bmpData.Stride);
                        }
                    }
                }

                // The bits must be unlocked before the bitmap is returned, so it can be drawn or
                // saved.
                bitmap.UnlockBits(bmpData);
                fs.Close();

                Log.Write("LoadCropArea End");
                return bitmap as Image;
            }
            catch (Exception e)
            {
                Log.Write(string.Format("LoadCropArea End : {0}", e.Message));
                // The file and the half-made bitmap are released before null is returned.
                if (fs != null)
                    fs.Close();
                if (bitmap != null)
                    bitmap.Dispose();
                // The message box has no owner; null is returned so callers can tell that the load
                // failed.
                MessageBox.Show(null, e.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        #endregion
    }
}
