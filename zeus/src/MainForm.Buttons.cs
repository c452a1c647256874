/*
 * Swaps pressed and released background images on the form's image buttons and model check boxes
 * as the mouse goes down, up, leaves or moves, and enables or disables the main UI as a whole. It
 * also writes and reads a small dat file that marks an image as coming from the scanner.
 * WriteDatForScannedImage stores the raw image header together with fixed company and application
 * tags, and ReadDatToConfirmIfImageIsFromScanner later checks such a file against the form's
 * current stAlmedexRawImgHeader field. Both methods share one layout, a length prefix followed by
 * a BinaryFormatter payload of SD_ScannedSaveBitmapDat, so any change to that struct or prefix
 * must be made in both. Dispose releases the designer components.
 */
namespace zeus
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Drawing.Imaging;
    using NTwain;
    using NTwain.Data;
    using System.Text;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;

    public partial class MainForm : Form
    {
        /// <summary>
        /// Limits what a dat payload may deserialize into, allowing the single type
        /// SD_ScannedSaveBitmapDat.
        /// </summary>
        private sealed class ScannedDatBinder : SerializationBinder
        {
            /// <summary>
            /// Only the full type name is compared and assemblyName is ignored, so a payload naming
            /// the same namespace and type from another assembly still binds to the local type.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(SD_ScannedSaveBitmapDat).FullName)
                {
                    return typeof(SD_ScannedSaveBitmapDat);
                }
                // Any other type name aborts Deserialize with this exception, which propagates out
                // of ReadDatToConfirmIfImageIsFromScanner because that method has no catch.
                throw new SerializationException("Unexpected type in dat file: " + typeName);
            }
        }

        /// <summary>
        /// MouseLeave and MouseUp both derive the image from Checked, so the pressed look stays
        /// only while the box is checked.
        /// </summary>
        private void model3chkBox_MouseLeave(object sender, EventArgs e)
        {
            if (this.model3chkBox.Checked)
            {
                this.model3chkBox.BackgroundImage = global::zeus.Properties.Resources.M3_down;
            }
            else
            {
                this.model3chkBox.BackgroundImage = global::zeus.Properties.Resources.M3;
            }
        }

        private void model3chkBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.model3chkBox.Checked)
            {
                this.model3chkBox.BackgroundImage = global::zeus.Properties.Resources.M3_down;
            }
            else
            {
                this.model3chkBox.BackgroundImage = global::zeus.Properties.Resources.M3;
            }
        }

        /// <summary>
        /// The model 4 box sets its image from Checked on CheckedChanged, MouseLeave and MouseMove,
        /// while MouseDown shows the pressed image at once, before the check state changes.
        /// </summary>
        private void model4chkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.model4chkBox.Checked)
            {
                this.model4chkBox.BackgroundImage = global::zeus.Properties.Resources.M4_down;
            }
            else
            {
                this.model4chkBox.BackgroundImage = global::zeus.Properties.Resources.M4;
            }
        }

        private void model4chkBox_MouseDown(object sender, MouseEventArgs e)
        {
            this.model4chkBox.BackgroundImage = global::zeus.Properties.Resources.M4_down;
        }

        private void model4chkBox_MouseLeave(object sender, EventArgs e)
        {
            if (this.model4chkBox.Checked)
            {
                this.model4chkBox.BackgroundImage = global::zeus.Properties.Resources.M4_down;
            }
            else
            {
                this.model4chkBox.BackgroundImage = global::zeus.Properties.Resources.M4;
            }
        }

        /// <summary>
        /// Runs on every mouse move over the box, so the image set by MouseDown is replaced by the
        /// checked-state image as soon as the pointer moves.
        /// </summary>
        private void model4chkBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.model4chkBox.Checked)
            {
                this.model4chkBox.BackgroundImage = global::zeus.Properties.Resources.M4_down;
            }
            else
            {
                this.model4chkBox.BackgroundImage = global::zeus.Properties.Resources.M4;
            }
        }

        /// <summary>
        /// Each plain button below follows one pattern: MouseDown shows the _down image, and both
        /// MouseUp and MouseLeave restore the normal one, so dragging the pointer off a held button
        /// drops the pressed look.
        /// </summary>
        private void helpBtn_MouseDown(object sender, MouseEventArgs e)
        {
            this.helpBtn.BackgroundImage = global::zeus.Properties.Resources.Help_down;
        }

        private void helpBtn_MouseLeave(object sender, EventArgs e)
        {
            this.helpBtn.BackgroundImage = global::zeus.Properties.Resources.Help;
        }

        private void helpBtn_MouseUp(object sender, MouseEventArgs e)
        {
            this.helpBtn.BackgroundImage = global::zeus.Properties.Resources.Help;
        }

        private void settingBtn_MouseDown(object sender, MouseEventArgs e)
        {
            this.settingBtn.BackgroundImage = global::zeus.Properties.Resources.SettingsNew_down;
        }

        private void settingBtn_MouseLeave(object sender, EventArgs e)
        {
            this.settingBtn.BackgroundImage = global::zeus.Properties.Resources.SettingsNew;
        }

        private void settingBtn_MouseUp(object sender, MouseEventArgs e)
        {
            this.settingBtn.BackgroundImage = global::zeus.Properties.Resources.SettingsNew;
        }

        private void importBtn_MouseDown(object sender, MouseEventArgs e)
        {
            this.importBtn.BackgroundImage = global::zeus.Properties.Resources.Open_down;
        }

        private void importBtn_MouseLeave(object sender, EventArgs e)
        {
            this.importBtn.BackgroundImage = global::zeus.Properties.Resources.Open;
        }

        private void importBtn_MouseUp(object sender, MouseEventArgs e)
        {
            this.importBtn.BackgroundImage = global::zeus.Properties.Resources.Open;
        }

        private void saveasBtn_MouseDown(object sender, MouseEventArgs e)
        {
            this.saveasBtn.BackgroundImage = global::zeus.Properties.Resources.Save_down;
        }

        private void saveasBtn_MouseLeave(object sender, EventArgs e)
        {
            this.saveasBtn.BackgroundImage = global::zeus.Properties.Resources.Save;
        }

        private void saveasBtn_MouseUp(object sender, MouseEventArgs e)
        {
            this.saveasBtn.BackgroundImage = global::zeus.Properties.Resources.Save;
        }

        private void deleteBtn_MouseDown(object sender, MouseEventArgs e)
        {
            this.deleteBtn.BackgroundImage = global::zeus.Properties.Resources.Delete_down;
        }

        private void deleteBtn_MouseLeave(object sender, EventArgs e)
        {
            this.deleteBtn.BackgroundImage = global::zeus.Properties.Resources.Delete;
        }

        private void deleteBtn_MouseUp(object sender, MouseEventArgs e)
        {
            this.deleteBtn.BackgroundImage = global::zeus.Properties.Resources.Delete;
        }

        private void prevBtn_MouseDown(object sender, MouseEventArgs e)
        {
            this.prevBtn.BackgroundImage = global::zeus.Properties.Resources.Previous_down;
        }

        private void prevBtn_MouseLeave(object sender, EventArgs e)
        {
            this.prevBtn.BackgroundImage = global::zeus.Properties.Resources.Previous;
        }

        private void prevBtn_MouseUp(object sender, MouseEventArgs e)
        {
            this.prevBtn.BackgroundImage = global::zeus.Properties.Resources.Previous;
        }

        private void nextBtn_MouseDown(object sender, MouseEventArgs e)
        {
            this.nextBtn.BackgroundImage = global::zeus.Properties.Resources.Next_down;
        }

        private void nextBtn_MouseLeave(object sender, EventArgs e)
        {
            this.nextBtn.BackgroundImage = global::zeus.Properties.Resources.Next;
        }

        private void nextBtn_MouseUp(object sender, MouseEventArgs e)
        {
            this.nextBtn.BackgroundImage = global::zeus.Properties.Resources.Next;
        }

        /// <summary>
        /// Disables the two layout panels and hides the title-bar control box together, so the user
        /// can neither use those controls nor close the form through that box until this is called
        /// again with true.
        /// </summary>
        private void EnableMainFormUI(bool isEnable)
        {
            this.tableLayoutPanel5.Enabled = isEnable;
            this.toptableLayoutPanel.Enabled = isEnable;
            this.ControlBox = isEnable;
        }

        /// <summary>
        /// Appends the total job count to the label's existing text, e.g. text "Job " with 3 jobs
        /// becomes "Job 3"; exactly one job hides the label instead, and zero still appends "0".
        /// </summary>
        private void UpdateJobNumLabel()
        {
            if (Ini.nTotalScanJobs != 1)
            {
                this.jobnumlabel.Text += Convert.ToString(Ini.nTotalScanJobs);
            }
            else
            {
                this.jobnumlabel.Hide();
            }
        }

        /// <summary>
        /// Builds the dat record for a scanned image: version 1.1, the company and application
        /// tags, and the image geometry copied from the given header.
        /// </summary>
        private void WriteDatForScannedImage(string datfileName, SD_AlmedexRawImgHeader st_AlmedexRawImgHeader)
        {
            SD_ScannedSaveBitmapDat datInfo = new SD_ScannedSaveBitmapDat();

            datInfo.nVerMajor = 1;
            datInfo.nVerMinor = 1;

            // Each tag goes into a fixed 64-byte array, zero-padded after the copied ASCII bytes;
            // the copy length is the string's length, so a tag longer than 64 characters would
            // make Array.Copy throw.
            string strTmp = "Torviza";
            ASCIIEncoding ascii = new ASCIIEncoding();
            datInfo.szCompany = new byte[64];
            byte[] aNameTemp = ascii.GetBytes(strTmp);
            Array.Copy(aNameTemp, 0, datInfo.szCompany, 0, strTmp.Length);

            strTmp = "MiFP";
            datInfo.szAPName = new byte[64];
            byte[] bNameTemp = ascii.GetBytes(strTmp);
            Array.Copy(bNameTemp, 0, datInfo.szAPName, 0, strTmp.Length);

            // Geometry fields are copied unchanged; the reader compares most of them field by
            // field against its current header.
            datInfo.wDepth = st_AlmedexRawImgHeader.wDepth;
            datInfo.wFormat = st_AlmedexRawImgHeader.wFormat;
            datInfo.dwRowBytes = st_AlmedexRawImgHeader.dwRowBytes;
            datInfo.dwWidth = st_AlmedexRawImgHeader.dwWidth;
            datInfo.dwHeight = st_AlmedexRawImgHeader.dwHeight;
            datInfo.XResolution = st_AlmedexRawImgHeader.XResolution;
            datInfo.YResolution = st_AlmedexRawImgHeader.YResolution;

            // The record is serialized into memory first so its byte length is known before
            // anything is written, since the file starts with that length.
            System.IO.Stream memoryStream = new System.IO.MemoryStream();
            BinaryFormatter serializer = new BinaryFormatter();

            serializer.Serialize(memoryStream, datInfo);

            byte[] msgBytes = new byte[memoryStream.Length];
            memoryStream.Seek(0, SeekOrigin.Begin);
            int bytesAvailable = memoryStream.Read(msgBytes, 0, msgBytes.Length);
            memoryStream.Close();
            memoryStream = null;

            // The old file is removed first because OpenOrCreate on an existing file would write
            // over it in place and leave stale trailing bytes from a longer previous record.
            if (File.Exists(datfileName))
            {
                File.Delete(datfileName);
            }

            System.IO.FileStream fileStream = new System.IO.FileStream(datfileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            if (fileStream != null)
            {
                // The length prefix is written first; the reader takes the first sizeof(int) bytes
                // of the file back as this count.
                Byte[] buflen = MDUtilities.GetBytes(bytesAvailable);

                fileStream.Seek(0, SeekOrigin.Begin);
                fileStream.Write(buflen, 0, buflen.Length);

                // The payload starts right after the prefix, with no padding between them.
                fileStream.Seek(0, SeekOrigin.Current);
                fileStream.Write(msgBytes, 0, bytesAvailable);

                fileStream.Close();
            }
        }

        /// <summary>
        /// The dat file is matched against the current stAlmedexRawImgHeader. A missing file, a bad
        /// length or any mismatch returns false.
        /// </summary>
        private bool ReadDatToConfirmIfImageIsFromScanner(string datfileName)
        {
            bool isFromScanner = false;
            SD_ScannedSaveBitmapDat datInfo = new SD_ScannedSaveBitmapDat();
            // A missing file skips all reading and returns false.
            if (File.Exists(datfileName))
            {
                System.IO.FileStream fileStream = new System.IO.FileStream(datfileName, FileMode.Open);
                // The stream is closed however the read ends, a throwing Deserialize included.
                using (fileStream)
                if (fileStream != null)
                {
                    //read head
                    uint iHeadSize = Convert.ToUInt32(Marshal.SizeOf(typeof(int)));
                    byte[] headByte = new byte[iHeadSize];
                    // The prefix bytes are copied into unmanaged memory and marshalled back as an
                    // int, which reads them in the machine's native byte order; the buffer is
                    // freed straight after.
                    IntPtr headPtr = Marshal.AllocHGlobal((int)iHeadSize);

                    fileStream.Seek(0, SeekOrigin.Begin);
                    fileStream.Read(headByte, 0, headByte.Length);
                    Marshal.Copy(headByte, 0, headPtr, (int)iHeadSize);
                    int structBytesNum = (int)Marshal.PtrToStructure(headPtr, typeof(int));
                    Marshal.FreeHGlobal(headPtr);
                    headPtr = System.IntPtr.Zero;

                    // After the prefix read Position is 4, so a 200-byte file accepts counts from
                    // 0 to 196, while 197 or any negative count returns false before the payload
                    // buffer is allocated.
                    if (structBytesNum < 0 || structBytesNum > fileStream.Length - fileStream.Position)
                    {
                        fileStream.Close();
                        return isFromScanner;
                    }

                    //get struct
                    byte[] structByte = new byte[structBytesNum];
                    fileStream.Read(structByte, 0, structByte.Length);

                    BinaryFormatter formatter = new BinaryFormatter();
                    // The binder is set before Deserialize so the payload can only bind to
                    // SD_ScannedSaveBitmapDat.
                    formatter.Binder = new ScannedDatBinder();
                    Stream stream = new MemoryStream(structByte);
                    datInfo = (SD_ScannedSaveBitmapDat)formatter.Deserialize(stream);
                    stream.Close();

                    // A match needs the company tag plus depth, format, row bytes, width and both
                    // resolutions to equal the current header; if any of them differs, the result
                    // stays false.
                    if (string.Compare(System.Text.Encoding.UTF8.GetString(datInfo.szCompany, 0, datInfo.szCompany.Length), "Torviza") == 0
                        && datInfo.wDepth == stAlmedexRawImgHeader.wDepth
                        && datInfo.wFormat == stAlmedexRawImgHeader.wFormat
                        && datInfo.dwRowBytes == stAlmedexRawImgHeader.dwRowBytes
                        && datInfo.dwWidth == stAlmedexRawImgHeader.dwWidth
                        && datInfo.XResolution == stAlmedexRawImgHeader.XResolution
                        && datInfo.YResolution == stAlmedexRawImgHeader.YResolution)
                    {
                        // Version 1.0 records pass on the company and geometry match alone; any
                        // other version, including the 1.1 that WriteDatForScannedImage writes,
                        // must also carry the matching application tag.
                        if (datInfo.nVerMajor == 1 && datInfo.nVerMinor == 0)
                        {
                            isFromScanner = true;
                        }
                        else if (string.Compare(System.Text.Encoding.UTF8.GetString(datInfo.szAPName, 0, datInfo.szAPName.Length), "MiFP") == 0)
                        {
                            isFromScanner = true;
                        }
                    }
                }
                fileStream.Close();
            }
            return isFromScanner;
        }

        /// <summary>
        /// Designer components are disposed only on an explicit dispose, not on the finalizer path,
        /// and then Form releases the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
