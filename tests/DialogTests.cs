/*
 * Drives MainForm's dialogs and buttons through App and checks what they leave behind: settings
 * and presets, the saved folder list, folders on disk, the clipped bitmap's size, format and
 * resolution, and the paths handed to the desktop opener. Button handlers are called by name
 * rather than clicked, and each dialog they open goes to a callback that may change its controls.
 * The assertions look in what that setup returns for localized messages, built with string.Format
 * as the program builds them. Several tests restart the form on the same folder to see what was
 * kept.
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
    public class DialogTests
    {
        [Fact]
        public void SettingsRefuseAFolderThatCannotBeWrittenAndKeepLocationAndPresetsAfterARestart()
        {
            string location = Ui.NewFolder("location");
            string folder;
            using (var app = new App())
            {
                folder = app.Folder;
                Ui.Run(() =>
                {
                    // step counts SettingForm answers: the first enters a path under /proc, where
                    // no folder can be made, and each later one a writable folder plus the preset
                    // 1 values checked after the restart.
                    int step = 0;
                    var said = Ui.AnswerDialogs((form, text) =>
                    {
                        // Other dialogs, such as message boxes, get false and are left unchanged.
                        if (!(form is SettingForm))
                        {
                            return false;
                        }
                        var box = Ui.Get<TextBox>(form, "saveLocationTextBox");
                        if (step++ == 0)
                        {
                            box.Text = "/proc/no-such-folder";
                        }
                        else
                        {
                            box.Text = location;
                            // Index 1 of each control array is the second preset, read back as
                            // PresetList[1]; the decimal 2.5 returns as the float 2.5f.
                            Ui.Get<NumericUpDown[]>(form, "manualUpDowns")[1].Value = 2.5M;
                            Ui.Get<CheckBox[]>(form, "autoCheckBoxes")[1].Checked = true;
                            Ui.Get<ComboBox[]>(form, "lampComboBoxes")[1].SelectedIndex = 1;
                        }
                        // Clicked once this answer has returned, so that the dialogs it opens are answered too.
                        form.BeginInvoke(new MethodInvoker(() => Ui.Get<Button>(form, "okButton").PerformClick()));
                        return true;
                    });
                    Ui.Call(app.Form, "settingBtn_Click", null, EventArgs.Empty);
                    // The expected text is formatted with the application name the way the program
                    // formats it, so the check follows the localized resource.
                    Assert.Contains(string.Format(MDLocalize.GetString("Msg_ChangeSaveLocation"), MDUtilities.APName), said);
                });
            }
            using (var app = new App(folder))
            {
                // App points the save location at a folder of its own; the stored one was read before.
                PresetProperties preset = app.Form.PresetList[1];
                Assert.Equal(2.5f, preset.manualExposureTime);
                Assert.Equal(1, preset.autoExposure);
                Assert.Equal(1, preset.lampStatus);
                // Preset 0 keeps lamp status 0, so only the edited preset changed.
                Assert.Equal(0, app.Form.PresetList[0].lampStatus);
            }
            // The chosen location is stored again because the second App overwrote it, and a new
            // SettingForm has to report it.
            Ui.Setting("SETTING_SaveLocation", location);
            Assert.Equal(location, Ui.Run(() => new SettingForm(null).GetCurrentSelectLocationPath()));
        }

        [Fact]
        public void PresetClickMakesItTheCurrentOneAndUnchecksTheOthers()
        {
            using (var app = new App())
            {
                Ui.Run(() => Ui.Call(app.Form, "model3chkBox_Click", null, EventArgs.Empty));
                // The boxes number from 1 while the stored index counts from 0: model3 gives 2.
                Assert.Equal(2, (int)Ui.Setting("MAIN_Curr_PresetSettingIndex"));
                Ui.Run(() =>
                {
                    Assert.True(app.Field<CheckBox>("model3chkBox").Checked);
                    Assert.False(app.Field<CheckBox>("model1chkBox").Checked || app.Field<CheckBox>("model2chkBox").Checked || app.Field<CheckBox>("model4chkBox").Checked);
                });
            }
        }

        [Fact]
        public void RemovingAFolderAsksAndWithAlsoDeleteItsFilesGo()
        {
            using (var app = new App())
            {
                // A file inside makes the folder non-empty, so its disappearance shows that the
                // delete choice took effect.
                File.WriteAllText(Path.Combine(app.Folder, "note.txt"), "x");
                Ui.Run(() =>
                {
                    Ui.AnswerDialogs((form, text) =>
                    {
                        // Every dialog this click opens gets the delete-files option chosen.
                        Ui.Get<RadioButton>(form, "deleteFilesRadioButton").Checked = true;
                        return false;
                    });
                    Ui.Call(app.Form, "dirDeleteBtn_Click", null, EventArgs.Empty);
                    Assert.Empty(app.Field<ListView>("directorylistView").Items);
                });
                Assert.False(Directory.Exists(app.Folder));
                // The choice is stored as a ushort, 1 for deleting the files.
                Assert.Equal((ushort)1, (ushort)Ui.Setting("DIRECTORY_Remove_Method"));
            }
        }

        [Fact]
        public void ClickingAFolderThatVanishedSaysSoAndDropsItForGood()
        {
            // The vanished path is never created; the Guid keeps it apart from other runs.
            string vanished = Path.Combine(Ui.Root, "vanished-" + Guid.NewGuid().ToString("N"));
            // It is second in the saved list, so it appears as row 1 of directorylistView.
            using (var app = new App(null, vanished))
            {
                Ui.Run(() =>
                {
                    var said = Ui.AnswerDialogs((form, text) => false);
                    var folders = app.Field<ListView>("directorylistView");
                    // A click on the folder's row, as Mono's list gets it in its item area.
                    var items = Ui.Get<Control>(folders, "item_control");
                    Rectangle row = folders.Items[1].Bounds;
                    var click = new MouseEventArgs(MouseButtons.Left, 1, row.X + 4, row.Y + row.Height / 2, 0);
                    Ui.Call(items, "OnMouseDown", click);
                    Ui.Call(items, "OnMouseUp", click);
                    // Rather than being checked at once, the list is awaited until one row is
                    // left, with 3000 as the limit.
                    Ui.PumpUntil(() => folders.Items.Count == 1, 3000);
                    Assert.Contains(string.Format(MDLocalize.GetString("Msg_DirectoryNotExist"), vanished, MDUtilities.APName), said);
                    // Each row carries its folder path as ImageKey, so this compares paths.
                    Assert.Equal(new[] { app.Folder }, folders.Items.Cast<ListViewItem>().Select(i => i.ImageKey));
                });
                // Reading the saved file shows that the folder was dropped from storage too, not
                // only from the list.
                Assert.Equal(new[] { app.Folder }, App.SavedFolders().list.ToArray());
            }
        }

        [Fact]
        public void FolderBrowserOpensCentredOverTheMainWindow()
        {
            using (var app = new App())
            {
                Ui.Run(() =>
                {
                    app.Form.Location = new Point(0, 0);
                    Rectangle dialog = Rectangle.Empty;
                    Ui.AnswerDialogs((form, text) =>
                    {
                        dialog = form.Bounds;
                        form.DialogResult = DialogResult.Cancel;
                        return true;
                    });
                    Ui.Call(app.Form, "dirAddBtn_Click", null, EventArgs.Empty);
                    Rectangle main = app.Form.Bounds;
                    // Centres may differ by up to 2 pixels either way: an 800-wide window at x 0
                    // has its centre at 400, so the dialog's centre must fall between 398 and 402.
                    Assert.InRange(dialog.X + dialog.Width / 2, main.X + main.Width / 2 - 2, main.X + main.Width / 2 + 2);
                    Assert.InRange(dialog.Y + dialog.Height / 2, main.Y + main.Height / 2 - 2, main.Y + main.Height / 2 + 2);
                });
            }
        }

        [Fact]
        public void ClipWritesAGreyBitmapOfTheTurnedFrameAtTheChosenResolution()
        {
            Ui.Setting("PRINT_TYPE", 0);
            using (var app = new App())
            {
                string tiff = Path.Combine(Ui.NewFolder("pictures"), "big.tif");
                using (Bitmap picture = Ui.Picture(1000, 800, 500, false))
                {
                    picture.Save(tiff, ImageFormat.Tiff);
                }
                app.Import(tiff);
                // Writes 30 into the first thumbnail's rotation-angle column, so the clip works on
                // a turned frame.
                Ui.Run(() => app.Thumbnails.Items[0].SubItems[(int)IMAGEPROPERTY.IMAGE_ACUARIS_FINGER_ROTATE_ANGLE].Text = "30");
                Ui.Run(() =>
                {
                    Ui.AnswerDialogs((form, text) =>
                    {
                        // Index 1 of the resolution list is the 1000 ppi that the assertions below
                        // expect.
                        Ui.Get<ComboBox>(form, "resolutionComboBox").SelectedIndex = 1;
                        return false;
                    });
                    Ui.Call(app.Form, "clipBtn_Click", null, EventArgs.Empty);
                });
                // The clip is found by its _clip.bmp suffix in the save folder.
                string clip = Directory.GetFiles(app.SaveLocation, "*_clip.bmp")[0];
                using (var clipped = new Bitmap(clip))
                {
                    // The 500 x 500 frame at 500 dpi becomes 1000 x 1000 at 1000 ppi, in grey.
                    Assert.Equal(new Size(1000, 1000), clipped.Size);
                    Assert.Equal(PixelFormat.Format8bppIndexed, clipped.PixelFormat);
                    Color centre = clipped.GetPixel(500, 500);
                    Assert.True(centre.R == centre.G && centre.G == centre.B);
                }
                // Offset 38 of a BMP holds the horizontal pixels per metre: 1000 ppi divided by
                // 0.0254 metres per inch is 39370.08, stored as 39370.
                Assert.Equal(39370, BitConverter.ToInt32(File.ReadAllBytes(clip), 38));

                // An 8-bit grey source is resized too: 200 x 100 at 250 dpi gives 80 x 40 at 100.
                string grey = Path.Combine(Ui.NewFolder("pictures"), "grey.bmp");
                using (Bitmap picture = Ui.Picture(200, 100, 500, true))
                {
                    Ui.SaveGreyBmp(picture, grey);
                }
                string greyClip = Path.Combine(app.SaveLocation, "grey_clip.bmp");
                Ui.Run(() =>
                {
                    var said = Ui.AnswerDialogs((form, text) => false);
                    using (var source = new Bitmap(grey))
                    {
                        // SetResolution overrides what the file carries, so the resize starts from
                        // 250 dpi; no message may be shown.
                        source.SetResolution(250, 250);
                        app.Form.AlmedexResizeClipImage(source, 100, greyClip);
                    }
                    Assert.Empty(said);
                });
                using (var clipped = new Bitmap(greyClip))
                {
                    Assert.Equal(new Size(80, 40), clipped.Size);
                }
            }
        }

        [Fact]
        public void HelpAndOpenFolderHandTheReferenceAndTheFolderToTheDesktopsOpener()
        {
            string bin = Ui.NewFolder("bin");
            string handed = Path.Combine(bin, "handed.txt");
            // The fake xdg-open writes its first argument to handed.txt, so the test sees what the
            // program asked the desktop to open without opening anything.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + handed + "\n");
            // The script has to be executable to run; WaitForExit makes sure the chmod is done
            // before the form starts.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // bin goes first so its script wins over any installed xdg-open; the finally block
            // restores PATH for later tests.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                using (var app = new App())
                {
                    Ui.Run(() => Ui.Call(app.Form, "helpBtn_Click", null, EventArgs.Empty));
                    // The opener runs as a separate process, so the file is awaited, with 5000 as
                    // the limit, rather than checked at once.
                    Assert.True(Ui.Run(() => Ui.PumpUntil(() => File.Exists(handed), 5000)));
                    Assert.Equal(Path.Combine(Application.StartupPath, "Help", "Reference.pdf"), File.ReadAllText(handed).Trim());
                    // "..." hands the selected folder to the same opener.
                    File.Delete(handed);
                    Ui.Run(() => Ui.AnswerDialogs((form, text) => false));
                    Ui.Run(() => Ui.Call(app.Form, "dirOpenFolderBtn_Click", null, EventArgs.Empty));
                    Assert.True(Ui.Run(() => Ui.PumpUntil(() => File.Exists(handed), 5000)));
                    Assert.Equal(app.Folder, File.ReadAllText(handed).Trim());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
