/*
 * Handles the main form's events for the list of managed folders and for the thumbnail list, and
 * levels part of an image. A folder the user picks is checked for duplicates and writability,
 * given an icon in two image lists keyed by its path, added to the list view and to
 * directoryBucket.list, and then persisted with SaveDirectory. Selecting a single folder makes it
 * directoryBucket.currentPath, loads its settings and rebuilds every thumbnail; clearing or
 * widening the selection saves the settings and empties the thumbnail state. Crop frames and
 * angles are kept as text in the sub-items of selected thumbnail items. AutoLevelOnImage turns the
 * crop frame upright, enhances it through a native call, and turns it back into a copy of the
 * image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using NTwain;
using NTwain.Data;
using System.ComponentModel;
using DDPanBox;
using ImageView;

namespace zeus
{
	public partial class MainForm : Form
	{
		#region Event define
		/// <summary>
		/// Lets the user pick a folder and adds it to the managed list. A folder already in the
		/// list, or one that is not writable, is refused: each refusal shows a warning, resets the
		/// cursor and returns early. The full path is the one key used everywhere: both image
		/// lists, the item's Name, ImageKey and tooltip, and directoryBucket.list. This lets
		/// removal code clear all of them with a single value.
		/// </summary>
		private void dirAddBtn_Click(object sender, EventArgs e)
		{
			Log.EscapeChar("\n");
			Log.Write("dirAddBtn_Click Start");
			this.Cursor = Cursors.WaitCursor;
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
			folderBrowserDialog.Description = MDLocalize.GetString("LocationBrowser_SetPath");
			folderBrowserDialog.RootFolder = Environment.SpecialFolder.Desktop;

			using (CenterDialog centerDialog = new CenterDialog(this))
			{
				if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
				{
					//check duplicate using dir:
					foreach (string dir in directoryBucket.list)
					{
						// Compares with ignoreCase true, so "C:\Scans" and "c:\scans" count as the
						// same folder.
						if (string.Compare(dir, folderBrowserDialog.SelectedPath, true) == 0)
						{
							MessageBox.Show(string.Format(MDLocalize.GetString("Msg_DirrectoryAlreadyUsedOnAP"), MDUtilities.APName), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							this.Cursor = Cursors.Default;
							Log.Write("dirAddBtn_Click : the selected directory already exist in the list");
							Log.Write("dirAddBtn_Click End");
							return;
						}
					}

					//check if dir is writable:
					if (!MDUtilities.IsDirectoryWritable(folderBrowserDialog.SelectedPath, false))
					{
						MessageBox.Show(string.Format(MDLocalize.GetString("Msg_ChangeSaveLocation"), MDUtilities.APName), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						this.Cursor = Cursors.Default;
						Log.Write("dirAddBtn_Click : the selected directory is not writable");
						Log.Write("dirAddBtn_Click End");
						return;
					}

					DirectoryInfo di = new DirectoryInfo(folderBrowserDialog.SelectedPath);
					// GetIconEx can give null, and blank 32x32 bitmaps are then used so that both
					// image lists still get an entry under the path key.
					Icon largeFolderIcon = GetIcon.GetIconEx(folderBrowserDialog.SelectedPath, true, false);

					Bitmap LargeIconBitmap = null;
					Bitmap SmallIconBitmap = null;

					if (largeFolderIcon != null)
					{
						// Two separate bitmaps are made from one icon, so each image list holds
						// its own object.
						LargeIconBitmap = largeFolderIcon.ToBitmap();
						SmallIconBitmap = largeFolderIcon.ToBitmap();
					}
					else
					{
						LargeIconBitmap = new Bitmap(32, 32);
						SmallIconBitmap = new Bitmap(32, 32);
					}


					//加到ImageList裡, 目錄的圖就會出現
					directoryLargeImageList.Images.Add(folderBrowserDialog.SelectedPath, LargeIconBitmap);
					// Both image lists get their entry under the same path that the list item's
					// ImageKey is set to below.
					directorySmallImageList.Images.Add(folderBrowserDialog.SelectedPath, SmallIconBitmap);

					//把使用者希望被AP管理之新目錄, 加到directory list裡
					ListViewItem lvi = new ListViewItem();
					// The item shows only the folder's last name segment, while the full path goes
					// into ImageKey, Name and ToolTipText. Name is what RemoveByKey matches when
					// the folder is removed.
					lvi.Text = di.Name;
					lvi.ImageKey = lvi.Name = lvi.ToolTipText = folderBrowserDialog.SelectedPath;
					directorylistView.Items.Add(lvi);

					//把新使用者目錄放到本AP的 "有被使用紀錄的目錄bucket"
					directoryBucket.list.Add(folderBrowserDialog.SelectedPath);

					//把新加的目錄存到檔案裡, 下次啟動時可以顯示:
					SaveDirectory();

					// Clearing the selection first leaves only the newly added folder selected,
					// and that folder is the last item in the list.
					directorylistView.SelectedItems.Clear();
					if (directorylistView.Items.Count > 0)
					{
						directorylistView.Items[directorylistView.Items.Count - 1].Selected = true;
					}
				}
			}

			this.Cursor = Cursors.Default;
			Log.Write("dirAddBtn_Click End");
		}

		/// <summary>
		/// Toggles the folder list. The only state read is row 1's height: at 0 the row is restored
		/// to 30 and row 2 to 70, otherwise row 1 collapses to 0 and row 2 takes 100. List
		/// visibility and the button image follow the same state.
		/// </summary>
		private void dirMinimizeBtn_Click (object sender, EventArgs e)
		{
			TableLayoutRowStyleCollection stylecollection = dir_tableLayoutPanel.RowStyles;

			if (stylecollection[1].Height == 0)
			{
				stylecollection[1].Height = 30f;
				stylecollection[2].Height = 100f-30f;
				directorylistView.Visible = true;
				dirMinimizeBtn.Image = Properties.Resources.dir_close;
			}
			else
			{
				stylecollection[1].Height = 0f;
				stylecollection[2].Height = 100f;
				directorylistView.Visible = false;
				dirMinimizeBtn.Image = Properties.Resources.dir_open;
			}

		}

		/// <summary>
		/// Opens each selected folder in the shell, using ImageKey because it holds the full path.
		/// An exception from the shell call shows its message and skips any folders not yet opened.
		/// </summary>
		private void dirOpenFolderBtn_Click (object sender, EventArgs e)
		{
			try
			{
				if (directorylistView.SelectedItems.Count != 0)
				{
					foreach (ListViewItem itm in directorylistView.Items)
					{
						if (itm.Selected == true)
						{
							//在Windows Explorer開啟含有多張圖形的目錄:
							MDUtilities.OpenWithShell(itm.ImageKey);
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}

		}

		/// <summary>
		/// With exactly one folder selected, that folder becomes current if it exists and is
		/// removed if it is gone. With none or several selected, settings are saved for the folder
		/// that was current and the thumbnails are cleared. Only TwainException is caught here, and
		/// the cursor is reset at the end.
		/// </summary>
		private void directorylistView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			Log.EscapeChar("\n");
			Log.Write("directorylistView_ItemSelectionChanged Start");
			this.Cursor = Cursors.WaitCursor;
			try
			{

				if (directorylistView.SelectedItems.Count == 1)
				{
					string selectedDirectoryPath = directorylistView.SelectedItems[0].ImageKey;

					if (!Directory.Exists(selectedDirectoryPath))
					{
						Log.Write("directorylistView_ItemSelectionChanged : 所選目錄已不存在");
						MessageBox.Show(string.Format(MDLocalize.GetString("Msg_DirectoryNotExist"), selectedDirectoryPath, MDUtilities.APName), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

						// The key is captured in a local, so the deferred removal does not read
						// the selection again after it has changed.
						string selectedImageKey = directorylistView.SelectedItems[0].ImageKey;

						// Mono's ListView is still selecting the item when this event comes and fails
						// on an item removed under it, so the folder is removed once that is done.
						directorylistView.BeginInvoke(new Action(() =>
						{
							// The one path key removes the entry from directoryBucket.list, the
							// list item (matched by Name) and both image lists. SaveDirectory then
							// writes out the shorter list.
							directoryBucket.list.Remove(selectedImageKey);
							// Only the vanished folder was selected, so no folder is current now.
							directoryBucket.currentPath = string.Empty;
							directorylistView.Items.RemoveByKey(selectedImageKey);
							directoryLargeImageList.Images.RemoveByKey(selectedImageKey);
							directorySmallImageList.Images.RemoveByKey(selectedImageKey);
							directorylistView.Update();
							SaveDirectory();
						}));
					}
					else
					{
						//只要點選directory listview item :
						directoryBucket.currentPath = selectedDirectoryPath;
						// currentPath was just set from the item's ImageKey, so this only skips an
						// item whose key is empty.
						if (!string.IsNullOrEmpty(directoryBucket.currentPath))
						{
							LoadSettings(directoryBucket.currentPath);


							// Each thumbnail is rebuilt from its unprocessed copy in
							// original_thumbnailArrayList. That copy sits at the same index its
							// ImageKey has in thumbnailImageList, so the two collections must stay
							// index-aligned. Raw width, height and rotation come from the item's
							// sub-items via Int32.Parse, which throws on text that is not a whole
							// number.
							Log.Write("directorylistView_ItemSelectionChanged : do ip on thumbnailImageList images Start");
							foreach (ListViewItem lvitem in thumbnailView.Items)
							{
								thumbnailImageList.Images[thumbnailImageList.Images.IndexOfKey(lvitem.ImageKey)] =
									GetThumbNail((Bitmap)IPProcessingEX(lvitem, (Image)original_thumbnailArrayList[thumbnailImageList.Images.IndexOfKey(lvitem.ImageKey)], true, true),
											 thumbNailSize, thumbNailSize, thumbBorderColor, Int32.Parse(lvitem.SubItems[(int)IMAGEPROPERTY.IMAGE_RAW_Width].Text), Int32.Parse(lvitem.SubItems[(int)IMAGEPROPERTY.IMAGE_RAW_Height].Text), Int32.Parse(lvitem.SubItems[(int)IMAGEPROPERTY.IMAGE_IP_ROTATION].Text));

							}
							Log.Write("directorylistView_ItemSelectionChanged : do ip on thumbnailImageList images End");

						}

						// The delete and open buttons are enabled only here, once a single
						// existing folder is selected.
						dirDeleteBtn.Enabled = true;
						dirOpenFolderBtn.Enabled = true;
					}
				}
				else
				{
					// Saving happens before currentPath is cleared below, so the settings go to
					// the folder that was current.
					if (!string.IsNullOrEmpty(directoryBucket.currentPath))
					{
						SaveSettings(directoryBucket.currentPath);
					}

					//先做最基本的UI清除動作:
					foreach (ListViewItem lvitem in thumbnailView.Items)
					{
						// Thumbnails are deselected before the list is emptied.
						if (lvitem.Selected == true)
						{
							lvitem.Selected = false;
						}
					}

					// The items, their images and the original copies are emptied together, which
					// keeps the index alignment used when thumbnails are rebuilt.
					thumbnailView.Items.Clear();
					if (thumbnailImageList != null)
						thumbnailImageList.Images.Clear();
					if (original_thumbnailArrayList != null)
						original_thumbnailArrayList.Clear();
					directoryBucket.currentPath = string.Empty;
				}
			}
			catch (TwainException ex)
			{
				Log.Write(string.Format("directorylistView_ItemSelectionChanged Fail : ex.Message = {0}", ex.Message));
				this.Cursor = Cursors.Default;
				MessageBox.Show(ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			this.Cursor = Cursors.Default;
			Log.Write("directorylistView_ItemSelectionChanged End");
		}

		/// <summary>
		/// Ctrl+A selects every folder item one by one. Delete reuses the delete button's handler,
		/// passing the button as sender and null event arguments.
		/// </summary>
		private void directorylistView_KeyDown(object sender, KeyEventArgs e)
		{
			// For Ctrl + A
			if (e.Control && e.KeyCode == Keys.A)
			{
				foreach (ListViewItem lvitem in directorylistView.Items)
				{
					lvitem.Selected = true;
				}
			}

			if (e.KeyCode == Keys.Delete)
			{
				dirDeleteBtn_Click(dirDeleteBtn, null);
			}
		}

		/// <summary>
		/// Starts from an empty rectangle and Manual start position, lets
		/// CheckandCorrectFormPosition fill both by ref using the current client size, then applies
		/// the result to the form.
		/// </summary>
		private void LocateMainForm()
		{
			Rectangle rect = new Rectangle(0, 0, 0, 0);
			FormStartPosition startposition = FormStartPosition.Manual;
			MDUtilities.CheckandCorrectFormPosition(ref rect, ref startposition, ClientSize.Width, ClientSize.Height);

			this.Location = new Point(rect.X, rect.Y);
			this.Size = new Size(rect.Width, rect.Height);
			this.StartPosition = startposition;
		}

		/// <summary>
		/// Writes the rectangle into the finger crop-frame sub-items when fingerType equals
		/// PRINTTYPE.FINGER, and into the palm ones for any other value. This is done for each
		/// selected thumbnail. Values are stored as decimal text; for example, Rectangle(10, 20,
		/// 300, 400) stores "10", "20", "300" and "400".
		/// </summary>
		public void SaveCropFrameForDDPanBox(Rectangle rect, ushort fingerType)
		{
			foreach (ListViewItem lvitem in thumbnailView.SelectedItems)
			{
				if (lvitem.Selected == true)
				{
					if (fingerType == (int)PRINTTYPE.FINGER)
					{
						lvitem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_X].Text = rect.Left.ToString();
						lvitem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_Y].Text = rect.Top.ToString();
						lvitem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_WIDTH].Text = rect.Width.ToString();
						lvitem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_HEIGHT].Text = rect.Height.ToString();
					}
					else
					{
						lvitem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_X].Text = rect.Left.ToString();
						lvitem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_Y].Text = rect.Top.ToString();
						lvitem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_WIDTH].Text = rect.Width.ToString();
						lvitem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_HEIGHT].Text = rect.Height.ToString();
					}
				}
			}
		}

		/// <summary>
		/// Stores the angle as float.ToString text, formatted with the current culture, in the
		/// finger rotate-angle sub-item of each selected thumbnail.
		/// </summary>
		public void SaveCropFrameRotateAngleForDDPanBox(float angle)
		{
			foreach (ListViewItem lvitem in thumbnailView.SelectedItems)
			{
				if (lvitem.Selected == true)
				{
					lvitem.SubItems[(int)IMAGEPROPERTY.IMAGE_ACUARIS_FINGER_ROTATE_ANGLE].Text = angle.ToString();
				}
			}
		}

		/// <summary>
		/// Returns a levelled copy and leaves the input image unchanged. The crop frame is grown to
		/// the box that holds it when rotated, and that box is cut from the copy and rotated by
		/// -angle about the frame's centre so the frame is axis-aligned. The frame is then cut out
		/// and enhanced natively, pasted back, rotated by +angle, and the box is copied into the
		/// copy at its place.
		/// </summary>
		public Image AutoLevelOnImage(Image image, Rectangle rectCropFrame, float angle)
		{
			Log.Write("AutoLevelOnImage Sart");
			Image rtnImage = null;
			Bitmap bigImage = null;
			Bitmap rotatedImage = null;
			Bitmap clippedImage = null;
			BitmapData bigImageData = null;
			BitmapData clippedImageData = null;
			BitmapData rotatedImageData = null;
			BitmapData bigImageData_2 = null;
			BitmapData rtnImageData = null;

			int nRet;
			
			try
			{
				// Graphics cannot draw on an indexed bitmap, so an 8-bit grey image is levelled on a
				// 32-bit copy of the same resolution.
				rtnImage = (image.PixelFormat & PixelFormat.Indexed) != 0 ? new Bitmap(image) : (Image)image.Clone();
				((Bitmap)rtnImage).SetResolution(image.HorizontalResolution, image.VerticalResolution);

				//是否要儲存檔案方便Debug
				bool bisSaveImage = false;

				//计算裁剪框的长和宽:
				int rectCropFrame_width = rectCropFrame.Right - rectCropFrame.Left;
				int rectCropFrame_height = rectCropFrame.Bottom - rectCropFrame.Top;

				//求旋转外接大矩形的尺寸:
				Size newSize = MDUtilities.CalculateContainerSize(rectCropFrame_width, rectCropFrame_height, Convert.ToDouble(angle));
				// The box is centred on the frame. Suppose a 100x50 frame at (200,300) and a
				// container of 130x110: the box starts at (200-15, 300-30) = (185,270).
				Rectangle bigrect = new Rectangle(rectCropFrame.Left - (int)((newSize.Width - rectCropFrame_width) / 2), rectCropFrame.Top - (int)((newSize.Height - rectCropFrame_height) / 2),newSize.Width, newSize.Height);

				// Shift the bounding box back inside the image when it runs past the right edge,
				// clamping to 0 when the box is wider than the image, and likewise at the bottom. A
				// box starting at a negative X or Y is moved to 0.
				if (bigrect.X + bigrect.Width > rtnImage.Width)
					bigrect.X = (rtnImage.Width - bigrect.Width) >= 0 ? (rtnImage.Width - bigrect.Width) : 0;

				// For example, a 500-high image with a box at Y=450 of height 110 gets Y = 390,
				// and a box taller than the image gets Y = 0.
				if (bigrect.Y + bigrect.Height > rtnImage.Height)
					bigrect.Y = (rtnImage.Height - bigrect.Height) >= 0 ? (rtnImage.Height - bigrect.Height) : 0;

				if (bigrect.X < 0)
					bigrect.X = 0;

				if (bigrect.Y < 0)
					bigrect.Y = 0;

				//  获取大图:
				bigImage = (Bitmap)((Bitmap)rtnImage).Clone(bigrect, rtnImage.PixelFormat);
				// Clone keeps rtnImage's pixel format, which is never indexed because indexed
				// input was first drawn into a 32-bit bitmap.
				bigImage.SetResolution(rtnImage.HorizontalResolution, rtnImage.VerticalResolution);

				if (bisSaveImage)
					bigImage.Save("C:\\temp\\1_bigImage(旋轉前大影像).bmp", ImageFormat.Bmp);

				//  计算裁剪框相对大图的位置:
				Rectangle clippedBigRect = new Rectangle(rectCropFrame.Left, rectCropFrame.Top, rectCropFrame_width, rectCropFrame_height);
				// The frame's position relative to the box; in the example, (200,300) minus
				// (185,270) gives (15,30).
				clippedBigRect.X = clippedBigRect.X - bigrect.X;
				clippedBigRect.Y = clippedBigRect.Y - bigrect.Y;

				//  旋转大图:
				rotatedImage = new Bitmap(bigImage.Width, bigImage.Height);

				// The three transforms rotate about the frame's centre: move the centre to the
				// origin, rotate by -angle, move back. Drawing bigImage through them leaves the
				// frame axis-aligned at clippedBigRect; rotatedImage is a new 32bppArgb bitmap
				// whose uncovered corners stay transparent.
				using (Graphics g = Graphics.FromImage(rotatedImage))//出来前释放图像对象
				{
					SizeF newPaintSize = new SizeF(clippedBigRect.Width, clippedBigRect.Height);
					PointF centerpoint = new PointF(newPaintSize.Width / 2.0f, newPaintSize.Height / 2.0f);
					g.TranslateTransform(clippedBigRect.Location.X + centerpoint.X, clippedBigRect.Location.Y + centerpoint.Y);//偏移值
					g.RotateTransform(-(float)Convert.ToDouble(angle));//-表示旋转方向:-90逆时针90度
					g.TranslateTransform(-(clippedBigRect.Location.X + centerpoint.X), -(clippedBigRect.Location.Y + centerpoint.Y));
					g.DrawImage(bigImage, 0, 0, bigImage.Width, bigImage.Height);
				}

				if (bisSaveImage)
					rotatedImage.Save("C:\\temp\\2_rotatedImage(旋轉後大影像).bmp", ImageFormat.Bmp);

				//  取裁剪框影像:
				clippedImage = new Bitmap(clippedBigRect.Width, clippedBigRect.Height);
				// The horizontal resolution is used for both axes.
				int clippedImage_resolution = Convert.ToInt32(rtnImage.HorizontalResolution);
				clippedImage.SetResolution(clippedImage_resolution, clippedImage_resolution);
				using (Graphics graphics = Graphics.FromImage(clippedImage))
				{
					SizeF newPaintSize = new SizeF(clippedBigRect.Width, clippedBigRect.Height);
					// newPaintSize equals the frame size, so both offsets are 0 and srcRect is
					// exactly clippedBigRect.
					Rectangle srcRect = new Rectangle(clippedBigRect.Location.X + (int)((newPaintSize.Width - clippedBigRect.Width) / 2), clippedBigRect.Location.Y + (int)((newPaintSize.Height - clippedBigRect.Height) / 2), clippedBigRect.Width, clippedBigRect.Height);
					Rectangle DesRect = new Rectangle(0, 0, clippedBigRect.Width, clippedBigRect.Height);

					graphics.DrawImage(rotatedImage, DesRect, srcRect, GraphicsUnit.Pixel);
				}

				if (bisSaveImage)
					clippedImage.Save("C:\\temp\\3_clippedImage(旋轉後裁切影像).bmp", ImageFormat.Bmp);

				// 做AL :
				APPIP_IMAGEFORMAT pImageFormat = APPIP_IMAGEFORMAT.APPIP_IF_BGR;
				APPIP_IMAGETYPE pImageType = APPIP_IMAGETYPE.APPIP_IT_Color;
				// Maps the clipped image's pixel format to the native library's layout and image
				// type. Any other format logs and returns the copy unenhanced.
				switch (clippedImage.PixelFormat)
				{
					case PixelFormat.Format24bppRgb:
						pImageFormat = APPIP_IMAGEFORMAT.APPIP_IF_BGR;
						pImageType = APPIP_IMAGETYPE.APPIP_IT_Color;
						break;
					case PixelFormat.Format32bppArgb:
						pImageFormat = APPIP_IMAGEFORMAT.APPIP_IF_BGR0;
						pImageType = APPIP_IMAGETYPE.APPIP_IT_Color;
						break;
					case PixelFormat.Format8bppIndexed:
						pImageFormat = APPIP_IMAGEFORMAT.APPIP_IF_PLANAR;
						pImageType = APPIP_IMAGETYPE.APPIP_IT_Gray;
						break;
					default:
						Log.Write(string.Format("AlmedexRawResized_IAPPIPRESIZE_Mem End fail : srcImage.PixelFormat is {0}", clippedImage.PixelFormat));
						return rtnImage;
				}

				//  Lock Bits Start
				clippedImageData = clippedImage.LockBits(new Rectangle(0, 0, clippedImage.Width, clippedImage.Height), ImageLockMode.ReadWrite, clippedImage.PixelFormat);

				Log.Write(String.Format("AutoLevelOnImage : AFISAPI_EnhancePartImage Start"));
				// The native routine gets the locked pixel buffer with its width, height and
				// stride, and the result is read from the same buffer after unlocking. nRet is
				// only logged, so the steps below run whatever it returns.
				nRet = NativeMethods.APPIPLIB.AFISAPI_EnhancePartImage(pAFISInstance, clippedImageData.Scan0, (uint)clippedImageData.Width, (uint)clippedImageData.Height, (uint)clippedImageData.Stride, (uint)clippedImageData.PixelFormat, (uint)pImageFormat, (uint)pImageType);
				Log.Write(String.Format("AutoLevelOnImage : AFISAPI_EnhancePartImage End, nRet = {0}.   (1 : success)", nRet));

				//  Copy out result:
				clippedImage.UnlockBits(clippedImageData);

				if (bisSaveImage)
					clippedImage.Save("C:\\temp\\4_clippedImage(旋轉後裁切影像做AL).bmp", ImageFormat.Bmp);

				//  把AL後的影像貼回去"已經旋轉過的大圖":
				bigImageData = clippedImage.LockBits(new Rectangle(0, 0, clippedImage.Width, clippedImage.Height), ImageLockMode.ReadWrite, clippedImage.PixelFormat);
				rotatedImageData = rotatedImage.LockBits(new Rectangle(0, 0, rotatedImage.Width, rotatedImage.Height), ImageLockMode.ReadWrite, rotatedImage.PixelFormat);

				int pixelSize = 4;
				if (rotatedImageData.PixelFormat == PixelFormat.Format32bppArgb)
				{
					pixelSize = 4;
				}
				else if (rotatedImageData.PixelFormat == PixelFormat.Format24bppRgb)
				{

					pixelSize = 3;
				}
				else if (rotatedImageData.PixelFormat == PixelFormat.Format8bppIndexed)
				{
					pixelSize = 1;
				}
				else
				{
					return image;
				}

				IntPtr srcPtr = bigImageData.Scan0;
				// The destination starts at the frame's top-left in rotatedImage. In the example,
				// at 4 bytes per pixel and a 520-byte stride, the offset is 30*520 + 15*4 = 15660.
				IntPtr destinationPtr = IntPtr.Add(rotatedImageData.Scan0, clippedBigRect.Y * rotatedImageData.Stride + clippedBigRect.X * pixelSize);
				byte[] pixelData = new byte[bigImageData.Stride];
				// Each loop copies one source row of one stride, then moves each pointer on by its
				// own bitmap's stride.
				for (int i = 0; i < bigImageData.Height; i++)
				{
					Marshal.Copy(srcPtr, pixelData, 0, bigImageData.Stride);
					Marshal.Copy(pixelData, 0, destinationPtr, bigImageData.Stride);
					srcPtr = IntPtr.Add(srcPtr, bigImageData.Stride);
					destinationPtr = IntPtr.Add(destinationPtr, rotatedImageData.Stride);
				}
				clippedImage.UnlockBits(bigImageData);
				rotatedImage.UnlockBits(rotatedImageData);

				if (bisSaveImage)
					rotatedImage.Save("C:\\temp\\5_rotatedImage(旋轉後大影像放上AL).bmp", ImageFormat.Bmp);

				//  把旋轉的大圖貼回去原影像:
				using (Graphics g = Graphics.FromImage(bigImage))//出来前释放图像对象
				{
					// Rotating by +angle about the same centre undoes the earlier turn. Drawing
					// blends by alpha, so the transparent corners of rotatedImage leave bigImage's
					// own pixels in place.
					SizeF newPaintSize = new SizeF(clippedBigRect.Width, clippedBigRect.Height);
					PointF centerpoint = new PointF(newPaintSize.Width / 2.0f, newPaintSize.Height / 2.0f);
					g.TranslateTransform(clippedBigRect.Location.X + centerpoint.X, clippedBigRect.Location.Y + centerpoint.Y);//偏移值
					g.RotateTransform((float)Convert.ToDouble(angle));//-表示旋转方向:-90逆时针90度
					g.TranslateTransform(-(clippedBigRect.Location.X + centerpoint.X), -(clippedBigRect.Location.Y + centerpoint.Y));
					g.DrawImage(rotatedImage, 0, 0, rotatedImage.Width, rotatedImage.Height);
				}

				if (bisSaveImage)
					bigImage.Save("C:\\temp\\6_bigImage(旋轉前大影像放上AL).bmp", ImageFormat.Bmp);

				//  貼回去原始影像:
				rtnImageData = ((Bitmap)rtnImage).LockBits(new Rectangle(0, 0, rtnImage.Width, rtnImage.Height), ImageLockMode.ReadWrite, rtnImage.PixelFormat);
				// bigImage was cloned with rtnImage's pixel format, so the pixel size found here
				// also fits rtnImage.
				bigImageData_2 = bigImage.LockBits(new Rectangle(0, 0, bigImage.Width, bigImage.Height), ImageLockMode.ReadWrite, bigImage.PixelFormat);

				if (bigImageData_2.PixelFormat == PixelFormat.Format32bppArgb)
				{
					pixelSize = 4;
				}
				else if (bigImageData_2.PixelFormat == PixelFormat.Format24bppRgb)
				{
					pixelSize = 3;
				}
				else if (bigImageData_2.PixelFormat == PixelFormat.Format8bppIndexed)
				{
					pixelSize = 1;
				}
				else
				{
					bigImage.UnlockBits(bigImageData_2);
					((Bitmap)rtnImage).UnlockBits(rtnImageData);
					return rtnImage;
				}

				srcPtr = bigImageData_2.Scan0;
				// The destination starts at the box's origin in the copy; in the example, that is
				// 270 rows down and 185 pixels across.
				destinationPtr = IntPtr.Add(rtnImageData.Scan0, bigrect.Y * rtnImageData.Stride + bigrect.X * pixelSize);

				// Only the box's own pixels are copied, not the padding at the end of each row.
				pixelData = new byte[bigImageData_2.Width * pixelSize];
				for (int i = 0; i < bigImageData_2.Height; i++)
				{
					Marshal.Copy(srcPtr, pixelData, 0, pixelData.Length);
					Marshal.Copy(pixelData, 0, destinationPtr, pixelData.Length);
					srcPtr = IntPtr.Add(srcPtr, bigImageData_2.Stride);
					destinationPtr = IntPtr.Add(destinationPtr, rtnImageData.Stride);
				}
				bigImage.UnlockBits(bigImageData_2);
				((Bitmap)rtnImage).UnlockBits(rtnImageData);

				if (bisSaveImage)
					rtnImage.Save("C:\\temp\\7_newImage(newImage放上AL).bmp", ImageFormat.Bmp);

				// The returned bitmap is a new object, distinct from the input, so disposing it is
				// up to the caller.
				return rtnImage;
			}
			catch (Exception ex)
			{
				// Any exception is logged and shown, and whatever copy exists is returned; that is
				// null if creating the copy itself failed.
				Log.Write(string.Format("AutoLevelOnImage, exception : {0}", ex.Message));
				Log.EscapeChar("\n");
				System.Windows.Forms.MessageBox.Show(null, "AutoLevelOnImage error:" + ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return rtnImage;
			}
			finally
			{
				// Only the three intermediate bitmaps are disposed; the returned copy lives on.
				if (bigImage != null)
				{
					bigImage.Dispose();
					bigImage = null;
				}

				if (rotatedImage != null)
				{
					rotatedImage.Dispose();
					rotatedImage = null;
				}

				if (clippedImage != null)
				{
					clippedImage.Dispose();
					clippedImage = null;
				}

				Log.Write("AutoLevelOnImage End");
			}
		}

		/// <summary>
		/// Deletes the first selected thumbnail and stops looking. Afterwards the last-index value
		/// is updated, the viewer is reset, and settings plus the folder list are saved.
		/// </summary>
		private void deleteBtn_Click(object sender, EventArgs e)
		{
			Log.Write("deleteBtn_Click Start");

			if (thumbnailView.SelectedItems.Count == 0)
			{
				Log.Write("deleteBtn_Click End : no items selected");
				return;
			}

			int selectedItemIndex = 0;
			bool bDeleteThumbnail = false;
			foreach (ListViewItem itm in thumbnailView.Items)
			{
				if (itm.Selected == true)
				{
					selectedItemIndex = itm.Index;

					bDeleteThumbnail = true;
					deleteselectedimages(itm.Index);
					thumbnailView.SelectedItems.Clear();
					break;
				}
			}

			if (bDeleteThumbnail)
			{
				lastIndexofthumbnails = updatelastIndexofthumbnails(directoryBucket.currentPath, lastIndexofthumbnails);


				imageViewPicBox.initparam();

				imageViewPicBox.Refresh();

				// Forces a collection and waits for finalizers, so memory held by the dropped
				// images is reclaimed now rather than later.
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}

			if (thumbnailView.Items.Count > 0)
			{
				if (thumbnailView.Items.Count == 1)
				{
					thumbnailView.Items[0].Selected = true;
				}
				else
				{
					// The selection moves to the item that now sits at the deleted index, or to
					// the one before it when the last item was deleted. For example, with 5 items,
					// deleting index 4 leaves 4, and index 3 is selected.
					if (selectedItemIndex == thumbnailView.Items.Count)
					{
						thumbnailView.Items[selectedItemIndex - 1].Selected = true;
					}
					else
					{
						if (selectedItemIndex == 0)
						{
							thumbnailView.Items[selectedItemIndex].Selected = true;
						}
						else
						{
							thumbnailView.Items[selectedItemIndex].Selected = true;
						}
					}
				}
			}

			//儲存目前狀態：
			if (!string.IsNullOrEmpty(directoryBucket.currentPath))
			{
				SaveSettings(directoryBucket.currentPath);
			}

			SaveDirectory();

			Log.Write("deleteBtn_Click End");
		}

		private void thumbnailView_Click(object sender, EventArgs e)
		{
			int iSelectCnt = thumbnailView.SelectedItems.Count;

			int iListItemCnt = thumbnailView.Items.Count;
		}

		
		/// <summary>
		/// Resets both the finger and palm crop frames of the item to the whole fit image at (0,0).
		/// Rotation is read with Convert.ToInt32, and any exception is shown and logged. For
		/// example, an 800x600 fit image with 90 degree rotation stores width "600" and height
		/// "800".
		/// </summary>
		private void getCropRectOnFitImage(ListViewItem aSelectedItem, Image fitimage, bool isEnableAutoCrop)
		{
			try
			{
				Log.Write("getCropRectOnFitImage Start");
				Log.Write(string.Format("getCropRectOnFitImage : isEnableAutoCrop = {0}", isEnableAutoCrop));
				int rotation = Convert.ToInt32(aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_IP_ROTATION].Text);
				// A 90 or 270 degree rotation stores the frame with width and height swapped, taking
				// Height as the width, as the image is turned a quarter turn relative to the fit image.
				if (rotation == (int)ROTATETYPES.ROTATE_90 || rotation == (int)ROTATETYPES.ROTATE_270)
				{
					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_X].Text = "0";
					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_Y].Text = "0";
					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_WIDTH].Text = fitimage.Height.ToString();
					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_HEIGHT].Text = fitimage.Width.ToString();

					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_X].Text = "0";
					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_Y].Text = "0";
					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_WIDTH].Text = fitimage.Height.ToString();
					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_HEIGHT].Text = fitimage.Width.ToString();

				}
				else
				{
					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_X].Text = "0";
					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_Y].Text = "0";
					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_WIDTH].Text = fitimage.Width.ToString();
					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_HEIGHT].Text = fitimage.Height.ToString();

					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_X].Text = "0";
					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_Y].Text = "0";
					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_WIDTH].Text = fitimage.Width.ToString();
					aSelectedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_HEIGHT].Text = fitimage.Height.ToString();
				}

				if (!isEnableAutoCrop)
				{
					Log.Write("getCropRectOnFitImage End");
					return;
				}				

				Log.Write("getCropRectOnFitImage End");
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(null, ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				Log.Write(string.Format("getCropRectOnFitImage End fail: ex.Message = {0}", ex.Message));
			}
		}

		#endregion
	}
}
