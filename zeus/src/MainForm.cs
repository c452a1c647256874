/*
 * Starts the main scanning window, connects it to a TWAIN scanner and turns each finished scan
 * into a saved image with a thumbnail. The constructor runs startup in order: it checks the
 * environment and shows a splash form, then loads the INI and presets and opens the TWAIN session
 * through SetupTwain. After that it fills the folder and thumbnail lists and initialises the AFIS
 * and MIIDTGAPI native libraries. During a scan, TransferReady and DataTransferred draw the image
 * as it arrives. SourceDisabled enhances the raw file, draws rulers, adds and saves the image, and
 * prepares the next transfer file. A BeginInvoke at its end either starts the second auto-exposure
 * pass, starts the next queued job or gives the window back.
 */
#region
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using NTwain;
using NTwain.Data;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using VelmeBex;
using System.Security.Principal;
#endregion
namespace zeus
{
    public partial class MainForm : Form
    {
        private TwainSession _twain;
        /// <summary>
        /// Read by the TransferReady handler, which copies it into CancelAll so pending transfers
        /// are dropped while it is true.
        /// </summary>
        private bool _stopScan = false;  //All scan
        /// <summary>
        /// True when the operating system reports the Themes feature as present.
        /// </summary>
        private bool isRunningXPOrLater = OSFeature.Feature.IsPresent(OSFeature.Themes);

        // Thumbnail variables
        private ImageList thumbnailImageList;
        /// <summary>
        /// Holds the unprocessed thumbnail source images in the same slot order as
        /// thumbnailImageList; the constructor looks both up with one IndexOfKey result, so the two
        /// must stay aligned.
        /// </summary>
        private ArrayList original_thumbnailArrayList;
        private Hashtable[] groupTables;
        private int groupColumn;
        /// <summary>
        /// Starts as a 100 by 100 pixel rectangle at the origin.
        /// </summary>
        private Rectangle rectCropArea = new Rectangle(0, 0, 100, 100); // in pixel

        private SettingForm settingForm = null;
        private ClipSettingForm clipSettingForm = null;
        private ReceiveMessage receiveMessage = null;

        public ProgressBarForm progressform = null;
        private DoubleProgress douProgress = null;

        /// <summary>
        /// Used as both the width and the height passed to GetThumbNail, so thumbnails fit a 96 by
        /// 96 square.
        /// </summary>
        private int thumbNailSize = 96;
        private Color thumbBorderColor = Color.SkyBlue;
        private int thumbBorderRectBand = 0;

        //Save image path info
        private string todayDate;

        /// <summary>
        /// Set once in the constructor to MiFP.ini beside the executable and loaded through
        /// Ini.LoadIni.
        /// </summary>
        public static string APIniFilename;

        private IPSettings ipSettings = new IPSettings();
        /// <summary>
        /// Filled by reference in drawRulerOnWholeImage; its XResolution, dwWidth and dwHeight then
        /// size the crop rectangles, and it is written to the .dat file next to the saved image.
        /// </summary>
        private SD_AlmedexRawImgHeader stAlmedexRawImgHeader = new SD_AlmedexRawImgHeader();

        private StartForm startform = null;
        private ToolTip ttTip = new ToolTip();
        private ToolTip ttTip_25d = new ToolTip();

        // Red pen - 所有模式下的 Clip 的框框
        private System.Drawing.Pen penRed = new Pen(Color.Red, 2);

        private DirectoryBucket directoryBucket = new DirectoryBucket();
        /// <summary>
        /// Counter that becomes the six-digit, zero-padded tail of the temporary raw file name. For
        /// example, 7 gives todayDate followed by 000007.raw in the current folder.
        /// </summary>
        private int lastIndexofthumbnails = 1;
        private ulong progressCount = 1;

        /// <summary>
        /// Model codes read from the native library at startup; a model code of 0 or 65535 skips
        /// TWAIN setup, and both codes are passed to AFISAPI_Init.
        /// </summary>
        private ushort nModelCode;
        private ushort nSubModelCode;
        /// <summary>
        /// Checked in SourceDisabled: when true, the finished transfer is not processed, the view
        /// is cleared and no follow-up pass is started.
        /// </summary>
        public bool isEscapePress = false;

        private System.Windows.Forms.ImageList directoryLargeImageList;
        private System.Windows.Forms.ImageList directorySmallImageList;
        // For NTwain
        private ProgressCallback progresscallbackfunc;
        private MiidtgapiImageXferCallback imgxfercallbackfunc;

        private bool drawNumberOnClippedImage = false;

