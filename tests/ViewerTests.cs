/*
 * Tests for the main form's viewer and the image methods it calls. Most tests import pictures
 * saved as TIFF files, select a thumbnail, and compare the viewer's private crop frame with
 * four-number runs of the selected item's columns. The others call the form's levelling and
 * raw-loading methods, or the viewer's crop clamp, directly. AppWithPictures builds the shared
 * fixture, Frame reads the viewer's cropRect, and Columns parses a column run into a rectangle. UI
 * reads, clicks and mouse events are wrapped in Ui.Run.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using zeus;
using Xunit;

namespace MiFP.Tests
{
    public class ViewerTests
    {
        /// <summary>
        /// Writes count TIFF files named p0.tif, p1.tif, … into a new folder and imports them all
        /// in one call. Odd indices pass true as Picture's last argument, so with count 2 the set
        /// holds one picture of each kind.
        /// </summary>
        private static App AppWithPictures(int count)
        {
            // The setting is written before the app is constructed; the palm test later expects to
            // read it back as 1.
            Ui.Setting("PRINT_TYPE", 0);
            var app = new App();
            string dir = Ui.NewFolder("pictures");
            var files = new string[count];
            for (int i = 0; i < count; i++)
            {
                files[i] = Path.Combine(dir, "p" + i + ".tif");
                using (Bitmap picture = Ui.Picture(1000, 800, 500, i % 2 == 1))
                {
                    picture.Save(files[i], ImageFormat.Tiff);
                }
            }
            app.Import(files);
            return app;
        }

        private static RectangleF Frame(App app)
        {
            // cropRect is kept in source-image pixels, so it compares directly with the stored
            // column values.
            return Ui.Get<RectangleF>(app.Field<DDPanBox.DDPanBox>("imageViewPicBox"), "cropRect");
        }

        /// <summary>
        /// Reads columns first to first+3 as X, Y, Width and Height. For example, first 66 reads
        /// columns 66–69 and first 71 reads 71–74. Text that is not an integer makes int.Parse
        /// throw.
        /// </summary>
        private static RectangleF Columns(App app, int item, int first)
        {
            return new RectangleF(int.Parse(app.Column(item, first)), int.Parse(app.Column(item, first + 1)), int.Parse(app.Column(item, first + 2)), int.Parse(app.Column(item, first + 3)));
        }

        /// <summary>
        /// Selecting item 0 must load a picture and show the finger frame, since PRINT_TYPE starts
        /// at 0. Checking palm must switch the viewer to the palm columns and the setting to 1, and
        /// checking finger must switch back.
        /// </summary>
        [Fact]
        public void SelectedThumbnailShowsItsPictureWithTheFingerOrPalmFrame()
        {
            using (var app = AppWithPictures(2))
            {
                app.Select(0);
                var viewer = app.Field<DDPanBox.DDPanBox>("imageViewPicBox");
                Assert.NotNull(Ui.Run(() => viewer.realimage));
                // The finger frame is an inch at (100,100); the palm frame leaves the 0.5 cm ruler band out.
                Assert.Equal(new RectangleF(100, 100, 500, 500), Columns(app, 0, 66));
                Assert.Equal(new RectangleF(98, 98, 804, 604), Columns(app, 0, 71));
                Assert.Equal(Columns(app, 0, 66), Ui.Run(() => Frame(app)));

                Ui.Run(() => app.Field<RadioButton>("palmradioBtn").Checked = true);
                Assert.Equal(1, (int)Ui.Setting("PRINT_TYPE"));
                Assert.Equal(Columns(app, 0, 71), Ui.Run(() => Frame(app)));
                Ui.Run(() => app.Field<RadioButton>("fingerradioBtn").Checked = true);
                Assert.Equal(Columns(app, 0, 66), Ui.Run(() => Frame(app)));
            }
        }

        /// <summary>
        /// Right after import the last thumbnail, index 1, is the one selected. The helper returns
        /// -1 unless exactly one item is selected, so an empty or multiple selection fails. Next on
        /// the last item and Prev on the first must leave the selection unchanged.
        /// </summary>
        [Fact]
        public void PreviousAndNextWalkTheThumbnailsAndStopAtEitherEnd()
        {
            using (var app = AppWithPictures(2))
            {
                Func<int> selected = () => Ui.Run(() => app.Thumbnails.SelectedIndices.Count == 1 ? app.Thumbnails.SelectedIndices[0] : -1);
                Assert.Equal(1, selected());
                Ui.Run(() => Ui.Call(app.Form, "nextBtn_Click", null, EventArgs.Empty));
                Assert.Equal(1, selected());
                Ui.Run(() => Ui.Call(app.Form, "prevBtn_Click", null, EventArgs.Empty));
                Assert.Equal(0, selected());
                Ui.Run(() => Ui.Call(app.Form, "prevBtn_Click", null, EventArgs.Empty));
                Assert.Equal(0, selected());
            }
        }

        /// <summary>
        /// Column 2 names the item's raw file in app.Folder. After the delete, one .raw file and
        /// one list item must remain, and the deleted image's key must be gone from both the list
        /// and thumbnailImageList.
        /// </summary>
        [Fact]
        public void DeleteRemovesTheSelectedImagesRawFileAndThumbnail()
        {
            using (var app = AppWithPictures(2))
            {
                app.Select(0);
                // The key is captured before deleting so it can be looked for afterwards.
                string key = Ui.Run(() => app.Thumbnails.Items[0].ImageKey);
                string raw = Path.Combine(app.Folder, app.Column(0, 2) + ".raw");
                Assert.True(File.Exists(raw));
                Ui.Run(() => Ui.Call(app.Form, "deleteBtn_Click", null, EventArgs.Empty));
                Assert.False(File.Exists(raw));
                Assert.Single(Directory.GetFiles(app.Folder, "*.raw"));
                Ui.Run(() =>
                {
                    Assert.Single(app.Thumbnails.Items);
                    Assert.NotEqual(key, app.Thumbnails.Items[0].ImageKey);
                    Assert.False(app.Field<ImageList>("thumbnailImageList").Images.ContainsKey(key));
                });
            }
        }

        /// <summary>
        /// A left drag from the frame's centre moves it by (20,10) painted pixels. A right drag
        /// then turns it. Both results must survive selecting another item and coming back. A palm
        /// frame must then paint upright without changing the stored finger angle.
        /// </summary>
        [Fact]
        public void MovedAndTurnedFingerFrameIsKeptAndThePalmFrameStaysUpright()
        {
            using (var app = AppWithPictures(2))
            {
                Ui.Run(() => app.Field<RadioButton>("fingerradioBtn").Checked = true);
                app.Select(0);
                var viewer = app.Field<DDPanBox.DDPanBox>("imageViewPicBox");
                Ui.Run(() =>
                {
                    // The frame's centre on the screen, then a drag right and down, then a turn.
                    RectangleF frame = (RectangleF)Ui.Call(viewer, "FrameToPaint", Frame(app));
                    // The centre is in painted control coordinates, the space the mouse handlers
                    // work in.
                    var centre = new Point((int)(frame.X + frame.Width / 2), (int)(frame.Y + frame.Height / 2));
                    Ui.Call(viewer, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, centre.X, centre.Y, 0));
                    Ui.Call(viewer, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, centre.X + 20, centre.Y + 10, 0));
                    Ui.Call(viewer, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, centre.X + 20, centre.Y + 10, 0));
                    // After the move the frame's centre is about (20,10) further on. The turn
                    // therefore starts at (180,0) from the centre, which is 0°, and ends at
                    // (0,180), which is 90°. That gives roughly 90°, and the 80–100 range allows
                    // for rounding.
                    Ui.Call(viewer, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, centre.X + 200, centre.Y + 10, 0));
                    Ui.Call(viewer, "OnMouseMove", new MouseEventArgs(MouseButtons.Right, 0, centre.X + 20, centre.Y + 190, 0));
                    Ui.Call(viewer, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, centre.X + 20, centre.Y + 190, 0));
                });
                RectangleF moved = Columns(app, 0, 66);
                // The move must shift X and Y but keep the 500-pixel width.
                Assert.True(moved.X > 100 && moved.Y > 100 && moved.Width == 500);
                float angle = float.Parse(app.Column(0, 70));
                Assert.InRange(angle, 80, 100);

                // Selecting another item and then item 0 again reloads it, so the moved frame and
                // angle must come back unchanged.
                app.Select(1);
                app.Select(0);
                Assert.Equal(moved, Ui.Run(() => Frame(app)));
                Assert.Equal(angle, Ui.Run(() => Ui.Get<float>(viewer, "frameAngle")));

                // OnMouseDown sets the turn mode only for finger frames, so this right drag must
                // leave the angle at 0. Column 70 must still hold the finger angle.
                Ui.Run(() => app.Field<RadioButton>("palmradioBtn").Checked = true);
                Ui.Run(() =>
                {
                    RectangleF frame = (RectangleF)Ui.Call(viewer, "FrameToPaint", Frame(app));
                    var centre = new Point((int)(frame.X + frame.Width / 2), (int)(frame.Y + frame.Height / 2));
                    Ui.Call(viewer, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, centre.X + 50, centre.Y, 0));
                    Ui.Call(viewer, "OnMouseMove", new MouseEventArgs(MouseButtons.Right, 0, centre.X, centre.Y + 50, 0));
                    Ui.Call(viewer, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, centre.X, centre.Y + 50, 0));
                });
                Assert.Equal(0f, Ui.Run(() => Ui.Get<float>(viewer, "frameAngle")));
                Assert.Equal(angle, float.Parse(app.Column(0, 70)));
            }
        }

        /// <summary>A grey 24-bit picture of samples 40..79.</summary>
        private static Bitmap Samples(int width, int height)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            bitmap.SetResolution(500, 500);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Values cycle through 40..79 along diagonals; for example, x+y = 45 gives 45.
                    // Any box spanning 40 or more steps of x+y therefore holds every value.
                    int v = 40 + (x + y) % 40;
                    bitmap.SetPixel(x, y, Color.FromArgb(v, v, v));
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Levelling must change a pixel inside the box and leave the rest alone. (25,20) lies
        /// inside (10,10,31,20); (41,15) is the first column to its right.
        /// </summary>
        [Fact]
        public void AutoLevelStretchesTheFramedAreaAndLeavesTheRest()
        {
            string greyFile = Path.Combine(Ui.NewFolder("pictures"), "grey.bmp");
            using (Bitmap samples = Samples(101, 60))
            {
                Ui.SaveGreyBmp(samples, greyFile);
            }
            using (var app = new App())
            {
                Ui.Run(() =>
                {
                    // No dialog may be answered during levelling: said must still be empty at the
                    // end.
                    var said = Ui.AnswerDialogs((form, text) => false);
                    // A 31 pixel wide box, whose 24-bit rows are padded to 96 bytes.
                    using (Bitmap source = Samples(101, 60))
                    using (var levelled = (Bitmap)app.Form.AutoLevelOnImage(source, new Rectangle(10, 10, 31, 20), 0))
                    {
                        Assert.NotEqual(source.GetPixel(25, 20), levelled.GetPixel(25, 20));
                        Assert.Equal(source.GetPixel(41, 15), levelled.GetPixel(41, 15));
                    }
                    // A turned frame whose box starts left of and above the picture.
                    using (Bitmap source = Samples(101, 60))
                    using (var levelled = (Bitmap)app.Form.AutoLevelOnImage(source, new Rectangle(2, 2, 30, 20), 30))
                    {
                        // (17,12) is the box centre, (2+30/2, 2+20/2), which stays inside the box
                        // however it is turned.
                        Assert.NotEqual(source.GetPixel(17, 12), levelled.GetPixel(17, 12));
                    }
                    // An 8-bit grey picture.
                    using (var source = new Bitmap(greyFile))
                    {
                        Assert.Equal(PixelFormat.Format8bppIndexed, source.PixelFormat);
                        // Given the same 500 ppi as the 24-bit samples.
                        source.SetResolution(500, 500);
                        using (var levelled = (Bitmap)app.Form.AutoLevelOnImage(source, new Rectangle(10, 10, 31, 20), 0))
                        {
                            Assert.NotEqual(source.GetPixel(25, 20).R, levelled.GetPixel(25, 20).R);
                        }
                    }
                    Assert.Empty(said);
                });
            }
        }

        /// <summary>
        /// Each row of the raw is 92 bytes, while 30 RGB pixels fill only 90, so every row carries
        /// 2 padding bytes. The loaded pixels must still line up.
        /// </summary>
        [Fact]
        public void ARawWithPaddedRowsLoadsStraight()
        {
            string raw = Path.Combine(Ui.NewFolder("padded"), "padded.raw");
            var header = RawFile.Header(30, 20, true, 500);
            header.dwRowBytes = 92;
            byte[] rows = new byte[92 * 20];
            for (int y = 0; y < 20; y++)
            {
                for (int x = 0; x < 30; x++)
                {
                    // The first byte is expected back as red and the second as green. Their
                    // largest values, 29*8 = 232 and 19*12 = 228, both fit a byte.
                    rows[y * 92 + x * 3] = (byte)(x * 8);
                    rows[y * 92 + x * 3 + 1] = (byte)(y * 12);
                    rows[y * 92 + x * 3 + 2] = 100;
                }
            }
            RawFile.Write("plain product", raw, header, rows, 20);
            using (var app = new App())
            {
                Ui.Run(() =>
                {
                    // The hand-built header repeats the file's own figures: 24-bit depth, 92 row
                    // bytes and a 30×20 size.
                    var info = new SD_AlmedexRawImgHeader { dwHeaderSize = 608, wDepth = 24, wFormat = 1, dwRowBytes = 92, dwWidth = 30, dwHeight = 20, XResolution = 500, YResolution = 500 };
                    using (var image = (Bitmap)app.Form.AlmedexRawResized_IAPPIPRESIZE(raw, info, 96, 96, PixelFormat.Format24bppRgb))
                    {
                        // (29,19) is the last pixel, the one that lies after every row's padding.
                        Assert.Equal(Color.FromArgb(29 * 8, 19 * 12, 100), image.GetPixel(29, 19));
                        Assert.Equal(Color.FromArgb(5 * 8, 10 * 12, 100), image.GetPixel(5, 10));
                    }
                });
            }
        }

        /// <summary>
        /// setCropRect cuts the size to the image first, then pulls the origin back. In a 300×200
        /// image, (100,100,500,500) becomes 300×200 at 0,0. (250,80,150,150) keeps its size and
        /// moves to x = min(250, 300-150) = 150 and y = min(80, 200-150) = 50. Negative sizes
        /// become 0, and the origin is then clamped to 0.
        /// </summary>
        [Fact]
        public void CropRectanglesAreMovedAndCutIntoTheImage()
        {
            using (var app = new App())
            {
                var viewer = app.Field<DDPanBox.DDPanBox>("imageViewPicBox");
                var header = new SD_AlmedexRawImgHeader { dwWidth = 300, dwHeight = 200 };
                Assert.Equal(new Rectangle(0, 0, 300, 200), viewer.setCropRect(new Rectangle(100, 100, 500, 500), header));
                Assert.Equal(new Rectangle(150, 50, 150, 150), viewer.setCropRect(new Rectangle(250, 80, 150, 150), header));
                Assert.Equal(new Rectangle(0, 0, 0, 0), viewer.setCropRect(new Rectangle(-20, -5, -40, -40), header));
            }
        }
    }
}
