namespace zeus
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.saveasBtn = new System.Windows.Forms.Button();
			this.settingBtn = new System.Windows.Forms.Button();
			this.scanBtn = new System.Windows.Forms.Button();
			this.dir_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.directorylistView = new System.Windows.Forms.ListView();
			this.dir_tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.dirOpenFolderBtn = new System.Windows.Forms.Button();
			this.dirDeleteBtn = new System.Windows.Forms.Button();
			this.dirAddBtn = new System.Windows.Forms.Button();
			this.dirMinimizeBtn = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.thumb_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.thumbnailView = new System.Windows.Forms.ListView();
			this.thumbSortcomboBox = new System.Windows.Forms.ComboBox();
			this.importBtn = new System.Windows.Forms.Button();
			this.deleteBtn = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.maintableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.toptableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.imageViewPicBox = new DDPanBox.DDPanBox();
			this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
			this.help_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.helpBtn = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.settings_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.label2 = new System.Windows.Forms.Label();
			this.open_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.label4 = new System.Windows.Forms.Label();
			this.save_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.label5 = new System.Windows.Forms.Label();
			this.delete_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.label6 = new System.Windows.Forms.Label();
			this.next_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.label8 = new System.Windows.Forms.Label();
			this.nextBtn = new System.Windows.Forms.Button();
			this.previous_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.label7 = new System.Windows.Forms.Label();
			this.prevBtn = new System.Windows.Forms.Button();
			this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
			this.scan_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.label9 = new System.Windows.Forms.Label();
			this.clip_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.label10 = new System.Windows.Forms.Label();
			this.clipBtn = new System.Windows.Forms.Button();
			this.tool_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.print_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.palmradioBtn = new System.Windows.Forms.RadioButton();
			this.fingerradioBtn = new System.Windows.Forms.RadioButton();
			this.infolabel = new System.Windows.Forms.Label();
			this.jobnumlabel = new System.Windows.Forms.Label();
			this.preset_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.preset_tableLayoutPanelEX = new System.Windows.Forms.TableLayoutPanel();
			this.model2chkBox = new System.Windows.Forms.CheckBox();
			this.model4chkBox = new System.Windows.Forms.CheckBox();
			this.model3chkBox = new System.Windows.Forms.CheckBox();
			this.model1chkBox = new System.Windows.Forms.CheckBox();
			this.dir_tableLayoutPanel.SuspendLayout();
			this.dir_tableLayoutPanel2.SuspendLayout();
			this.thumb_tableLayoutPanel.SuspendLayout();
			this.panel1.SuspendLayout();
			this.maintableLayoutPanel.SuspendLayout();
			this.toptableLayoutPanel.SuspendLayout();
			this.tableLayoutPanel6.SuspendLayout();
			this.help_tableLayoutPanel.SuspendLayout();
			this.settings_tableLayoutPanel.SuspendLayout();
			this.open_tableLayoutPanel.SuspendLayout();
			this.save_tableLayoutPanel.SuspendLayout();
			this.delete_tableLayoutPanel.SuspendLayout();
			this.next_tableLayoutPanel.SuspendLayout();
			this.previous_tableLayoutPanel.SuspendLayout();
			this.tableLayoutPanel5.SuspendLayout();
			this.scan_tableLayoutPanel.SuspendLayout();
			this.clip_tableLayoutPanel.SuspendLayout();
			this.tool_tableLayoutPanel.SuspendLayout();
			this.print_tableLayoutPanel.SuspendLayout();
			this.preset_tableLayoutPanel.SuspendLayout();
			this.preset_tableLayoutPanelEX.SuspendLayout();
			this.SuspendLayout();
			// 
			// saveasBtn
			// 
			this.saveasBtn.BackColor = System.Drawing.Color.Transparent;
			this.saveasBtn.BackgroundImage = global::zeus.Properties.Resources.Save;
			resources.ApplyResources(this.saveasBtn, "saveasBtn");
			this.saveasBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.saveasBtn.FlatAppearance.BorderSize = 0;
			this.saveasBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.saveasBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.saveasBtn.Name = "saveasBtn";
			this.saveasBtn.UseVisualStyleBackColor = false;
			this.saveasBtn.Click += new System.EventHandler(this.saveasBtn_Click);
			this.saveasBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.saveasBtn_MouseDown);
			this.saveasBtn.MouseLeave += new System.EventHandler(this.saveasBtn_MouseLeave);
			this.saveasBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.saveasBtn_MouseUp);
			// 
			// settingBtn
			// 
			this.settingBtn.BackColor = System.Drawing.Color.Transparent;
			this.settingBtn.BackgroundImage = global::zeus.Properties.Resources.SettingsNew;
			resources.ApplyResources(this.settingBtn, "settingBtn");
			this.settingBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.settingBtn.FlatAppearance.BorderSize = 0;
			this.settingBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.settingBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.settingBtn.Name = "settingBtn";
			this.settingBtn.UseVisualStyleBackColor = false;
			this.settingBtn.Click += new System.EventHandler(this.settingBtn_Click);
			this.settingBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.settingBtn_MouseDown);
			this.settingBtn.MouseLeave += new System.EventHandler(this.settingBtn_MouseLeave);
			this.settingBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.settingBtn_MouseUp);
			// 
			// scanBtn
			// 
			this.scanBtn.BackColor = System.Drawing.Color.Transparent;
			this.scanBtn.BackgroundImage = global::zeus.Properties.Resources.Scan;
			resources.ApplyResources(this.scanBtn, "scanBtn");
			this.scanBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.scanBtn.FlatAppearance.BorderSize = 0;
			this.scanBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.scanBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.scanBtn.Name = "scanBtn";
			this.scanBtn.UseVisualStyleBackColor = false;
			this.scanBtn.Click += new System.EventHandler(this.scanButton_Click);
			this.scanBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.scanBtn_MouseDown);
			this.scanBtn.MouseLeave += new System.EventHandler(this.scanBtn_MouseLeave);
			this.scanBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.scanBtn_MouseUp);
			// 
			// dir_tableLayoutPanel
			// 
			resources.ApplyResources(this.dir_tableLayoutPanel, "dir_tableLayoutPanel");
			this.dir_tableLayoutPanel.Controls.Add(this.directorylistView, 0, 1);
			this.dir_tableLayoutPanel.Controls.Add(this.dir_tableLayoutPanel2, 0, 0);
			this.dir_tableLayoutPanel.Controls.Add(this.thumb_tableLayoutPanel, 0, 2);
			this.dir_tableLayoutPanel.Name = "dir_tableLayoutPanel";
			// 
			// directorylistView
			// 
			resources.ApplyResources(this.directorylistView, "directorylistView");
			this.directorylistView.BackColor = System.Drawing.SystemColors.Control;
			this.directorylistView.ForeColor = System.Drawing.SystemColors.WindowText;
			this.directorylistView.FullRowSelect = true;
			this.directorylistView.GridLines = true;
			this.directorylistView.HideSelection = false;
			this.directorylistView.Name = "directorylistView";
			this.directorylistView.ShowItemToolTips = true;
			this.directorylistView.TileSize = new System.Drawing.Size(128, 128);
			this.directorylistView.UseCompatibleStateImageBehavior = false;
			this.directorylistView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.directorylistView_ItemSelectionChanged);
			this.directorylistView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.directorylistView_KeyDown);
			// 
			// dir_tableLayoutPanel2
			// 
			this.dir_tableLayoutPanel2.BackColor = System.Drawing.SystemColors.ControlLight;
			resources.ApplyResources(this.dir_tableLayoutPanel2, "dir_tableLayoutPanel2");
			this.dir_tableLayoutPanel2.Controls.Add(this.dirOpenFolderBtn, 4, 0);
			this.dir_tableLayoutPanel2.Controls.Add(this.dirDeleteBtn, 1, 0);
			this.dir_tableLayoutPanel2.Controls.Add(this.dirAddBtn, 2, 0);
			this.dir_tableLayoutPanel2.Controls.Add(this.dirMinimizeBtn, 3, 0);
			this.dir_tableLayoutPanel2.Controls.Add(this.label3, 0, 0);
			this.dir_tableLayoutPanel2.Name = "dir_tableLayoutPanel2";
			// 
			// dirOpenFolderBtn
			// 
			resources.ApplyResources(this.dirOpenFolderBtn, "dirOpenFolderBtn");
			this.dirOpenFolderBtn.FlatAppearance.BorderSize = 0;
			this.dirOpenFolderBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.WhiteSmoke;
			this.dirOpenFolderBtn.Name = "dirOpenFolderBtn";
			this.dirOpenFolderBtn.UseVisualStyleBackColor = true;
			this.dirOpenFolderBtn.Click += new System.EventHandler(this.dirOpenFolderBtn_Click);
			// 
			// dirDeleteBtn
			// 
			resources.ApplyResources(this.dirDeleteBtn, "dirDeleteBtn");
			this.dirDeleteBtn.FlatAppearance.BorderSize = 0;
			this.dirDeleteBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.WhiteSmoke;
			this.dirDeleteBtn.Name = "dirDeleteBtn";
			this.dirDeleteBtn.UseVisualStyleBackColor = true;
			this.dirDeleteBtn.Click += new System.EventHandler(this.dirDeleteBtn_Click);
			// 
			// dirAddBtn
			// 
			resources.ApplyResources(this.dirAddBtn, "dirAddBtn");
			this.dirAddBtn.FlatAppearance.BorderSize = 0;
			this.dirAddBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.WhiteSmoke;
			this.dirAddBtn.Name = "dirAddBtn";
			this.dirAddBtn.UseVisualStyleBackColor = true;
			this.dirAddBtn.Click += new System.EventHandler(this.dirAddBtn_Click);
			// 
			// dirMinimizeBtn
			// 
			resources.ApplyResources(this.dirMinimizeBtn, "dirMinimizeBtn");
			this.dirMinimizeBtn.FlatAppearance.BorderSize = 0;
			this.dirMinimizeBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.WhiteSmoke;
			this.dirMinimizeBtn.Name = "dirMinimizeBtn";
			this.dirMinimizeBtn.UseVisualStyleBackColor = true;
			this.dirMinimizeBtn.Click += new System.EventHandler(this.dirMinimizeBtn_Click);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label3.Name = "label3";
			// 
			// thumb_tableLayoutPanel
			// 
			this.thumb_tableLayoutPanel.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.thumb_tableLayoutPanel, "thumb_tableLayoutPanel");
			this.thumb_tableLayoutPanel.Controls.Add(this.thumbnailView, 0, 1);
			this.thumb_tableLayoutPanel.Controls.Add(this.thumbSortcomboBox, 0, 0);
			this.thumb_tableLayoutPanel.Name = "thumb_tableLayoutPanel";
			// 
			// thumbnailView
			// 
			resources.ApplyResources(this.thumbnailView, "thumbnailView");
			this.thumbnailView.BackColor = System.Drawing.SystemColors.Control;
			this.thumbnailView.GridLines = true;
			this.thumbnailView.HideSelection = false;
			this.thumbnailView.LabelEdit = true;
			this.thumbnailView.Name = "thumbnailView";
			this.thumbnailView.ShowItemToolTips = true;
			this.thumbnailView.TileSize = new System.Drawing.Size(128, 128);
			this.thumbnailView.UseCompatibleStateImageBehavior = false;
			this.thumbnailView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.thumbnailView_ColumnClick);
			this.thumbnailView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.thumbnailView_ItemSelectionChanged);
			this.thumbnailView.Click += new System.EventHandler(this.thumbnailView_Click);
			// 
			// thumbSortcomboBox
			// 
			this.thumbSortcomboBox.BackColor = System.Drawing.SystemColors.Control;
			this.thumbSortcomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.thumbSortcomboBox.FormattingEnabled = true;
			resources.ApplyResources(this.thumbSortcomboBox, "thumbSortcomboBox");
			this.thumbSortcomboBox.Name = "thumbSortcomboBox";
			// 
			// importBtn
			// 
			this.importBtn.BackColor = System.Drawing.Color.Transparent;
			this.importBtn.BackgroundImage = global::zeus.Properties.Resources.Open;
			resources.ApplyResources(this.importBtn, "importBtn");
			this.importBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.importBtn.FlatAppearance.BorderSize = 0;
			this.importBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.importBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.importBtn.Name = "importBtn";
			this.importBtn.UseVisualStyleBackColor = false;
			this.importBtn.Click += new System.EventHandler(this.importBtn_Click);
			this.importBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.importBtn_MouseDown);
			this.importBtn.MouseLeave += new System.EventHandler(this.importBtn_MouseLeave);
			this.importBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.importBtn_MouseUp);
			// 
			// deleteBtn
			// 
			this.deleteBtn.BackColor = System.Drawing.Color.Transparent;
			this.deleteBtn.BackgroundImage = global::zeus.Properties.Resources.Delete;
			resources.ApplyResources(this.deleteBtn, "deleteBtn");
			this.deleteBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.deleteBtn.FlatAppearance.BorderSize = 0;
			this.deleteBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.deleteBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.deleteBtn.Name = "deleteBtn";
			this.deleteBtn.UseVisualStyleBackColor = false;
			this.deleteBtn.Click += new System.EventHandler(this.deleteBtn_Click);
			this.deleteBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.deleteBtn_MouseDown);
			this.deleteBtn.MouseLeave += new System.EventHandler(this.deleteBtn_MouseLeave);
			this.deleteBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.deleteBtn_MouseUp);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.maintableLayoutPanel);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// maintableLayoutPanel
			// 
			resources.ApplyResources(this.maintableLayoutPanel, "maintableLayoutPanel");
			this.maintableLayoutPanel.Controls.Add(this.toptableLayoutPanel, 0, 0);
			this.maintableLayoutPanel.Controls.Add(this.tableLayoutPanel5, 0, 1);
			this.maintableLayoutPanel.Name = "maintableLayoutPanel";
			// 
			// toptableLayoutPanel
			// 
			resources.ApplyResources(this.toptableLayoutPanel, "toptableLayoutPanel");
			this.toptableLayoutPanel.Controls.Add(this.imageViewPicBox, 1, 0);
			this.toptableLayoutPanel.Controls.Add(this.tableLayoutPanel6, 2, 0);
			this.toptableLayoutPanel.Controls.Add(this.dir_tableLayoutPanel, 0, 0);
			this.toptableLayoutPanel.Name = "toptableLayoutPanel";
			// 
			// imageViewPicBox
			// 
			this.imageViewPicBox.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.imageViewPicBox, "imageViewPicBox");
			this.imageViewPicBox.Name = "imageViewPicBox";
			this.imageViewPicBox.realimage = null;
			// 
			// tableLayoutPanel6
			// 
			resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
			this.tableLayoutPanel6.Controls.Add(this.help_tableLayoutPanel, 0, 0);
			this.tableLayoutPanel6.Controls.Add(this.settings_tableLayoutPanel, 0, 1);
			this.tableLayoutPanel6.Controls.Add(this.open_tableLayoutPanel, 0, 2);
			this.tableLayoutPanel6.Controls.Add(this.save_tableLayoutPanel, 0, 3);
			this.tableLayoutPanel6.Controls.Add(this.delete_tableLayoutPanel, 0, 4);
			this.tableLayoutPanel6.Controls.Add(this.next_tableLayoutPanel, 0, 7);
			this.tableLayoutPanel6.Controls.Add(this.previous_tableLayoutPanel, 0, 6);
			this.tableLayoutPanel6.Name = "tableLayoutPanel6";
			// 
			// help_tableLayoutPanel
			// 
			resources.ApplyResources(this.help_tableLayoutPanel, "help_tableLayoutPanel");
			this.help_tableLayoutPanel.Controls.Add(this.helpBtn, 0, 0);
			this.help_tableLayoutPanel.Controls.Add(this.label1, 0, 1);
			this.help_tableLayoutPanel.Name = "help_tableLayoutPanel";
			// 
			// helpBtn
			// 
			this.helpBtn.BackColor = System.Drawing.Color.Transparent;
			this.helpBtn.BackgroundImage = global::zeus.Properties.Resources.Help;
			resources.ApplyResources(this.helpBtn, "helpBtn");
			this.helpBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.helpBtn.FlatAppearance.BorderSize = 0;
			this.helpBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.helpBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.helpBtn.Name = "helpBtn";
			this.helpBtn.UseVisualStyleBackColor = false;
			this.helpBtn.Click += new System.EventHandler(this.helpBtn_Click);
			this.helpBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.helpBtn_MouseDown);
			this.helpBtn.MouseLeave += new System.EventHandler(this.helpBtn_MouseLeave);
			this.helpBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.helpBtn_MouseUp);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// settings_tableLayoutPanel
			// 
			resources.ApplyResources(this.settings_tableLayoutPanel, "settings_tableLayoutPanel");
			this.settings_tableLayoutPanel.Controls.Add(this.label2, 0, 1);
			this.settings_tableLayoutPanel.Controls.Add(this.settingBtn, 0, 0);
			this.settings_tableLayoutPanel.Name = "settings_tableLayoutPanel";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// open_tableLayoutPanel
			// 
			resources.ApplyResources(this.open_tableLayoutPanel, "open_tableLayoutPanel");
			this.open_tableLayoutPanel.Controls.Add(this.label4, 0, 1);
			this.open_tableLayoutPanel.Controls.Add(this.importBtn, 0, 0);
			this.open_tableLayoutPanel.Name = "open_tableLayoutPanel";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// save_tableLayoutPanel
			// 
			resources.ApplyResources(this.save_tableLayoutPanel, "save_tableLayoutPanel");
			this.save_tableLayoutPanel.Controls.Add(this.label5, 0, 1);
			this.save_tableLayoutPanel.Controls.Add(this.saveasBtn, 0, 0);
			this.save_tableLayoutPanel.Name = "save_tableLayoutPanel";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// delete_tableLayoutPanel
			// 
			resources.ApplyResources(this.delete_tableLayoutPanel, "delete_tableLayoutPanel");
			this.delete_tableLayoutPanel.Controls.Add(this.label6, 0, 1);
			this.delete_tableLayoutPanel.Controls.Add(this.deleteBtn, 0, 0);
			this.delete_tableLayoutPanel.Name = "delete_tableLayoutPanel";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// next_tableLayoutPanel
			// 
			resources.ApplyResources(this.next_tableLayoutPanel, "next_tableLayoutPanel");
			this.next_tableLayoutPanel.Controls.Add(this.label8, 0, 1);
			this.next_tableLayoutPanel.Controls.Add(this.nextBtn, 0, 0);
			this.next_tableLayoutPanel.Name = "next_tableLayoutPanel";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// nextBtn
			// 
			this.nextBtn.BackColor = System.Drawing.Color.Transparent;
			this.nextBtn.BackgroundImage = global::zeus.Properties.Resources.Next;
			resources.ApplyResources(this.nextBtn, "nextBtn");
			this.nextBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.nextBtn.FlatAppearance.BorderSize = 0;
			this.nextBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.nextBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.nextBtn.Name = "nextBtn";
			this.nextBtn.UseVisualStyleBackColor = false;
			this.nextBtn.Click += new System.EventHandler(this.nextBtn_Click);
			this.nextBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.nextBtn_MouseDown);
			this.nextBtn.MouseLeave += new System.EventHandler(this.nextBtn_MouseLeave);
			this.nextBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.nextBtn_MouseUp);
			// 
			// previous_tableLayoutPanel
			// 
			resources.ApplyResources(this.previous_tableLayoutPanel, "previous_tableLayoutPanel");
			this.previous_tableLayoutPanel.Controls.Add(this.label7, 0, 1);
			this.previous_tableLayoutPanel.Controls.Add(this.prevBtn, 0, 0);
			this.previous_tableLayoutPanel.Name = "previous_tableLayoutPanel";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// prevBtn
			// 
			this.prevBtn.BackColor = System.Drawing.Color.Transparent;
			this.prevBtn.BackgroundImage = global::zeus.Properties.Resources.Previous;
			resources.ApplyResources(this.prevBtn, "prevBtn");
			this.prevBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.prevBtn.FlatAppearance.BorderSize = 0;
			this.prevBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.prevBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.prevBtn.Name = "prevBtn";
			this.prevBtn.UseVisualStyleBackColor = false;
			this.prevBtn.Click += new System.EventHandler(this.prevBtn_Click);
			this.prevBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.prevBtn_MouseDown);
			this.prevBtn.MouseLeave += new System.EventHandler(this.prevBtn_MouseLeave);
			this.prevBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.prevBtn_MouseUp);
			// 
			// tableLayoutPanel5
			// 
			resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
			this.tableLayoutPanel5.Controls.Add(this.scan_tableLayoutPanel, 0, 0);
			this.tableLayoutPanel5.Controls.Add(this.clip_tableLayoutPanel, 1, 0);
			this.tableLayoutPanel5.Controls.Add(this.tool_tableLayoutPanel, 2, 0);
			this.tableLayoutPanel5.Name = "tableLayoutPanel5";
			// 
			// scan_tableLayoutPanel
			// 
			resources.ApplyResources(this.scan_tableLayoutPanel, "scan_tableLayoutPanel");
			this.scan_tableLayoutPanel.Controls.Add(this.label9, 0, 1);
			this.scan_tableLayoutPanel.Controls.Add(this.scanBtn, 0, 0);
			this.scan_tableLayoutPanel.Name = "scan_tableLayoutPanel";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// clip_tableLayoutPanel
			// 
			resources.ApplyResources(this.clip_tableLayoutPanel, "clip_tableLayoutPanel");
			this.clip_tableLayoutPanel.Controls.Add(this.label10, 0, 1);
			this.clip_tableLayoutPanel.Controls.Add(this.clipBtn, 0, 0);
			this.clip_tableLayoutPanel.Name = "clip_tableLayoutPanel";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// clipBtn
			// 
			this.clipBtn.BackColor = System.Drawing.Color.Transparent;
			this.clipBtn.BackgroundImage = global::zeus.Properties.Resources.Clip;
			resources.ApplyResources(this.clipBtn, "clipBtn");
			this.clipBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.clipBtn.FlatAppearance.BorderSize = 0;
			this.clipBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.clipBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.clipBtn.Name = "clipBtn";
			this.clipBtn.UseVisualStyleBackColor = false;
			this.clipBtn.Click += new System.EventHandler(this.clipBtn_Click);
			this.clipBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.clipBtn_MouseDown);
			this.clipBtn.MouseLeave += new System.EventHandler(this.clipBtn_MouseLeave);
			this.clipBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.clipBtn_MouseUp);
			// 
			// tool_tableLayoutPanel
			// 
			resources.ApplyResources(this.tool_tableLayoutPanel, "tool_tableLayoutPanel");
			this.tool_tableLayoutPanel.Controls.Add(this.print_tableLayoutPanel, 0, 0);
			this.tool_tableLayoutPanel.Controls.Add(this.preset_tableLayoutPanel, 0, 1);
			this.tool_tableLayoutPanel.Name = "tool_tableLayoutPanel";
			// 
			// print_tableLayoutPanel
			// 
			resources.ApplyResources(this.print_tableLayoutPanel, "print_tableLayoutPanel");
			this.print_tableLayoutPanel.Controls.Add(this.palmradioBtn, 1, 0);
			this.print_tableLayoutPanel.Controls.Add(this.fingerradioBtn, 0, 0);
			this.print_tableLayoutPanel.Controls.Add(this.infolabel, 2, 0);
			this.print_tableLayoutPanel.Controls.Add(this.jobnumlabel, 3, 0);
			this.print_tableLayoutPanel.Name = "print_tableLayoutPanel";
			// 
			// palmradioBtn
			// 
			resources.ApplyResources(this.palmradioBtn, "palmradioBtn");
			this.palmradioBtn.Name = "palmradioBtn";
			this.palmradioBtn.UseVisualStyleBackColor = true;
			this.palmradioBtn.CheckedChanged += new System.EventHandler(this.palmradioBtn_CheckedChanged);
			// 
			// fingerradioBtn
			// 
			resources.ApplyResources(this.fingerradioBtn, "fingerradioBtn");
			this.fingerradioBtn.Checked = true;
			this.fingerradioBtn.Name = "fingerradioBtn";
			this.fingerradioBtn.TabStop = true;
			this.fingerradioBtn.UseVisualStyleBackColor = true;
			this.fingerradioBtn.CheckedChanged += new System.EventHandler(this.fingerradioBtn_CheckedChanged);
			// 
			// infolabel
			// 
			resources.ApplyResources(this.infolabel, "infolabel");
			this.infolabel.Name = "infolabel";
			// 
			// jobnumlabel
			// 
			resources.ApplyResources(this.jobnumlabel, "jobnumlabel");
			this.jobnumlabel.Name = "jobnumlabel";
			// 
			// preset_tableLayoutPanel
			// 
			resources.ApplyResources(this.preset_tableLayoutPanel, "preset_tableLayoutPanel");
			this.preset_tableLayoutPanel.Controls.Add(this.progressBar, 1, 0);
			this.preset_tableLayoutPanel.Controls.Add(this.preset_tableLayoutPanelEX, 0, 0);
			this.preset_tableLayoutPanel.Name = "preset_tableLayoutPanel";
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			this.progressBar.Step = 1;
			// 
			// preset_tableLayoutPanelEX
			// 
			resources.ApplyResources(this.preset_tableLayoutPanelEX, "preset_tableLayoutPanelEX");
			this.preset_tableLayoutPanelEX.Controls.Add(this.model2chkBox, 1, 0);
			this.preset_tableLayoutPanelEX.Controls.Add(this.model4chkBox, 3, 0);
			this.preset_tableLayoutPanelEX.Controls.Add(this.model3chkBox, 2, 0);
			this.preset_tableLayoutPanelEX.Controls.Add(this.model1chkBox, 0, 0);
			this.preset_tableLayoutPanelEX.Name = "preset_tableLayoutPanelEX";
			// 
			// model2chkBox
			// 
			resources.ApplyResources(this.model2chkBox, "model2chkBox");
			this.model2chkBox.BackColor = System.Drawing.Color.Transparent;
			this.model2chkBox.BackgroundImage = global::zeus.Properties.Resources.M2;
			this.model2chkBox.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.model2chkBox.FlatAppearance.BorderSize = 0;
			this.model2chkBox.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
			this.model2chkBox.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.model2chkBox.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.model2chkBox.Name = "model2chkBox";
			this.model2chkBox.UseVisualStyleBackColor = false;
			this.model2chkBox.CheckedChanged += new System.EventHandler(this.model2chkBox_CheckedChanged);
			this.model2chkBox.Click += new System.EventHandler(this.model2chkBox_Click);
			this.model2chkBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.model2chkBox_MouseDown);
			this.model2chkBox.MouseLeave += new System.EventHandler(this.model2chkBox_MouseLeave);
			this.model2chkBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.model2chkBox_MouseUp);
			// 
			// model4chkBox
			// 
			resources.ApplyResources(this.model4chkBox, "model4chkBox");
			this.model4chkBox.BackColor = System.Drawing.Color.Transparent;
			this.model4chkBox.BackgroundImage = global::zeus.Properties.Resources.M4;
			this.model4chkBox.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.model4chkBox.FlatAppearance.BorderSize = 0;
			this.model4chkBox.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
			this.model4chkBox.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.model4chkBox.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.model4chkBox.Name = "model4chkBox";
			this.model4chkBox.UseVisualStyleBackColor = false;
			this.model4chkBox.CheckedChanged += new System.EventHandler(this.model4chkBox_CheckedChanged);
			this.model4chkBox.Click += new System.EventHandler(this.model4chkBox_Click);
			this.model4chkBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.model4chkBox_MouseDown);
			this.model4chkBox.MouseLeave += new System.EventHandler(this.model4chkBox_MouseLeave);
			this.model4chkBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.model4chkBox_MouseMove);
			// 
			// model3chkBox
			// 
			resources.ApplyResources(this.model3chkBox, "model3chkBox");
			this.model3chkBox.BackColor = System.Drawing.Color.Transparent;
			this.model3chkBox.BackgroundImage = global::zeus.Properties.Resources.M3;
			this.model3chkBox.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.model3chkBox.FlatAppearance.BorderSize = 0;
			this.model3chkBox.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
			this.model3chkBox.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.model3chkBox.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.model3chkBox.Name = "model3chkBox";
			this.model3chkBox.UseVisualStyleBackColor = false;
			this.model3chkBox.CheckedChanged += new System.EventHandler(this.model3chkBox_CheckedChanged);
			this.model3chkBox.Click += new System.EventHandler(this.model3chkBox_Click);
			this.model3chkBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.model3chkBox_MouseDown);
			this.model3chkBox.MouseLeave += new System.EventHandler(this.model3chkBox_MouseLeave);
			this.model3chkBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.model3chkBox_MouseUp);
			// 
			// model1chkBox
			// 
			resources.ApplyResources(this.model1chkBox, "model1chkBox");
			this.model1chkBox.BackColor = System.Drawing.Color.Transparent;
			this.model1chkBox.BackgroundImage = global::zeus.Properties.Resources.M1;
			this.model1chkBox.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.model1chkBox.FlatAppearance.BorderSize = 0;
			this.model1chkBox.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
			this.model1chkBox.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.model1chkBox.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.model1chkBox.Name = "model1chkBox";
			this.model1chkBox.UseVisualStyleBackColor = false;
			this.model1chkBox.CheckedChanged += new System.EventHandler(this.model1chkBox_CheckedChanged);
			this.model1chkBox.Click += new System.EventHandler(this.model1chkBox_Click);
			this.model1chkBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.model1chkBox_MouseDown);
			this.model1chkBox.MouseLeave += new System.EventHandler(this.model1chkBox_MouseLeave);
			this.model1chkBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.model1chkBox_MouseUp);
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			this.dir_tableLayoutPanel.ResumeLayout(false);
			this.dir_tableLayoutPanel2.ResumeLayout(false);
			this.dir_tableLayoutPanel2.PerformLayout();
			this.thumb_tableLayoutPanel.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.maintableLayoutPanel.ResumeLayout(false);
			this.toptableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel6.ResumeLayout(false);
			this.help_tableLayoutPanel.ResumeLayout(false);
			this.help_tableLayoutPanel.PerformLayout();
			this.settings_tableLayoutPanel.ResumeLayout(false);
			this.settings_tableLayoutPanel.PerformLayout();
			this.open_tableLayoutPanel.ResumeLayout(false);
			this.open_tableLayoutPanel.PerformLayout();
			this.save_tableLayoutPanel.ResumeLayout(false);
			this.save_tableLayoutPanel.PerformLayout();
			this.delete_tableLayoutPanel.ResumeLayout(false);
			this.delete_tableLayoutPanel.PerformLayout();
			this.next_tableLayoutPanel.ResumeLayout(false);
			this.next_tableLayoutPanel.PerformLayout();
			this.previous_tableLayoutPanel.ResumeLayout(false);
			this.previous_tableLayoutPanel.PerformLayout();
			this.tableLayoutPanel5.ResumeLayout(false);
			this.scan_tableLayoutPanel.ResumeLayout(false);
			this.scan_tableLayoutPanel.PerformLayout();
			this.clip_tableLayoutPanel.ResumeLayout(false);
			this.clip_tableLayoutPanel.PerformLayout();
			this.tool_tableLayoutPanel.ResumeLayout(false);
			this.print_tableLayoutPanel.ResumeLayout(false);
			this.print_tableLayoutPanel.PerformLayout();
			this.preset_tableLayoutPanel.ResumeLayout(false);
			this.preset_tableLayoutPanelEX.ResumeLayout(false);
			this.preset_tableLayoutPanelEX.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