        //For draw ruler
        Pen penBlack3 = new Pen(Color.Black, 3);
        Pen penBlack10 = new Pen(Color.Black, 10);
        Font rulerStringFont = new Font("Segoe UI", 7, FontStyle.Regular);
        Font rulerStringFontForClipImage = new Font("Segoe UI", 3, FontStyle.Bold);
        StringFormat outerRulerStringFormat = new StringFormat();
        StringFormat innerRulerStringFormat = new StringFormat();
        SolidBrush brushBlack = new SolidBrush(Color.Black);
        SolidBrush brushWhite = new SolidBrush(Color.White);
        Bitmap bmpRgbUpRuler = null;
        Bitmap bmpGrayUpRuler = null;
        Bitmap bmpRgbBottomRuler = null;
        Bitmap bmpGrayBottomRuler = null;
        Bitmap bmpRgbLeftRuler = null;
        Bitmap bmpGrayLeftRuler = null;
        Bitmap bmpRgbRightRuler = null;
        Bitmap bmpGrayRightRuler = null;

        // fingerprint image size
        public ushort nfingerWidth = 1;
        /// <summary>
        /// Multiplied by the header's XResolution to give the pixel size of the finger crop
        /// rectangle, so a value of 1 at XResolution 500 yields 500 pixels.
        /// </summary>
        public ushort nfingerHeight = 1;
        /// <summary>
        /// Treated as centimetres: SourceDisabled divides it by 2.54 and multiplies by XResolution.
        /// For example, 0.5 at 500 gives 98 pixels of ruler on each edge.
        /// </summary>
        public float fRulerW = 0.5f;
        public bool isApplyALonCropAreaOfFitImage = false;// for AFIS

        /// <summary>
        /// Indexed by Settings.Default.MAIN_Curr_PresetSettingIndex, which the constructor limits
        /// to 0 through 3 to match the four model check boxes.
        /// </summary>
        private System.Collections.Generic.List<PresetProperties> presetList = new System.Collections.Generic.List<PresetProperties>();
        public List<PresetProperties> PresetList
        {
            get { return presetList; }
            set { presetList = value; }
        }

        /// <summary>
        /// Handle from AFISAPI_CreateInstance, created once in the constructor and passed to every
        /// AFISAPI call in the scan handlers.
        /// </summary>
        private IntPtr pAFISInstance = IntPtr.Zero;
        /// <summary>
        /// Tracks the auto-exposure pass: 1 means the next transfer only measures exposure, 2 means
        /// the measured time is used to enhance, and -1 is set after a failed measurement so the
        /// job is treated as finished.
        /// </summary>
        public int autoExposureScanTime = 1;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button settingBtn;
        private System.Windows.Forms.Button scanBtn;
        private DDPanBox.DDPanBox imageViewPicBox;
        private System.Windows.Forms.TableLayoutPanel dir_tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel dir_tableLayoutPanel2;
        private System.Windows.Forms.Button dirDeleteBtn;
        private System.Windows.Forms.Button dirAddBtn;
        private System.Windows.Forms.Button dirMinimizeBtn;
        private System.Windows.Forms.ListView directorylistView;
        private System.Windows.Forms.Button saveasBtn;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button importBtn;
        private System.Windows.Forms.Button dirOpenFolderBtn;
        private System.Windows.Forms.Button deleteBtn;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel maintableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel toptableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.TableLayoutPanel thumb_tableLayoutPanel;
        private System.Windows.Forms.ComboBox thumbSortcomboBox;
        private System.Windows.Forms.ListView thumbnailView;
        private System.Windows.Forms.Button helpBtn;
        private System.Windows.Forms.Button nextBtn;
        private System.Windows.Forms.Button prevBtn;
        private System.Windows.Forms.Button clipBtn;
        private System.Windows.Forms.RadioButton palmradioBtn;
        private System.Windows.Forms.RadioButton fingerradioBtn;
        private System.Windows.Forms.TableLayoutPanel help_tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel settings_tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel open_tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel save_tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel delete_tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel next_tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel previous_tableLayoutPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TableLayoutPanel scan_tableLayoutPanel;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TableLayoutPanel clip_tableLayoutPanel;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TableLayoutPanel tool_tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel print_tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel preset_tableLayoutPanel;
        private System.Windows.Forms.CheckBox model1chkBox;
        private System.Windows.Forms.CheckBox model4chkBox;
        private System.Windows.Forms.CheckBox model3chkBox;
        private System.Windows.Forms.CheckBox model2chkBox;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.TableLayoutPanel preset_tableLayoutPanelEX;
        private System.Windows.Forms.Label infolabel;
        private System.Windows.Forms.Label jobnumlabel;

        #region MainForm + Methods

        /// <summary>
        /// Number of scans still to run in the current job; decremented after each finished scan,
        /// and another scan request is posted while it stays above zero.
        /// </summary>
        private int nScanJobsNumLeft = 1;

