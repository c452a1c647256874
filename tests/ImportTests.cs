/*
 * Imports pictures into MainForm and checks the raw files and thumbnails it makes. It also checks
 * that a 1-bit TIFF is refused, that an Escape pressed earlier does not cancel an import from the
 * file dialog, and that Save As writes JPEG, TIFF and BMP files matching the source. MakePictures
 * writes one picture in four forms and patches the stored resolution of both bitmaps, so the
 * resolution column can be compared with 500. Thumbnail keys and counts are checked again after
 * the form restarts on the same folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using zeus;
using Xunit;

namespace MiFP.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Returns the folder holding the four files; the tests use only the out paths.
        /// </summary>
        private static string MakePictures(out string jpeg, out string tiff, out string colourBmp, out string greyBmp)
        {
            string dir = Ui.NewFolder("pictures");
            jpeg = Path.Combine(dir, "colour.jpg");
            tiff = Path.Combine(dir, "colour.tif");
            colourBmp = Path.Combine(dir, "colour.bmp");
            greyBmp = Path.Combine(dir, "grey.bmp");
            using (Bitmap picture = Ui.Picture(120, 90, 500, false))
            {
                picture.Save(jpeg, ImageFormat.Jpeg);
                picture.Save(tiff, ImageFormat.Tiff);
                picture.Save(colourBmp, ImageFormat.Bmp);
                Ui.SaveGreyBmp(picture, greyBmp);
            }
            // The encoder here writes its screen resolution into bitmaps; these are 500 dpi scans.
            foreach (string bmp in new[] { colourBmp, greyBmp })
            {
                // FileMode.Open does not truncate, so only the eight bytes at offset 38 change:
                // the horizontal, then the vertical, pixels per metre of the BMP info header,
                // written little-endian; 500 dpi is 500 / 0.0254 = 19685 per metre.
                using (var fs = new FileStream(bmp, FileMode.Open, FileAccess.Write))
                {
                    fs.Seek(38, SeekOrigin.Begin);
                    fs.Write(BitConverter.GetBytes(19685), 0, 4);
                    fs.Write(BitConverter.GetBytes(19685), 0, 4);
                }
            }
            return dir;
        }

        [Fact]
        public void ImportedPicturesBecomeRawThumbnailsThatComeBackAfterARestart()
        {
            string jpeg, tiff, colourBmp, greyBmp;
            MakePictures(out jpeg, out tiff, out colourBmp, out greyBmp);
            string folder;
            string[] keys;
            using (var app = new App())
            {
                folder = app.Folder;
                app.Import(jpeg, tiff, colourBmp, greyBmp);
                keys = Ui.Run(() => app.Thumbnails.Items.Cast<System.Windows.Forms.ListViewItem>().Select(i => i.ImageKey).ToArray());
                Assert.Equal(4, keys.Length);
                // Columns 3-8: depth, pixel type, row bytes, width, height, resolution.
                // The JPEG carries the resolution its encoder wrote in its JFIF header.
                byte[] jfif = File.ReadAllBytes(jpeg);
                // JFIF byte 13 is the density unit, where 1 means dots per inch, and bytes 14 and
                // 15 hold the big-endian X density, e.g. 0x01, 0xF4 gives 500; any other unit
                // makes the test expect 500.
                string jpegDpi = jfif[13] == 1 ? (jfif[14] << 8 | jfif[15]).ToString() : "500";
                // Row bytes follow depth: 120 pixels times 3 bytes give 360 for colour, and times
                // 1 give 120 for the grey bitmap, which also has pixel type 0.
                Assert.Equal(new[] { "24", "1", "360", "120", "90", jpegDpi }, Enumerable.Range(3, 6).Select(c => app.Column(0, c)));
                Assert.Equal(new[] { "24", "1", "360", "120", "90", "500" }, Enumerable.Range(3, 6).Select(c => app.Column(2, c)));
                Assert.Equal(new[] { "8", "0", "120", "120", "90", "500" }, Enumerable.Range(3, 6).Select(c => app.Column(3, c)));
                // The filter column holds the filter setting.
                Assert.Equal(Ui.Setting("IP_CLOTH_Filter").ToString(), app.Column(0, (int)IMAGEPROPERTY.IMAGE_IP_FILTER));
                // Each import leaves one .raw file in the storage folder.
                Assert.Equal(4, Directory.GetFiles(folder, "*.raw").Length);
                // The 120 x 90 picture is centred in its square thumbnail, with a margin above.
                Ui.Run(() =>
                {
                    var thumbnail = (Bitmap)app.Field<ImageList>("thumbnailImageList").Images[0];
                    // Row 6 lies in the transparent margin above the picture, and row 48 lies on
                    // the picture.
                    Assert.Equal(0, thumbnail.GetPixel(48, 6).A);
                    Assert.Equal(255, thumbnail.GetPixel(48, 48).A);
                });
            }
            using (var app = new App(folder))
            {
                string[] reloaded = Ui.Run(() => app.Thumbnails.Items.Cast<System.Windows.Forms.ListViewItem>().Select(i => i.ImageKey).ToArray());
                // Restarted on the same folder, the form lists the same raw files under the same
                // keys and in the same order.
                Assert.Equal(keys, reloaded);
                Assert.Equal(4, Ui.Run(() => app.Field<System.Collections.ArrayList>("original_thumbnailArrayList").Count));
            }
        }

        [Fact]
        public void AnEscapePressedBeforeTheOpenButtonDoesNotStopTheImport()
        {
            string jpeg, tiff, colourBmp, greyBmp;
            MakePictures(out jpeg, out tiff, out colourBmp, out greyBmp);
            using (var app = new App())
            {
                Ui.Run(() =>
                {
                    // The Escape reaches the key handler before the import starts, as if it were
                    // pressed before the button.
                    Ui.Call(app.Form, "MainForm_KeyDown", app.Form, new KeyEventArgs(Keys.Escape));
                    Ui.AnswerDialogs((form, text) =>
                    {
                        // The file dialog: the picture's path in its name box, then Open.
                        Controls(form).OfType<ComboBox>().First(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = tiff;
                        // Posting the click lets this answer return before the dialog acts on it.
                        form.BeginInvoke(new MethodInvoker(() => ((Button)form.AcceptButton).PerformClick()));
                        return true;
                    });
                    Ui.Call(app.Form, "importBtn_Click", null, EventArgs.Empty);
                });
                Assert.Equal(1, Ui.Run(() => app.Thumbnails.Items.Count));
            }
        }

        /// <summary>
        /// Walks the control tree depth-first, each control before its children, so the file
        /// dialog's nested boxes are reached.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control inner in Controls(child))
                {
                    yield return inner;
                }
            }
        }

        [Fact]
        public void OneBitTiffIsRefusedWithThePixelFormatMessageAndLeavesNoFile()
        {
            string oneBit = Path.Combine(Ui.NewFolder("pictures"), "onebit.tif");
            Ui.SaveOneBitTiff(oneBit, 64, 16);
            using (var app = new App())
            {
                var said = Ui.Run(() => Ui.AnswerDialogs((form, text) => false));
                app.Import(oneBit);
                // StartsWith allows for text after the localized message, and the code -60001 must
                // appear somewhere in it.
                Assert.Contains(said, text => text.StartsWith(MDLocalize.GetString("Msg_Import_Image_Fail_PixelFormat_Not_Support")) && text.Contains("-60001"));
                Assert.Equal(0, Ui.Run(() => app.Thumbnails.Items.Count));
                // No .raw file remains, so a refused import leaves nothing behind in the folder.
                Assert.Empty(Directory.GetFiles(app.Folder, "*.raw"));
            }
        }

        [Fact]
        public void SaveAsWritesJpegTiffAndBmpWithThePicturesPixelsAndResolution()
        {
            string jpeg, tiff, colourBmp, greyBmp;
            MakePictures(out jpeg, out tiff, out colourBmp, out greyBmp);
            using (var app = new App())
            {
                app.Import(tiff);
                string outDir = Ui.NewFolder("export");
                // Each format code is paired with its file name, and each save is expected to
                // return 1.
                foreach (var format in new[] { new { Code = (ushort)102, Name = "out.jpg" }, new { Code = (ushort)0, Name = "out.tif" }, new { Code = (ushort)2, Name = "out.bmp" } })
                {
                    string path = Path.Combine(outDir, format.Name);
                    int result = Ui.Run(() => (int)Ui.Call(app.Form, "SaveImage", app.Thumbnails.Items[0], path, format.Code, true, false));
                    Assert.Equal(1, result);
                    using (var saved = new Bitmap(path))
                    using (var original = new Bitmap(tiff))
                    {
                        Assert.Equal(new Size(120, 90), saved.Size);
                        Color a = saved.GetPixel(60, 45), b = original.GetPixel(60, 45);
                        // JPEG is lossy, so the summed R, G and B difference at the centre may
                        // reach 3 x 12 = 36; TIFF and BMP must match exactly.
                        int tolerance = format.Code == 102 ? 12 : 0;
                        Assert.InRange(Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B), 0, 3 * tolerance);
                    }
                }
                // Resolution: JFIF density, TIFF XResolution, BMP pixels per metre (500 dpi = 19685).
                byte[] jfif = File.ReadAllBytes(Path.Combine(outDir, "out.jpg"));
                Assert.Equal(1, jfif[13]);
                Assert.Equal(500, jfif[14] << 8 | jfif[15]);
                // 19685 per metre is 500 dpi, the same value MakePictures wrote into its bitmaps.
                Assert.Equal(19685, BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(outDir, "out.bmp")), 38));
                using (var saved = new Bitmap(Path.Combine(outDir, "out.tif")))
                {
                    // The TIFF's resolution is read back as a float, so it is rounded before the
                    // comparison.
                    Assert.Equal(500, Math.Round(saved.HorizontalResolution));
                }
            }
        }
    }
}
