/*
 * Drives whole scans through MainForm's own handlers on the UI thread. A TIFF written here is
 * named in MIFP_SCANNER_GLASS for the scan to read, a preset is chosen, Scan is clicked, and
 * messages are pumped until the window is enabled again. The tests then check the raw file,
 * bitmap, .dat file and thumbnails the scan left behind, the messages shown when a scan fails, and
 * that Escape ends a scan. The scan-job count and the environment variable are reset around each
 * test so that no test inherits them from another.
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
    public class ScanTests : IDisposable
    {
        public ScanTests()
        {
            // One test raises the job count to 2, so every test starts from 1.
            Ini.nTotalScanJobs = 1;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MIFP_SCANNER_GLASS", null);
            Ini.nTotalScanJobs = 1;
        }

        /// <summary>Puts a dark picture (samples 16..64 of 255) on the stand-in scanner's glass.</summary>
        private static string Glass(int width, int height)
        {
            string path = Path.Combine(Ui.NewFolder("glass"), "glass.tif");
            // With scale 0.25, point (350, 250) of a 400 × 300 picture gets 600 × 255 / 700 × 0.25
            // ≈ 54.
            using (Bitmap picture = Ui.Picture(width, height, 500, true, 0.25))
            {
                picture.Save(path, ImageFormat.Tiff);
            }
            Environment.SetEnvironmentVariable("MIFP_SCANNER_GLASS", path);
            return path;
        }

        /// <summary>Clicks preset M(index+1), set to measure the exposure or to keep the scanner's.</summary>
        private static void UsePreset(App app, int index, bool autoExposure)
        {
            Ui.Run(() =>
            {
                // The preset is read out, edited and stored back before its checkbox handler runs,
                // so the handler sees the new exposure mode. Index 0 calls model1chkBox_Click.
                PresetProperties preset = app.Form.PresetList[index];
                preset.autoExposure = (ushort)(autoExposure ? 1 : 0);
                preset.manualExposureTime = 1.0f;
                app.Form.PresetList[index] = preset;
                Ui.Call(app.Form, "model" + (index + 1) + "chkBox_Click", null, EventArgs.Empty);
            });
        }

        private static bool WindowWorks(App app)
        {
            // A running scan disables both panels, so both being enabled marks the scan as over.
            return app.Field<TableLayoutPanel>("tableLayoutPanel5").Enabled && app.Field<TableLayoutPanel>("toptableLayoutPanel").Enabled;
        }

        /// <summary>Clicks Scan and pumps until the window works again; returns what the program said.</summary>
        private static System.Collections.Generic.List<string> Scan(App app, Func<Form, string, bool> answer = null)
        {
            return Ui.Run(() =>
            {
                // When no answer is given, every dialog is closed with OK.
                var said = Ui.AnswerDialogs(answer ?? ((form, text) => false));
                Ui.Call(app.Form, "scanButton_Click", null, EventArgs.Empty);
                // The click handler returns with the scan still running, so the window must
                // already be disabled at this point.
                Assert.False(WindowWorks(app));
                Assert.True(Ui.PumpUntil(() => WindowWorks(app)));
                // After the window comes back, 300 ms more of pumping lets late dialogs be
                // recorded before answering stops.
                Ui.PumpUntil(() => false, 300);
                Ui.StopAnswering();
                return said;
            });
        }

        private static double Mean(byte[] raw, int from, int length)
        {
            // Averages length bytes starting at offset from, each read as an unsigned value.
            return raw.Skip(from).Take(length).Average(b => (double)b);
        }

        [Fact]
        public void AutoExposureScanGivesABrighterImageWithRulersAThumbnailAndABitmapWithItsDat()
        {
            Glass(400, 300);
            using (var app = new App())
            {
                UsePreset(app, 0, true);
                var said = Scan(app);
                Assert.Empty(said);
                Assert.Equal(1, Ui.Run(() => app.Thumbnails.Items.Count));
                Assert.Equal("1", app.Column(0, (int)IMAGEPROPERTY.IMAGE_FROM_SCANNER));

                string raw = Directory.GetFiles(app.Folder, "*.raw").Single();
                byte[] bytes = File.ReadAllBytes(raw);
                var header = RawFile.ReadHeader(raw);
                Assert.Equal(400u, header.dwWidth);
                Assert.Equal(500u, header.XResolution);
                // Offsets below are 608 + row × rowBytes + column × 3, since a colour pixel takes
                // 3 bytes. Row 150, column 100 is the start of the averaged run.
                int rowBytes = (int)header.dwRowBytes;
                // Inside the ruler band (0.5 cm = 98 px at 500 dpi) the image was stretched from 16..64.
                Assert.True(Mean(bytes, 608 + 150 * rowBytes + 100 * 3, 200 * 3) > 2 * 40);
                // The band along the top is white paper with black ticks.
                byte[] top = bytes.Skip(608 + 60 * rowBytes).Take(rowBytes).ToArray();
                Assert.Contains((byte)255, top);
                // Row 2 lies in the top band and must hold at least one black tick.
                Assert.Contains((byte)0, bytes.Skip(608 + 2 * rowBytes).Take(rowBytes));

                string bmp = Directory.GetFiles(app.SaveLocation, "*.bmp").Single();
                Assert.True(File.Exists(Path.ChangeExtension(bmp, ".dat")));
                using (var saved = new Bitmap(bmp))
                {
                    // The saved bitmap has the glass picture's own size.
                    Assert.Equal(new Size(400, 300), saved.Size);
                }
                // The bitmap and its .dat come back in as a scanned image.
                app.Import(bmp);
                // The imported image is the second row, and it too is marked as coming from the
                // scanner.
                Assert.Equal("1", app.Column(1, (int)IMAGEPROPERTY.IMAGE_FROM_SCANNER));
            }
        }

        [Fact]
        public void TwoScanJobsGiveTwoImages()
        {
            Glass(200, 150);
            using (var app = new App())
            {
                UsePreset(app, 1, false);
                // This is set after the preset and before the click, so the one click runs two
                // jobs.
                Ini.nTotalScanJobs = 2;
                // Two scans in one second ask before a bitmap is replaced; Cancel keeps both.
                Scan(app, (form, text) => { form.DialogResult = DialogResult.Cancel; return true; });
                Assert.Equal(2, Ui.Run(() => app.Thumbnails.Items.Count));
                // Each job leaves its own raw file and its own bitmap.
                Assert.Equal(2, Directory.GetFiles(app.Folder, "*.raw").Length);
                Assert.Equal(2, Directory.GetFiles(app.SaveLocation, "*.bmp").Length);
            }
        }

        [Fact]
        public void ScanWithNothingOnTheGlassSaysSoAndGivesTheWindowBack()
        {
            Environment.SetEnvironmentVariable("MIFP_SCANNER_GLASS", null);
            using (var app = new App())
            {
                UsePreset(app, 0, true);
                // With no glass file, the auto-exposure preset fails at the exposure measurement,
                // and the manual preset fails when the scan looks for the file.
                Assert.Contains(MDLocalize.GetString("Msg_MeasureExpTimeFail"), Scan(app));
                UsePreset(app, 1, false);
                Assert.Contains("SetupTwain - filepath not exist!", Scan(app));
                // A picture one row high leaves no room for the ruler.
                Glass(200, 1);
                Assert.Contains("SetupTwain - drawRulerOnWholeImage failed!", Scan(app));
                Environment.SetEnvironmentVariable("MIFP_SCANNER_GLASS", null);
                // A scanner that was found but could not be opened is told as a missing one.
                Ui.Run(() => Ui.Get<NTwain.TwainSession>(app.Form, "_twain").CurrentSource.Close());
                // The answering is armed in one Run and the click is sent in another. The
                // handler's message box runs a modal loop in which the timer answers it, so the
                // text is already in said when the click returns.
                var said = Ui.Run(() => Ui.AnswerDialogs((form, text) => false));
                Ui.Run(() => Ui.Call(app.Form, "scanButton_Click", null, EventArgs.Empty));
                Assert.Contains(string.Format(MDLocalize.GetString("Msg_DIInstalled"), MDUtilities.APName), said);
                // This failure gives the window back at once, with no thumbnail and nothing saved.
                Assert.True(Ui.Run(() => WindowWorks(app)));
                Assert.Equal(0, Ui.Run(() => app.Thumbnails.Items.Count));
                Assert.Empty(Directory.GetFiles(app.SaveLocation));
            }
        }

        [Fact]
        public void EscapeStopsTheScanAndNoFurtherPassStarts()
        {
            // A large picture keeps the scan running long enough to press Escape during it.
            Glass(1500, 3000);
            using (var app = new App())
            {
                UsePreset(app, 1, false);
                var viewer = app.Field<DDPanBox.DDPanBox>("imageViewPicBox");
                Ui.Run(() =>
                {
                    var said = Ui.AnswerDialogs((form, text) => false);
                    Ui.Call(app.Form, "scanButton_Click", null, EventArgs.Empty);
                    // The viewer's private gradualRow grows as rows arrive, so a value above zero
                    // means the scan is under way.
                    Assert.True(Ui.PumpUntil(() => Ui.Get<int>(viewer, "gradualRow") > 0));
                    // Escape reaches the form's own KeyDown handler, as a key press would.
                    Ui.Call(app.Form, "MainForm_KeyDown", app.Form, new KeyEventArgs(Keys.Escape));
                    // The window comes back once the scanner has stopped, not before.
                    Assert.False(WindowWorks(app));
                    Assert.True(Ui.PumpUntil(() => WindowWorks(app)));
                    // The window is still enabled after one more second, which shows no further
                    // pass began, since a new pass would disable it again.
                    Ui.PumpUntil(() => false, 1000);
                    Assert.True(WindowWorks(app));
                });
                Assert.Equal(0, Ui.Run(() => app.Thumbnails.Items.Count));
                // A stopped scan leaves neither a thumbnail nor a saved file.
                Assert.Empty(Directory.GetFiles(app.SaveLocation));
            }
        }
    }
}