        public MainForm()
        {
            try
            {
                Log.Write("MainForm Start");

                string smsg;

                // Environment.Exit ends the process at once, so none of the steps below run when
                // localisation cannot start.
                if (!MDLocalize.InitUICulture())
                {
                    smsg = "File Lost! please reinstall your application!";
                    MessageBox.Show(smsg);

                    Environment.Exit(0);
                }

                // Check whether .NET Framework 4.0 Client Profile installed
                MDUtilities.CheckDotNetFramework4ClientProfile();

                // Fails to load corrupt user configuration file, and resolves deadlock when handling corrupt user configuration file.
                MDUtilities.HandleUserConfigCorrupt();

                // Check running status; If app is running, inform user and exit
                if (MDUtilities.CheckAppRunningStatus())
                {
                    // Only one running copy is allowed; a second instance shows this message and
                    // exits before any window or scanner is touched.
                    MessageBox.Show(string.Format(MDLocalize.GetString("Msg_AppRunning"), MDUtilities.twainAPName), MDUtilities.twainAPName);
                    Environment.Exit(0);
                }

                //loading screen
                startform = new StartForm();
                // The splash form stays open through the rest of construction and is closed in
                // MainForm_Load, or in the catch block if startup throws.
                startform.Show();
                startform.updatestring(MDLocalize.GetString("Msg_StartForm_InitializeComponents"));

                // Must run before anything below touches the controls, since the radio buttons,
                // check boxes and list views are created here.
                InitializeComponent();

                //Load Application parameter setting
                APIniFilename = Path.Combine(Application.StartupPath, "MiFP.ini");
                Ini.LoadIni(APIniFilename);

                this.Text = MDUtilities.twainAPName;

                //Find Position
                LocateMainForm();

                startform.updatestring(MDLocalize.GetString("Msg_StartForm_CheckLibraries"));

                // Check some components
                MDUtilities.CheckNecessaryDlls();

                startform.updatestring(MDLocalize.GetString("Msg_StartForm_TwainSetup"));
                // Both codes are read before SetupTwain so the TWAIN session is only opened when
                // the model code is neither 0 nor 65535.
                nModelCode = NativeMethods.MIIGENIUS.C45D_GMC();
                nSubModelCode = NativeMethods.MIIGENIUS.C45D_GSMC();

                if (65535 != nModelCode && 0 != nModelCode)
                {
                    this.SetupTwain();
                }

                // Presets must be loaded before the check box for the current preset is set, and
                // before any scan reads PresetList by index.
                LoadPresetSettings();

                    if (settingForm == null)
                    {
                        settingForm = new SettingForm(this);
                    }

                    if (clipSettingForm == null)
                    {
                        clipSettingForm = new ClipSettingForm();
                    }

                    if (receiveMessage == null)
                    {
                        receiveMessage = new ReceiveMessage(this);
                    }

                    if (douProgress == null)
                    {
                        douProgress = new DoubleProgress(this);
                    }

                    // The print type stored in settings picks the radio button; any value other
                    // than FINGER selects palm.
                    if (zeus.Properties.Settings.Default.PRINT_TYPE == (int)PRINTTYPE.FINGER)
                    {
                        fingerradioBtn.Checked = true;
                        palmradioBtn.Checked = false;
                    }
                    else
                    {
                        fingerradioBtn.Checked = false;
                        palmradioBtn.Checked = true;
                    }

                    int nUseCurrentPresetNum = zeus.Properties.Settings.Default.MAIN_Curr_PresetSettingIndex;
                    // An index outside 0 to 3 is reset to 0 in settings so later PresetList
                    // lookups by this index stay in range.
                    switch (nUseCurrentPresetNum)
                    {
                        case 0:
                            model1chkBox.Checked = true;
                            break;
                        case 1:
                            model2chkBox.Checked = true;
                            break;
                        case 2:
                            model3chkBox.Checked = true;
                            break;
                        case 3:
                            model4chkBox.Checked = true;
                            break;
                        default:
                            zeus.Properties.Settings.Default.MAIN_Curr_PresetSettingIndex = 0;
                            model1chkBox.Checked = true;
                            break;
                    }
                    // Mono raises ItemSelectionChanged for a selection made before the folder list has
                    // its handle, and then reports no selected item; with the thumbnail list and the
                    // handle ready first, selecting the current folder loads it as on Windows.
                    this.InitThumbnailView();
                    _ = this.directorylistView.Handle;
                    this.LoadDirectory();
                    this.InitDirectorylistView();

                    //AFIS CreateInstance & Init
                    if (IntPtr.Zero == pAFISInstance)
                    {
                        Log.Write("MainForm - AFISAPI_CreateInstance Start");
                        // The instance is created only when none exists yet; a zero handle after
                        // the call means creation failed, and the application exits.
                        pAFISInstance = NativeMethods.APPIPLIB.AFISAPI_CreateInstance();
                        Log.Write("MainForm - AFISAPI_CreateInstance End");

                        if (IntPtr.Zero == pAFISInstance)
                        {
                            MessageBox.Show("AFISAPI_CreateInstance fail.", MDUtilities.twainAPName);
                            Environment.Exit(0);
                        }
                    }

                    Log.Write("MainForm - AFISAPI_Init Start");
                    // Passes 4 together with both model codes; any return other than 1 is treated
                    // as failure and ends the process.
                    if (NativeMethods.APPIPLIB.AFISAPI_Init(pAFISInstance, 4, nModelCode, nSubModelCode) != 1)
                    {
                        MessageBox.Show("AFISAPI_Init fail.", MDUtilities.twainAPName);
                        Environment.Exit(0);
                    }
                    Log.Write("MainForm - AFISAPI_Init End");


                    //IMAGE PROCESS API INIT - FIO/SET/ENHANCE
                    Log.Write("MIIDTGAPI_Init Start");
                    int nRet = 0;
                    // A failure here is only reported and logged, and startup carries on, unlike
                    // the AFIS failures above, which exit.
                    if ((nRet = NativeMethods.MIIDTGAPI.MIIDTGAPI_Init(1)) != 1)
                    {
                        MessageBox.Show("MIIDTGAPI_Init fail.", MDUtilities.twainAPName);
                        Log.Write(String.Format("MIIDTGAPI_Init fail : {0}", nRet));
                    }
                    Log.Write("MIIDTGAPI_Init End");

                    //Load settings
                    startform.updatestring(MDLocalize.GetString("Msg_StartForm_LoadSettings"));
                    // Folder settings are only loaded when LoadDirectory left a current path; an
                    // empty path skips this step.
                    if (!string.IsNullOrEmpty(directoryBucket.currentPath))
                    {
                        LoadSettings(directoryBucket.currentPath);
                    }

                    Log.Write("thumbnailImageListImagesAdd Start");
                    //Create thumbnail
                    startform.updatestring(MDLocalize.GetString("Msg_StartForm_PrepareThumbnailImages"));

                    foreach (ListViewItem item in thumbnailView.Items)
                    {
                        // Rebuilds every thumbnail from its original image. The image is run
                        // through IPProcessingEX, then scaled by GetThumbNail using the raw width,
                        // height and rotation stored as text in the item's sub-items. int.Parse
                        // throws on non-numeric text, which ends startup in the catch block below.
                        thumbnailImageList.Images[thumbnailImageList.Images.IndexOfKey(item.ImageKey)] = GetThumbNail((Bitmap)this.IPProcessingEX(item, (Image)original_thumbnailArrayList[thumbnailImageList.Images.IndexOfKey(item.ImageKey)], true, true), this.thumbNailSize, this.thumbNailSize, thumbBorderColor, int.Parse(item.SubItems[(int)IMAGEPROPERTY.IMAGE_RAW_Width].Text), int.Parse(item.SubItems[(int)IMAGEPROPERTY.IMAGE_RAW_Height].Text), int.Parse(item.SubItems[(int)IMAGEPROPERTY.IMAGE_IP_ROTATION].Text));
                    }

                    Log.Write("thumbnailImageListImagesAdd End");

                    // Tooltips stay visible for 10000 milliseconds.
                    this.ttTip.AutoPopDelay = 10000;

                    toptableLayoutPanel.ColumnStyles[0].SizeType = SizeType.Absolute;
                    // Column 0 of the top panel holds the folder panel at its fixed width.

                    // File I/O plug-in settings
                    string fioIniPath = Path.Combine(Application.StartupPath, "Plug-Ins", "Fio") + "\\Ulead32.INI";
                    // These entries go to Ulead32.INI in the Plug-Ins\Fio folder under the
                    // start-up path, through the Win32 profile API. They set TIFF strip, preview
                    // and compression values and a JPEG quality of 75 for the file plug-ins.
                    NativeMethods.WritePrivateProfileString("UF_TIF", "PcFormat", "1", fioIniPath);
                    NativeMethods.WritePrivateProfileString("UF_TIF", "StripBase", "1", fioIniPath);
                    NativeMethods.WritePrivateProfileString("UF_TIF", "StripSize", "8", fioIniPath);
                    NativeMethods.WritePrivateProfileString("UF_TIF", "TileSize", "0", fioIniPath);
                    NativeMethods.WritePrivateProfileString("UF_TIF", "Preview", "1", fioIniPath);
                    NativeMethods.WritePrivateProfileString("UF_TIF", "Jpeg quality", "75", fioIniPath);
                    NativeMethods.WritePrivateProfileString("UF_TIF", "Compress", "5", fioIniPath);
                    NativeMethods.WritePrivateProfileString("IJPG", "Progressive", "0", fioIniPath);
                    NativeMethods.WritePrivateProfileString("IJPG", "Quality", "75", fioIniPath);

                    // Brings the main window to the front once the splash steps are done.
                    NativeMethods.SetForegroundWindow(this.Handle);

                    this.imageViewPicBox.Owner = this;

                    //hide progress bar
                    progressBar.Hide();
                    this.UpdateJobNumLabel();
                    startform.updatestring(MDLocalize.GetString("Msg_StartForm_MainFormLoad"));
                    Log.Write("MainForm End");
                }
            catch (Exception ex)
            {
                // The exception is not rethrown, so construction completes after this block and
                // the form can still be shown with whatever setup had finished.
                if (startform != null)
                {
                    startform.Close();
                    startform = null;
                }

                MessageBox.Show(null, ex.Message, MDUtilities.twainAPName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                Log.Write(String.Format("MainForm End : {0}", ex.Message));
            }
        }
        #endregion

        /// <summary>
        /// Runs after construction, when the form first loads.
        /// </summary>
        private void MainForm_Load(object sender, System.EventArgs e)
        {
            Log.EscapeChar("\n");

            Log.Write("MainForm_Load Start");

            foreach (ListViewItem item in thumbnailView.Items)
            {
                // Each item is set selected or unselected, so only the item whose key matches the
                // saved MAIN_SelectedImageKey ends up selected.
                item.Selected = item.ImageKey == zeus.Properties.Settings.Default.MAIN_SelectedImageKey;
            }

            if (startform != null)
            {
                // Closes the splash form opened in the constructor; it is set to null so the
                // constructor's catch block and later code do not close it twice.
                startform.Close();
                startform = null;
            }

            Log.Write("MainForm_Load End");
        }

         #region TWAIN EVENT
        /// <summary>
        /// Opens the TWAIN session, hooks its events and opens the data source named
        /// MDUtilities.twainDSName. If that source is not listed, the application exits.
        /// </summary>
        private void SetupTwain()
        {
            Log.Write("SetupTwain Start");

            // The application identity comes from the entry assembly and declares the Image data
            // group.
            var appId = NTwain.Data.TWIdentity.CreateFromAssembly(NTwain.Data.DataGroups.Image, Assembly.GetEntryAssembly());
            _twain = new NTwain.TwainSession(appId);

            _twain.StateChanged += (s, e) =>
            {
                PlatformInfo.Current.Log.Info("State changed to " + _twain.State + " on thread " + Thread.CurrentThread.ManagedThreadId);
                //If need to update UI by show text on UI, use BeginInvoke() to call the Show error msg, or got the InvalidOperationException, e.g. Control '' is accessed from non-owner thread ... 
	        };
            _twain.TransferError += (s, e) =>
            {
                PlatformInfo.Current.Log.Info("Got xfer error on thread " + Thread.CurrentThread.ManagedThreadId);
	        };
            _twain.DataTransferred += (s, e) =>
            {
                try
                {
                    Log.Write("_twain.DataTransferred Start");

                    PlatformInfo.Current.Log.Info("Transferred data event on thread " + Thread.CurrentThread.ManagedThreadId);

                    // On the first auto-exposure pass the incoming image is only a measurement
                    // scan, so a text message is shown instead of the partial image.
                    if (1 == this.PresetList[zeus.Properties.Settings.Default.MAIN_Curr_PresetSettingIndex].autoExposure && 1 == this.autoExposureScanTime)
                    {
                        imageViewPicBox.ShowTextImage(MDLocalize.GetString("Msg_AutoExpTime_Preprocess"));
                    }
                    else 
                    {
                        // Outside that pass, each transferred memory block is added to the view so
                        // the image builds up as it arrives.
                        imageViewPicBox.UpdateGradualImage(e.MemoryData);
                    }

                    Log.Write("_twain.DataTransferred End");
                }
                catch (Exception ex)
                {
                    Log.Write("SetupTwain End");

                    // On any exception while drawing the transfer, the progress bar is hidden, a
                    // warning is shown and the window controls are enabled again.
                    progressBar.Hide();
                    MessageBox.Show(ex.Message, MDUtilities.twainAPName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    this.EnableMainFormUI(true);
                }

                Log.Write("SetupTwain End");
	        };
            _twain.SourceDisabled += (s, e) =>
            {
                PlatformInfo.Current.Log.Info("Source disabled event on thread " + Thread.CurrentThread.ManagedThreadId);
                // The preset is read once per finished transfer, so the second auto-exposure pass
                // sees the time written back during the first pass.
                PresetProperties curPreset = PresetList[zeus.Properties.Settings.Default.MAIN_Curr_PresetSettingIndex];
                if (false == isEscapePress)
                {
                    Log.Write("_twain.DataTransferred : File mode");

                    //if user select auto exposure, check the exposure time computed by user previously,
                    //if no current expousre time setting, we have to do the auto exposure measure first.
                    if (1 == curPreset.autoExposure && 1 == this.autoExposureScanTime)
                    {
                        Log.Write("_twain.DataTransferred : auto exposure 1st scanned image Start");

                        //Get ScannedImage
                        string tmpRawFilepath = todayDate + lastIndexofthumbnails.ToString("D6");
                        tmpRawFilepath = Path.Combine(directoryBucket.currentPath, tmpRawFilepath + ".raw");

                        double pdExposure = 0;
                        // Lamp mode 3 is used when the preset's lampStatus is 0 and 4 for any
                        // other value; the same choice is made again in the enhance branch below.
                        short wMultiLamp = 3;// back 0 side warm 1 side

                        if (0 == curPreset.lampStatus)
                        {
                            wMultiLamp = 3;
                        }
                        else
                        {
                            wMultiLamp = 4;
                        }

                        Log.Write("_twain.DataTransferred : AFISAPI_MeasureExposure Start");
                        // Measures exposure on the raw file of this transfer; the result comes
                        // back through pdExposure and a return of 1 means success.
                        int nRet = NativeMethods.APPIPLIB.AFISAPI_MeasureExposure(pAFISInstance, tmpRawFilepath, wMultiLamp, ref pdExposure);
                        Log.Write(String.Format("_twain.DataTransferred : AFISAPI_MeasureExposure End. Return - {0} (1 : success)", nRet));

                        if (nRet == 1)
                        {
                            Log.Write(String.Format("_twain.DataTransferred : AFISAPI_MeasureExposure return pdExposure = {0}", pdExposure));

                            curPreset.autoExposureTime = (float)pdExposure;
                            // Writes the preset back into its list slot so the measured time is
                            // there when the next transfer reads PresetList.
                            PresetList[zeus.Properties.Settings.Default.MAIN_Curr_PresetSettingIndex] = curPreset; // 設定回去Setting
                        }
                        else
                        {
                            Log.Write("_twain.DataTransferred : AFISAPI_MeasureExposure End Fail");
                            MessageBox.Show(MDLocalize.GetString("Msg_MeasureExpTimeFail"), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                            // Setting -1 makes the BeginInvoke below take its job-count branch
                            // instead of requesting the second pass.
                            this.autoExposureScanTime = -1;
                            progressBar.Hide();
                        }

                        // The measurement raw file is deleted whether or not the measurement
                        // succeeded, and the logged exposure is 0 after a failure.
                        File.Delete(tmpRawFilepath);

                        ScanLog.Write((float)pdExposure);

                        Log.Write("_twain.DataTransferred : auto exposure 1st scanned image End");
                    }
                    else
                    {
                        //1. enhance image
                        string tmpRawFilepath = todayDate + lastIndexofthumbnails.ToString("D6");
                        // The scanner writes into the file named by the last SetupRawFileXfer
                        // call, which uses this same date plus counter pattern; that file must
                        // exist before enhancing.
                        tmpRawFilepath = Path.Combine(directoryBucket.currentPath, tmpRawFilepath + ".raw");

                        if (false == File.Exists(tmpRawFilepath))
                        {
                            Log.Write(String.Format("_twain.DataTransferred : filepath not exist. {0}", tmpRawFilepath));
                            MessageBox.Show("SetupTwain - filepath not exist!", MDUtilities.twainAPName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // An early return skips the BeginInvoke below, so the scan job is ended and
                            // the window given back here.
                            AbortScanJob();
                            return;
                        }

                        short wMultiLamp = 3;// back 0 side warm 1 side

                        if (0 == curPreset.lampStatus)
                        {
                            wMultiLamp = 3;
                        }
                        else
                        {
                            wMultiLamp = 4;
                        }

                        double pdExposure = 0.0;

                        // An autoExposure of 0 uses the preset's manual time; otherwise it uses
                        // the time stored by the measurement pass.
                        if (0 == curPreset.autoExposure)
                        {
                            pdExposure = curPreset.manualExposureTime;
                        }
                        else
                        {
                            pdExposure = curPreset.autoExposureTime;
                        }

                        //AFISAPI_EnhanceWholeImage
                        Log.Write("_twain.DataTransferred : AFISAPI_EnhanceWholeImage Start");
                        Log.Write(String.Format("_twain.DataTransferred : AFISAPI_EnhanceWholeImage : filepath = {0}, wMultiLamp = {1}, dExposure = {2}",
                            tmpRawFilepath, wMultiLamp, pdExposure));
                        int nRet = NativeMethods.APPIPLIB.AFISAPI_EnhanceWholeImage(pAFISInstance,
                            tmpRawFilepath, wMultiLamp, pdExposure);
                        Log.Write(String.Format("_twain.DataTransferred : AFISAPI_EnhanceWholeImage End, return {0} (1 : success)", nRet));
                        if (nRet != 1)
                        {
                            MessageBox.Show("SetupTwain - enhance whole image fail!", MDUtilities.twainAPName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            AbortScanJob();
                            return;
                        }


                        // Def 017
                        // 加入計算股線 line 的步驟: drawRulerOnWholeImage()
                        string filename = this.drawRulerOnWholeImage(tmpRawFilepath, ref stAlmedexRawImgHeader);
                        if (string.IsNullOrEmpty(filename))
                        {
                            Log.Write("SetupTwain - _twain.DataTransferred : drawRulerOnWholeImagefail.");
                            MessageBox.Show("SetupTwain - drawRulerOnWholeImage failed!", MDUtilities.twainAPName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            AbortScanJob();
                            return;
                        }

                        // The ruler-drawn file replaces the enhanced raw file under the same name,
                        // so AddImage below reads the image that has rulers.
                        File.Delete(tmpRawFilepath);
                        File.Move(filename, tmpRawFilepath);

                        //2. 存圖
                        string savePath = Path.Combine(settingForm.GetCurrentSelectLocationPath(), DateTime.Now.ToString("yyyyMMddHHmmss") + ".bmp");
                        string datSaveName = Path.Combine(Path.GetDirectoryName(savePath), Path.GetFileNameWithoutExtension(savePath) + ".dat");

                        // Def 017
                        Rectangle cropRect = this.imageViewPicBox.setCropRect(new Rectangle(100, 100, nfingerWidth * (int)stAlmedexRawImgHeader.XResolution,
                                                                                nfingerHeight * (int)stAlmedexRawImgHeader.XResolution), stAlmedexRawImgHeader);
                        int rulerWidth = (int)(this.fRulerW / 2.54f * stAlmedexRawImgHeader.XResolution);
                        // The whole-image rectangle is inset by the ruler width on every edge. At
                        // 500 resolution with a 98 pixel ruler, a 4000 pixel wide image gives a
                        // rectangle 3804 pixels wide starting at 98.
                        Rectangle wholeRect = this.imageViewPicBox.setCropRect(new Rectangle(rulerWidth, rulerWidth, (int)stAlmedexRawImgHeader.dwWidth - rulerWidth * 2
                                                                , (int)stAlmedexRawImgHeader.dwHeight - rulerWidth * 2), stAlmedexRawImgHeader);

                        this.AddImage(tmpRawFilepath, cropRect, wholeRect, true, savePath);

                        thumbnailView.SelectedItems.Clear();
                        // Selects the last item in the list, the one AddImage has just added, so
                        // SaveImage below works on SelectedItems[0].
                        ListViewItem addedItem = thumbnailView.Items[thumbnailView.Items.Count - 1];
                        addedItem.Selected = true;

                        // The crop rectangle given to the view comes from the finger or palm frame
                        // sub-items, depending on the current print type.
                        if ((int)PRINTTYPE.FINGER == zeus.Properties.Settings.Default.PRINT_TYPE)
                        {
                            imageViewPicBox.convertCropRectFromDraw2Paint(new Rectangle(Convert.ToInt32(addedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_X].Text),
                                                                                                    Convert.ToInt32(addedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_Y].Text),
                                                                                                    Convert.ToInt32(addedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_WIDTH].Text),
                                                                                                    Convert.ToInt32(addedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_HEIGHT].Text)));
                        }
                        else
                        {
                            imageViewPicBox.convertCropRectFromDraw2Paint(new Rectangle(Convert.ToInt32(addedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_X].Text),
                                                                                                    Convert.ToInt32(addedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_Y].Text),
                                                                                                    Convert.ToInt32(addedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_WIDTH].Text),
                                                                                                    Convert.ToInt32(addedItem.SubItems[(int)IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_HEIGHT].Text)));
                        }

                        if (!string.IsNullOrEmpty(directoryBucket.currentPath))
                        {
                            SaveSettings(directoryBucket.currentPath);
                        }

                        // Dir
                        SaveDirectory();

                        // Def 017
                        int nSaveImgRet = this.SaveImage(thumbnailView.SelectedItems[0], savePath, AFISAPI.ScannedImageTypes.FINGER_IMAGE, false, true);
                        if ((int)NativeMethods.FUNCTION_RETURN.IMG_SUCCESS == nSaveImgRet)
                        {
                            this.WriteDatForScannedImage(datSaveName, stAlmedexRawImgHeader);
                        }

                        // todayDate is rebuilt in en-US culture with a year-month-day short
                        // pattern, so the next raw file name uses hyphens whatever the user's
                        // locale.
                        CultureInfo ci = CultureInfo.CreateSpecificCulture("en-US");
                        DateTimeFormatInfo dtfo = ci.DateTimeFormat;
                        dtfo.ShortDatePattern = "yyyy-MM-dd";
                        dtfo.ShortTimePattern = "h:mm:ss tt";
                        todayDate = DateTime.Now.ToString("d", dtfo);



                        string tmpProfile = todayDate + lastIndexofthumbnails.ToString("D6");
                        tmpProfile = Path.Combine(directoryBucket.currentPath, tmpProfile + ".raw");

                        // When a file with the next name already exists, AutoAddSuffixToFileName
                        // is asked for a new name. A result of -1 deletes that file; any other
                        // result advances the counter.
                        if (File.Exists(tmpProfile))
                        {
                            int nSuffix = MDUtilities.AutoAddSuffixToFileName(ref tmpProfile, 6);

                            if (-1 == nSuffix)
                            {
                                File.Delete(tmpProfile);
                            }
                            else
                            {
                                lastIndexofthumbnails = lastIndexofthumbnails + 1;
                            }
                        }

                        // Tells the open source which TIFF file to write for the next transfer;
                        // the next SourceDisabled looks for the raw file under this date plus
                        // counter pattern.
                        TWSetupFileXfer setupFile = new TWSetupFileXfer();
                        setupFile.FileName = tmpProfile;
                        setupFile.Format = FileFormat.Tiff;
                        setupFile.VRefNum = 0;
                        _twain.CurrentSource.DGControl.SetupRawFileXfer.CustomSet(setupFile);

                        progressBar.Hide();
                        ScanLog.WriteEnd((Path.GetFileName(savePath)), "Scan Finished");
                    }
                }
                else
                {
                    // When Escape was pressed, the transfer is discarded and every image in the
                    // view is cleared.
                    imageViewPicBox.ClearAllImage(true);
                }
                
                // 判斷 autoExposure 是否等於 1 來執行自動拍照和手動拍照分別第二次掃描
                this.BeginInvoke(new Action(() =>
                {
                    // After a successful measurement pass, another scan is requested and the
                    // counter moves to 2, so the next transfer takes the enhance branch.
                    if (1 == curPreset.autoExposure && 1 == this.autoExposureScanTime && false == isEscapePress) // Auto
                    {
                        IntPtr hwnd = NativeMethods.FindWindow(null, receiveMessage.Text);
                        NativeMethods.PostMessage(hwnd, MDUtilities.MSG_FROM_MAIN_TO_RECEIVE, 0, 0);
                        this.autoExposureScanTime = 2;
                        imageViewPicBox.ClearAllImage(false);
                    }
                    else
                    {
                        // A finished scan reduces the job count. With jobs left, another scan is
                        // posted and the progress bar restarts at 0; otherwise the window controls
                        // are enabled again.
                        this.nScanJobsNumLeft--;
                        if (this.nScanJobsNumLeft > 0)
                        {
                            IntPtr hwnd = NativeMethods.FindWindow(null, receiveMessage.Text);
                            NativeMethods.PostMessage(hwnd, MDUtilities.MSG_FROM_MAIN_TO_RECEIVE, 0, 0);
                            progressBar.Value = 0;
                            progressBar.Show();
                        }
                        else
                        {
                            EnableMainFormUI(true);
                        }

                        imageViewPicBox.ClearScanProgressImage();
                    }

                }));

                NativeMethods.SetForegroundWindow(this.Handle);
	        };
            _twain.TransferReady += (s, e) =>
            {
                PlatformInfo.Current.Log.Info("Transferr ready event on thread " + Thread.CurrentThread.ManagedThreadId);
                // Pending images are cancelled whenever _stopScan is true at the time a transfer
                // becomes ready.
                e.CancelAll = _stopScan;

                // Prepares the view for progressive drawing using the pending image's width,
                // length and X resolution, before DataTransferred sends the data.
                imageViewPicBox.InitGradualImage(e.PendingImageInfo.ImageWidth, e.PendingImageInfo.ImageLength, e.PendingImageInfo.XResolution);
	        };

