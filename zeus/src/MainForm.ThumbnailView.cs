/*
 * Drives the main form's thumbnail strip and the large image view beside it. Selecting exactly one
 * thumbnail loads that item's raw file into imageViewPicBox with the DPI, rotation, fit flag and
 * crop rectangle stored as text in the item's subitems, and redraws its thumbnail. Any other
 * selection count resets the view. Thumbnails are built by GetThumbNail from entries of
 * original_thumbnailArrayList. That list is indexed by ImageList key position when updating and by
 * ListView position when deleting, so it, thumbnailImageList and thumbnailView must stay in the
 * same order. The file also maps filter IDs and setting-file versions from older settings, adds
 * About to the system menu and handles its commands, and scales sizes to fit a maximum side.
 */
using System;
using System.IO;
using System.Data;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Text;
using Point = System.Drawing.Point;
using ImageView;
using NTwain;
using NTwain.Data;

namespace zeus
{
    public partial class MainForm : Form
    {
        //Thumbnailview
        #region Thumbnail view
        /// <summary>
        /// Thumbnailview ItemSelectionChanged
        /// </summary>
        private void thumbnailView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            Log.Write("thumbnailView_ItemSelectionChanged Start");
            
            // The wait cursor is reset both in the catch block and after it, so it is restored on
            // the handled error path too; exceptions other than TwainException, such as a
            // FormatException from the parse calls below, leave this method without resetting it.
            this.Cursor = Cursors.WaitCursor;

            // startform is only non-null while the start form exists; it then shows a progress
            // message while the preview is rebuilt.
            if (startform != null)
            {
                startform.updatestring(MDLocalize.GetString("Msg_StartForm_UpdatePreviewImage"));
            }

