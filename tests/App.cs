/*
 * Starts one MainForm per test on its own storage and save folders. Before the form is built, the
 * constructor writes the folder list the program loads, a BinaryFormatter-serialized
 * DirectoryBucket in the user's application data, and stores the save location setting. The other
 * members reach the form's private fields and methods through the names they pass, such as
 * thumbnailView and ImportImage. Dispose closes the form together with its hidden message window.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using zeus;

namespace MiFP.Tests
{
    /// <summary>Starts MainForm as the program does, on a storage folder and save location of its own.</summary>
    sealed class App : IDisposable
    {
        public readonly MainForm Form;
        public readonly string Folder;
        public readonly string SaveLocation;

        public App(string folder = null, params string[] otherFolders)
        {
            Folder = folder ?? Ui.NewFolder("folder");
            SaveLocation = Ui.NewFolder("save");
            // File.Create cannot make the parent folder, so it is created first.
            Directory.CreateDirectory(Path.GetDirectoryName(FoldersFile));
            // File.Create truncates, so each App replaces any list an earlier test left: Folder
            // comes first and is current, and the extra folders follow in order, so the first one
            // sits at index 1.
            using (Stream stream = File.Create(FoldersFile))
            {
                var list = new ArrayList { Folder };
                list.AddRange(otherFolders);
                new BinaryFormatter().Serialize(stream, new DirectoryBucket { list = list, currentPath = Folder });
            }
            Ui.Setting("SETTING_SaveLocation", SaveLocation);
            Form = Ui.Run(() =>
            {
                var form = new MainForm();
                form.Show();
                Application.DoEvents();
                return form;
            });
        }

        private static string FoldersFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Torviza", "MiFP_Directory.dat"); }
        }

        /// <summary>The folder list the program saved.</summary>
        public static DirectoryBucket SavedFolders()
        {
            using (Stream stream = File.OpenRead(FoldersFile))
            {
                return (DirectoryBucket)new BinaryFormatter().Deserialize(stream);
            }
        }

        public ListView Thumbnails { get { return Ui.Get<ListView>(Form, "thumbnailView"); } }

        public T Field<T>(string name) { return Ui.Get<T>(Form, name); }

        /// <summary>Imports files as the Open button does after its dialog.</summary>
        public void Import(params string[] files)
        {
            Ui.Run(() =>
            {
                int count = 0;
                foreach (string file in files)
                {
                    Ui.Call(Form, "ImportImage", count, file, files.Length, null);
                }
            });
        }

        public void Select(int index)
        {
            Ui.Run(() =>
            {
                // Clearing first leaves the given item as the only selection.
                Thumbnails.SelectedItems.Clear();
                Thumbnails.Items[index].Selected = true;
                Application.DoEvents();
            });
        }

        public string Column(int item, int column)
        {
            return Ui.Run(() => Thumbnails.Items[item].SubItems[column].Text);
        }

        public void Dispose()
        {
            Ui.Run(() =>
            {
                Ui.StopAnswering();
                Form.Close();
                // The hidden window that scans are posted to goes too, so that the next MainForm's is found.
                Ui.Get<Form>(Form, "receiveMessage").Dispose();
                Form.Dispose();
            });
        }
    }
}