            PlatformInfo.Current.Log.Info("Setup thread = " + Thread.CurrentThread.ManagedThreadId);
            // Gives the session the context of the calling thread, which is the UI thread when
            // this runs from the constructor.
            _twain.SynchronizationContext = System.Threading.SynchronizationContext.Current;
            // In TWAIN states, 3 means the source manager is open, 4 means a source is open and 5
            // or more means a source is enabled. The manager is opened only below state 3, and
            // setup stops if a source is already enabled.
            if (_twain.State < 3)
            {
                _twain.Open();
            }

            if (_twain.State > 4)
            {
                return;
            }

            if (_twain.State == 4)
            {
                // In state 4 a source is already open, so it is closed before the named source is
                // looked up and opened again.
                _twain.CurrentSource.Close(); // Someone already open the connection, close it and re-open it!
            }


            bool bSrcatTWSM = false;
            foreach (var ds in _twain)
            {
                Log.Write(String.Format("SetupTwain :  {0}", ds.Name));
                if (ds.Name.Equals(MDUtilities.twainDSName))
                {
                    if (ds.Open() == ReturnCode.Failure)
                    {
                        Log.Write(String.Format("SetupTwain : Open Data Source Fail."));
                    }
                    else
                    {
                        Log.Write(String.Format("SetupTwain : Open Data Source Success."));
                    }
                    // The source counts as found once the name matches, even if Open failed; the
                    // failure is only logged.
                    bSrcatTWSM = true;
                    break;
                }
            }

            // With no source of that name, the user is told to install the driver and the process
            // exits.
            if (false == bSrcatTWSM)
            {
                Log.Write(String.Format("SetupTwain End : Please make sure that {0} has been installed successfully", MDUtilities.APName));
                MessageBox.Show(string.Format(MDLocalize.GetString("Msg_DIInstalled"), MDUtilities.APName), MDUtilities.twainAPName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Environment.Exit(0);

                return;
            }
            
            Log.Write("SetupTwain End");
        }
        #endregion
    }

}