            try
            {
                //2013.10.10 Crop Area Initialize
                rectCropArea.X = rectCropArea.Y = rectCropArea.Width = rectCropArea.Height = 0;

                // Only a single selection is previewed; zero or several selected items fall
                // through to the reset branch below.
                if (thumbnailView.SelectedItems.Count == 1)
                {
                    //for keep the key after closing the application
                    Properties.Settings.Default.MAIN_SelectedImageKey = thumbnailView.SelectedItems[0].ImageKey;

                    // The horizontal crop offset is only stored for PRINT_TYPE_1, so for other
                    // print types imagechanged receives 0.
                    float Crop_x = 0;

                    if (Properties.Settings.Default.PRINT_TYPE == (int)PRINT_TYPES.PRINT_TYPE_1)
                    {
                        Crop_x = float.Parse(thumbnailView.SelectedItems[0].SubItems[(int)LIST_ITEM_INDEX.CROP_OFFSET_X].Text);
                    }

                    //ImageView Init
                    if (imageViewPicBox.imagechanged(getrawfilename(thumbnailView.SelectedItems[0]), Convert.ToSingle(thumbnailView.SelectedItems[0].SubItems[(int)LIST_ITEM_INDEX.DPI].Text), Convert.ToInt32(thumbnailView.SelectedItems[0].SubItems[(int)LIST_ITEM_INDEX.ROTATE].Text), thumbnailView.SelectedItems[0].SubItems[(int)LIST_ITEM_INDEX.FITIMAGE_APPLIED].Text == "1",
                        Crop_x, Properties.Settings.Default.PRINT_TYPE))
                    {
                        // With the count checked as 1 above, this loop and the Selected test run
                        // for exactly that one item.
                        foreach (ListViewItem eachItem in thumbnailView.SelectedItems)
                        {   
                            if (eachItem.Selected == true)
                            {
                                //thumbnailimagelist의 이미지 업데이트
                                thumbnailImageList.Images[thumbnailImageList.Images.IndexOfKey(eachItem.ImageKey)] 
                                        = GetThumbNail((Bitmap)IPProcessingEX(eachItem, (Image)original_thumbnailArrayList[thumbnailImageList.Images.IndexOfKey(eachItem.ImageKey)], true, true)
                                                            , thumbNailSize, thumbNailSize, thumbBorderColor
                                                            , int.Parse(eachItem.SubItems[(int)LIST_ITEM_INDEX.REAL_WIDTH].Text)
                                                            , int.Parse(eachItem.SubItems[(int)LIST_ITEM_INDEX.REAL_HEIGHT].Text)
                                                            , int.Parse(eachItem.SubItems[(int)LIST_ITEM_INDEX.ROTATE].Text));

                                // The crop rectangle comes from a different set of columns per
                                // print type: CROP_* for PRINT_TYPE_1, DPI200_CROP_* otherwise;
                                // both are parsed as integers and converted from drawing to paint
                                // coordinates by the view.
                                if (Properties.Settings.Default.PRINT_TYPE == (int)PRINT_TYPES.PRINT_TYPE_1)
                                {
                                    imageViewPicBox.convertCropRectFromDraw2Paint(new Rectangle(Convert.ToInt32(eachItem.SubItems[(int)LIST_ITEM_INDEX.CROP_X].Text),
                                                                                                Convert.ToInt32(eachItem.SubItems[(int)LIST_ITEM_INDEX.CROP_Y].Text),
                                                                                                Convert.ToInt32(eachItem.SubItems[(int)LIST_ITEM_INDEX.CROP_WIDTH].Text),
                                                                                                Convert.ToInt32(eachItem.SubItems[(int)LIST_ITEM_INDEX.CROP_HEIGHT].Text)
                                                                                                ));
                                }
                                else
                                {
                                    imageViewPicBox.convertCropRectFromDraw2Paint(new Rectangle(Convert.ToInt32(eachItem.SubItems[(int)LIST_ITEM_INDEX.DPI200_CROP_X].Text),
                                                                                                Convert.ToInt32(eachItem.SubItems[(int)LIST_ITEM_INDEX.DPI200_CROP_Y].Text),
                                                                                                Convert.ToInt32(eachItem.SubItems[(int)LIST_ITEM_INDEX.DPI200_CROP_WIDTH].Text),
                                                                                                Convert.ToInt32(eachItem.SubItems[(int)LIST_ITEM_INDEX.DPI200_CROP_HEIGHT].Text)
                                                                                                ));
                                }


                                // Auto level is only reapplied when the option is on and the
                                // item's FITIMAGE_APPLIED column holds the text "1".
                                if (isApplyALonCropAreaOfFitImage && eachItem.SubItems[(int)LIST_ITEM_INDEX.FITIMAGE_APPLIED].Text == "1")
                                {
                                    imageViewPicBox.AutoLevelOnImage();
                                }

                                imageViewPicBox.Refresh();
                            }
                        }    

                        // Save-as and delete are enabled only after a successful load; the reset
                        // branch leaves them as they were.
                        saveasBtn.Enabled = true;
                        deleteBtn.Enabled = true;
                    }
                } 
                else 
                {
                    // initparam clears the view's state so nothing from the previous item stays on
                    // screen when no single item is selected.
                    imageViewPicBox.initparam();
                    imageViewPicBox.Refresh();
                }
            }
            catch (TwainException te)
            {
                Log.Write(string.Format("thumbnailView_ItemSelectionChanged End : {0}", te.Message));
                Log.Write("thumbnailView_ItemSelectionChanged End");
                // The cursor is reset before the message box so the modal dialog is not shown with
                // the wait cursor.
                this.Cursor = Cursors.Default;
                MessageBox.Show(te.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            this.Cursor = Cursors.Default;
            
            Log.Write("thumbnailView_ItemSelectionChanged End");
            
        }
        #endregion

        #region Thumbnail
        /// <summary>
        /// Removes one item in a fixed order: its raw file on disk, its ImageList entry by key, its
        /// original image by ListView index, then the ListView item itself. If File.Delete throws,
        /// nothing in memory has been removed yet. The guard checks only that the collections are
        /// non-empty, so an index out of range throws and is reported by the catch block.
        /// </summary>
        private void deleteselectedimages(int thumbnailViewindex)
        {
            Log.Write("deleteselectedimages Start");

            try
            {
                if (thumbnailView.Items.Count > 0 && thumbnailImageList.Images.Count > 0)
                {
                    string source = getrawfilename(thumbnailView.Items[thumbnailViewindex]);

                    if (File.Exists(source))
                    {
                        File.Delete(source);
                    }
                    
                    thumbnailImageList.Images.RemoveByKey(thumbnailView.Items[thumbnailViewindex].ImageKey);
                    // Removing by position here relies on original_thumbnailArrayList having the
                    // same order as thumbnailView.Items.
                    original_thumbnailArrayList.RemoveAt(thumbnailViewindex);
                    ListViewItem temp = thumbnailView.Items[thumbnailViewindex];
                    thumbnailView.Items.Remove(temp);

                    // Called after every removal so the view reflects the shortened lists.
                    UpdateThumbnailView();
                }
            }
            catch (Exception ex)
            {
                Log.Write(string.Format("deleteselectedimages -ex.Message = {0}", ex.Message));
                MessageBox.Show(ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            Log.Write("deleteselectedimages End");
            return;
        }

        /// <summary>
        /// Builds the path as the current folder plus the item's IMAGE_FileName column plus ".raw";
        /// for example, a name of "scan01" in folder D gives "D\scan01.raw".
        /// </summary>
        private string getrawfilename(ListViewItem item)
        {
            return Path.Combine(directoryBucket.currentPath, item.SubItems[(int)IMAGEPROPERTY.IMAGE_FileName].Text + ".raw");
        }

        /// <summary>
        /// When item is null the first selected item is used, and with no selection the result is
        /// null. A null ori_img also gives null. Otherwise the same image object that was passed in
        /// is returned, so callers that wrap it with GetThumbNail get a new thumbnail without
        /// changing the original.
        /// </summary>
        public Image IPProcessingEX(ListViewItem item, Image ori_img, bool isthumbnail, bool DoNotNeedcalculateBackgroundColor)
        {
            Log.Write("IPProcessingEX Start");

            if (item == null)
            {
                if (thumbnailView.SelectedItems.Count <= 0)
                {
                    Log.Write("IPProcessingEX End : thumbnailView.SelectedItems.Count <= 0");
                    return null;
                }
                item = thumbnailView.SelectedItems[0];
            }

            if (ori_img == null)
            {
                Log.Write("IPProcessingEX End : ori_img is null");
                return null;
            }
                        
            Log.Write("IPProcessingEX End");
            return ori_img;
        }

        /// <summary>
        /// Rebuilds one item's thumbnail from its original image, real size and rotation, replacing
        /// the ImageList entry with the same key. If the key is missing, IndexOfKey returns -1 and
        /// the indexer throws; that and any parse error are shown in a message box instead of
        /// propagating.
        /// </summary>
        public void Updateselectedthumbnail(ListViewItem item)
        {
            Log.Write("Updateselectedthumbnail Start");
            try
            {
                //thumbnailimagelist의 이미지 업데이트
                thumbnailImageList.Images[thumbnailImageList.Images.IndexOfKey(item.ImageKey)]
                        = GetThumbNail((Bitmap)IPProcessingEX(item, (Image)original_thumbnailArrayList[thumbnailImageList.Images.IndexOfKey(item.ImageKey)], true, true)
                                            , thumbNailSize, thumbNailSize, thumbBorderColor
                                            , int.Parse(item.SubItems[(int)LIST_ITEM_INDEX.REAL_WIDTH].Text)
                                            , int.Parse(item.SubItems[(int)LIST_ITEM_INDEX.REAL_HEIGHT].Text)
                                            , int.Parse(item.SubItems[(int)LIST_ITEM_INDEX.ROTATE].Text));
            }
            catch (Exception ex)
            {
                Log.Write(string.Format("Updateselectedthumbnail End : {0}", ex.Message));
                MessageBox.Show(ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            Log.Write("Updateselectedthumbnail End");
        }

        /// <summary>
        /// Replaces the ImageList entry for imagekey with a ready-made image; an unknown key makes
        /// the index -1 and the resulting exception is shown to the user.
        /// </summary>
        public void Updateselectedthumbnail(string imagekey, Image image)
        {
            Log.Write("Updateselectedthumbnail Start");
            try
            {
                //thumbnailimagelist의 이미지 업데이트
                thumbnailImageList.Images[thumbnailImageList.Images.IndexOfKey(imagekey)] = image;
            }
            catch (Exception ex)
            {
                Log.Write(string.Format("Updateselectedthumbnail End : {0}", ex.Message));
                MessageBox.Show(ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            Log.Write("Updateselectedthumbnail End");
        }

        /// <summary>
        /// A null image is ignored. Otherwise the view's current image is disposed before the new
        /// one is stored, so the view owns the image from then on. Passing the instance it already
        /// holds would dispose it before it is reassigned.
        /// </summary>
        public void UpdateimageViewPicBoxImage(Image image)
        {
            Log.Write("UpdateimageViewPicBoxImage Start");
            if (image != null)
            {
                if (imageViewPicBox.realimage != null)
                {
                    imageViewPicBox.realimage.Dispose();
                    imageViewPicBox.realimage = null;
                }
                imageViewPicBox.realimage = image;
                imageViewPicBox.Refresh();
            }
            Log.Write("UpdateimageViewPicBoxImage End");
        }

        /// <summary>
        /// Returns a thumbnail no larger than imgWidth by imgHeight and no larger than the source
        /// bitmap, with the image centred inside a border of penColor. A null bitmap returns null,
        /// and any exception is shown and also returns null.
        /// </summary>
        private Image GetThumbNail(Bitmap bitmap, int imgWidth, int imgHeight, Color penColor, int realWidth, int realHeight, int rotate)
        {
            try
            {
                if (bitmap == null)
                {
                    return null;
                }

                int temp;
                // For 90 and 270 degree rotations the stored real width and height are swapped so
                // the aspect ratio matches the rotated bitmap.
                if (rotate == (int)ROTATETYPES.ROTATE_90 || rotate == (int)ROTATETYPES.ROTATE_270)
                {
                    temp = realWidth;
                    realWidth = realHeight;
                    realHeight = temp;
                }

                imgWidth = Math.Min(bitmap.Width, imgWidth);
                imgHeight = Math.Min(bitmap.Height, imgHeight);

                Bitmap Thumb_img = new Bitmap(imgWidth, imgHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                Graphics thumbNailGraphic = Graphics.FromImage(Thumb_img);
                int nonbordersize_width = imgWidth - thumbBorderRectBand > 0 ? imgWidth - thumbBorderRectBand : 1;
                int nonbordersize_height = imgHeight - thumbBorderRectBand > 0 ? imgHeight - thumbBorderRectBand : 1;

                Calculatesizetoscale(realWidth, realHeight, ref nonbordersize_width, ref nonbordersize_height, Math.Min(imgWidth, imgHeight));

                // Scales the full real rectangle so its longer side equals the larger thumbnail
                // side. For example, real 2000x1000 with a 100x100 thumbnail gives ratio 100/2000
                // = 0.05 and a 100x50 destination.
                RectangleF dstLocation = CalculatesizetoscaleF(realWidth, realHeight, new RectangleF(0, 0, realWidth, realHeight), Math.Max(imgWidth, imgHeight));

                // Centres the drawn image: continuing the 100x50 example in a 100x100 thumbnail,
                // margin_x = 50 - 50 = 0 and margin_y = 50 - 25 = 25.
                float margin_x = (float)(imgWidth / 2.0) - (float)(dstLocation.Width / 2.0);
                float margin_y = (float)(imgHeight / 2.0) - (float)(dstLocation.Height / 2.0);

                thumbNailGraphic.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                thumbNailGraphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                thumbNailGraphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                thumbNailGraphic.DrawImage(bitmap, margin_x, margin_y, dstLocation.Width, dstLocation.Height);

                // The border is drawn after the image so it stays visible on top of it; the pen
                // and graphics are disposed here, and the returned bitmap belongs to the caller.
                Pen blackPen = new Pen(penColor, 2);
                thumbNailGraphic.DrawRectangle(blackPen, 0, 0, Thumb_img.Width, Thumb_img.Height);
                blackPen.Dispose();
                thumbNailGraphic.Dispose();
                return Thumb_img;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MDUtilities.twainAPName + "_GetThumbNail", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return null;
            }
        }

        /// <summary>
        /// Remaps filter IDs only when the application's setting-file version equals "100001"; in
        /// every other case nID is returned unchanged. A null version uses a short legacy mapping,
        /// version "1" uses the full table of old-to-new IDs, and any other version keeps nID as it
        /// is.
        /// </summary>
        private int convertFilterIDfromolderversion(string version, int nID)
        {
            int result = nID;
            if (Properties.Settings.Default.AP_SETTING_FILE_VERSION.CompareTo("100001") == 0)
            {
                Log.Write("convertFilterIDfromolderversion Start");
                if (version == null)
                {
                    Log.Write("convertFilterIDfromolderversion : version == null");
                    // With no version recorded only IDs 1 and 2 have a meaning; every other value
                    // becomes SHARPEN_FILTER_0.
                    if (nID == 1)
                    {
                        result = (int)SHARPEN_FILTER.SHARPEN_FILTER_7; //Increase the image's quality
                    }
                    else if (nID == 2)
                    {
                        result = (int)SHARPEN_FILTER.SHARPEN_FILTER_4;    //Sharpen the image
                    }
                    else
                        result = (int)SHARPEN_FILTER.SHARPEN_FILTER_0;    //Do Nothing
                }
                else if (version.CompareTo("1") == 0)
                {
                    Log.Write("convertFilterIDfromolderversion : version == 1");
                    // Unknown old IDs fall through to the default case and become
                    // SHARPEN_FILTER_0, the same result as the old SHARPEN_FILTER_7.
                    switch (nID) 
                    { 
                        case (int)SHARPEN_FILTER_OLD.SHARPEN_FILTER_0: 
                            result = (int)SHARPEN_FILTER.SHARPEN_FILTER_0;
                            break; 
                        case (int)SHARPEN_FILTER_OLD.SHARPEN_FILTER_1:                            
                            result = (int)SHARPEN_FILTER.SHARPEN_FILTER_7;
                            break; 
                        case (int)SHARPEN_FILTER_OLD.SHARPEN_FILTER_2:
                            result = (int)SHARPEN_FILTER.SHARPEN_FILTER_4;
                            break; 
                        case (int)SHARPEN_FILTER_OLD.SHARPEN_FILTER_3:
                            result = (int)SHARPEN_FILTER.SHARPEN_FILTER_1;
                            break; 
                        case (int)SHARPEN_FILTER_OLD.SHARPEN_FILTER_4:
                            result = (int)SHARPEN_FILTER.SHARPEN_FILTER_2;
                            break; 
                        case (int)SHARPEN_FILTER_OLD.SHARPEN_FILTER_5:
                            result = (int)SHARPEN_FILTER.SHARPEN_FILTER_3;
                            break; 
                        case (int)SHARPEN_FILTER_OLD.SHARPEN_FILTER_6:
                            result = (int)SHARPEN_FILTER.SHARPEN_FILTER_5;
                            break; 
                        case (int)SHARPEN_FILTER_OLD.SHARPEN_FILTER_7:
                            result = (int)SHARPEN_FILTER.SHARPEN_FILTER_0;
                            break;
                        case (int)SHARPEN_FILTER_OLD.SHARPEN_FILTER_8:
                            result = (int)SHARPEN_FILTER.SHARPEN_FILTER_6;
                            break; 
                        case (int)SHARPEN_FILTER_OLD.SHARPEN_FILTER_9:
                            result = (int)SHARPEN_FILTER.SHARPEN_FILTER_8;
                            break; 
                        default:
                            result = (int)SHARPEN_FILTER.SHARPEN_FILTER_0;
                            break;
                    }
                }
                Log.Write("convertFilterIDfromolderversion End");
            }
            return result;
        }

        /// <summary>
        /// Settings with no version or version "1" are treated as the current
        /// AP_SETTING_FILE_VERSION; any other value is passed through unchanged.
        /// </summary>
        private string convertAPsettingversionfromolderversion(string version)
        {
            string result;

            Log.Write("convertAPsettingversionfromolderversion Start");

            if (version == null || version.CompareTo("1") == 0)
            {
                result = Properties.Settings.Default.AP_SETTING_FILE_VERSION;
            }
            else
            {
                result = version;
            }

            Log.Write("convertAPsettingversionfromolderversion End");
            return result;
        }
        #endregion

        #region "About Box"
        /// <summary>
        /// The base handler runs first, then system-menu commands whose WParam matches the help or
        /// about IDs open the matching dialog; all other messages and commands get only the default
        /// handling.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);

            if (m.Msg == NativeMethods.WM_SYSCOMMAND)
            {
                IntPtr sc = m.WParam;

                switch (sc.ToInt32())
                {
                    // Handle the defined system menu item
                    case SysMenu.SYSMENU_HELP_ID:
                        buttonHelp_Click();
                        break;
                    case SysMenu.SYSMENU_ABOUT_ID:
                        buttonAbout_Click();
                        break;
                    default:
                        break;
                }
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Add an "About..." menu item to the system menu.
            IntPtr systemMenuHandle = NativeMethods.GetSystemMenu(Handle, false);

            // With MF_BYPOSITION the entry is inserted at zero-based position 5 of the window's
            // system menu, carrying SYSMENU_ABOUT_ID so WndProc can recognise its command. Running
            // in OnHandleCreated means the entry is added again whenever the handle is recreated.
            NativeMethods.InsertMenu(systemMenuHandle, 5, NativeMethods.MF_BYPOSITION | NativeMethods.MF_STRING, SysMenu.SYSMENU_ABOUT_ID, MDLocalize.GetString("Main_Menu_About"));
        }

        private void buttonHelp_Click()
        {
            try
            {
                // The help file is looked up as Help\Reference.pdf under the application's startup
                // folder and opened through the shell; a missing file or a failed launch is shown
                // in a message box.
                string help = Path.Combine(Application.StartupPath, "Help", "Reference.pdf");
                MDUtilities.OpenWithShell(help);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK);
            }
        }

        private void buttonAbout_Click()
        {
            // The using block disposes the dialog once its modal ShowDialog call returns.
            using (AboutBox aboutBox = new zeus.AboutBox())
                aboutBox.ShowDialog();
        }
        #endregion

        /// <summary>
        /// Fits a source size into a square of side maximum while keeping its aspect ratio: the
        /// longer side becomes maximum and the other is scaled and truncated, with a floor of 1.
        /// For example, 300x200 with maximum 100 gives 100x66. For equal sides neither branch runs,
        /// so dstWidth and dstHeight keep the values passed in.
        /// </summary>
        private void Calculatesizetoscale(int srcWidth, int srcHeight, ref int dstWidth, ref int dstHeight, int maximum)
        {
            if (srcWidth > srcHeight)
            {
                dstWidth = maximum;
                dstHeight = (int)(((float)srcHeight / (float)srcWidth) * dstWidth);
                if (dstHeight < 1)
                    dstHeight = 1;
            }
            else if (srcWidth < srcHeight)
            {
                dstHeight = maximum;
                dstWidth = (int)(((float)srcWidth / (float)srcHeight) * dstHeight);
                if (dstWidth < 1)
                    dstWidth = 1;
            }
        }

        /// <summary>
        /// Scales a rectangle given in source coordinates by dstMax divided by the longer source
        /// side. For example, a 4000x3000 source, rect (400,300,2000,1500) and dstMax 800 give
        /// ratio 0.2 and (80,60,400,300).
        /// </summary>
        public RectangleF CalculatesizetoscaleF(float srcW, float srcH, RectangleF srcCropRect, float dstMax)
        {
            RectangleF dstCropRect = new RectangleF();
            float fRatioSize = (float)dstMax / (float)Math.Max(srcW, srcH);

            dstCropRect.Location = (new PointF((float)srcCropRect.X * fRatioSize, (float)srcCropRect.Y * fRatioSize));
            dstCropRect.Width = ((float)srcCropRect.Width * fRatioSize);
            dstCropRect.Height = ((float)srcCropRect.Height * fRatioSize);
            // Negative origins are clamped to 0, and the size is then kept between 1 and dstMax on
            // each axis.
            if (dstCropRect.Location.X < 0)
                dstCropRect.Location = (new PointF(0, (float)srcCropRect.Y * fRatioSize));

            if (dstCropRect.Location.Y < 0)
                dstCropRect.Location = (new PointF((float)srcCropRect.X * fRatioSize, 0));

            if (dstCropRect.Width <= 0)
                dstCropRect.Width = 1;

            if (dstCropRect.Height <= 0)
                dstCropRect.Height = 1;

            if (dstCropRect.Width > dstMax)
                dstCropRect.Width = dstMax;

            if (dstCropRect.Height > dstMax)
                dstCropRect.Height = dstMax;
            
            
            return dstCropRect;
        }
    }
}
