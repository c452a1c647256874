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
        private static App AppWithPictures(int count)
        {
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
            return Ui.Get<RectangleF>(app.Field<DDPanBox.DDPanBox>("imageViewPicBox"), "cropRect");
        }

        private static RectangleF Columns(App app, int item, int first)
        {
            return new RectangleF(int.Parse(app.Column(item, first)), int.Parse(app.Column(item, first + 1)), int.Parse(app.Column(item, first + 2)), int.Parse(app.Column(item, first + 3)));
        }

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

        [Fact]
        public void DeleteRemovesTheSelectedImagesRawFileAndThumbnail()
        {
            using (var app = AppWithPictures(2))
            {
                app.Select(0);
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
                    var centre = new Point((int)(frame.X + frame.Width / 2), (int)(frame.Y + frame.Height / 2));
                    Ui.Call(viewer, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, centre.X, centre.Y, 0));
                    Ui.Call(viewer, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, centre.X + 20, centre.Y + 10, 0));
                    Ui.Call(viewer, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, centre.X + 20, centre.Y + 10, 0));
                    Ui.Call(viewer, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, centre.X + 200, centre.Y + 10, 0));
                    Ui.Call(viewer, "OnMouseMove", new MouseEventArgs(MouseButtons.Right, 0, centre.X + 20, centre.Y + 190, 0));
                    Ui.Call(viewer, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, centre.X + 20, centre.Y + 190, 0));
                });
                RectangleF moved = Columns(app, 0, 66);
                Assert.True(moved.X > 100 && moved.Y > 100 && moved.Width == 500);
                float angle = float.Parse(app.Column(0, 70));
                Assert.InRange(angle, 80, 100);

                app.Select(1);
                app.Select(0);
                Assert.Equal(moved, Ui.Run(() => Frame(app)));
                Assert.Equal(angle, Ui.Run(() => Ui.Get<float>(viewer, "frameAngle")));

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
