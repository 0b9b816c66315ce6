using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace dummyReader
{
    partial class FormMain
    {
        /// <summary>
        /// The status and control images are blank placeholders: imageListStatus 0 connected and
        /// 1 not connected; imageListControls 0 play and 3 pause.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.radPageViewMain = new RadPageView();
            this.radPageRun = new RadPageViewPage();
            this.radPageSetup = new RadPageViewPage();
            this.radPageAP = new RadPageViewPage();
            this.groupBox1 = new GroupBox();
            this.textBoxClock = new TextBox();
            this.textBoxStatus = new TextBox();
            this.label15 = new Label();
            this.numericUpDownDatafeedInterval = new NumericUpDown();
            this.label16 = new Label();
            this.radButtonPlayPause = new RadButton();
            this.radButtonReadNow = new RadButton();
            this.label10 = new Label();
            this.pictureBoxDBStatus = new PictureBox();
            this.groupBox5 = new GroupBox();
            this.label1 = new Label();
            this.textBoxInstance = new TextBox();
            this.radGroupBox1 = new RadGroupBox();
            this.label2 = new Label();
            this.textBoxFlowURL = new TextBox();
            this.radButtonGetDBInfo = new RadButton();
            this.groupBox3 = new GroupBox();
            this.label4 = new Label();
            this.textBoxMysqlServer = new TextBox();
            this.label8 = new Label();
            this.textBoxMysqlDatabase = new TextBox();
            this.label6 = new Label();
            this.textBoxMysqlUserid = new TextBox();
            this.label7 = new Label();
            this.textBoxMysqlPassword = new TextBox();
            this.radButtonTestDBConnect = new RadButton();
            this.radGroupBox2 = new RadGroupBox();
            this.label3 = new Label();
            this.comboBoxContentGroup = new ComboBox();
            this.label5 = new Label();
            this.textBoxApikey = new TextBox();
            this.gridTopics = new RadGridView();
            this.imageListStatus = new ImageList(this.components);
            this.imageListControls = new ImageList(this.components);
            this.timerDatafeed = new Timer(this.components);
            this.timerTestDatabase = new Timer(this.components);
            this.toolTip = new ToolTip(this.components);
            this.bgWorkerDatafeed = new BackgroundWorker();
            this.bgWorkerLoading = new BackgroundWorker();
            this.bgWorkerTestDatabase = new BackgroundWorker();
            ((ISupportInitialize)(this.numericUpDownDatafeedInterval)).BeginInit();
            ((ISupportInitialize)(this.pictureBoxDBStatus)).BeginInit();
            ((ISupportInitialize)(this.gridTopics)).BeginInit();
            this.SuspendLayout();
            // 
            // radPageViewMain
            // 
            this.radPageViewMain.Controls.Add(this.radPageRun);
            this.radPageViewMain.Controls.Add(this.radPageSetup);
            this.radPageViewMain.Controls.Add(this.radPageAP);
            this.radPageViewMain.Dock = DockStyle.Fill;
            this.radPageViewMain.Name = "radPageViewMain";
            // 
            // radPageRun
            // 
            this.radPageRun.Controls.Add(this.groupBox1);
            this.radPageRun.Name = "radPageRun";
            this.radPageRun.Text = "Run";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBoxClock);
            this.groupBox1.Controls.Add(this.textBoxStatus);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Controls.Add(this.numericUpDownDatafeedInterval);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.radButtonPlayPause);
            this.groupBox1.Controls.Add(this.radButtonReadNow);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.pictureBoxDBStatus);
            this.groupBox1.Location = new Point(8, 8);
            this.groupBox1.Size = new Size(420, 200);
            this.groupBox1.Text = "Datafeed";
            // 
            // textBoxClock
            // 
            this.textBoxClock.Location = new Point(12, 24);
            this.textBoxClock.Name = "textBoxClock";
            this.textBoxClock.ReadOnly = true;
            this.textBoxClock.Size = new Size(60, 20);
            // 
            // textBoxStatus
            // 
            this.textBoxStatus.Location = new Point(80, 24);
            this.textBoxStatus.Name = "textBoxStatus";
            this.textBoxStatus.ReadOnly = true;
            this.textBoxStatus.Size = new Size(326, 20);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new Point(12, 62);
            this.label15.Text = "Read every";
            // 
            // numericUpDownDatafeedInterval
            // 
            this.numericUpDownDatafeedInterval.Location = new Point(90, 60);
            this.numericUpDownDatafeedInterval.Maximum = 1440;
            this.numericUpDownDatafeedInterval.Minimum = 1;
            this.numericUpDownDatafeedInterval.Name = "numericUpDownDatafeedInterval";
            this.numericUpDownDatafeedInterval.Size = new Size(60, 20);
            this.numericUpDownDatafeedInterval.Value = 15;
            this.numericUpDownDatafeedInterval.ValueChanged += new System.EventHandler(this.numericUpDownDatafeedInterval_ValueChanged);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new Point(156, 62);
            this.label16.Text = "minutes";
            // 
            // radButtonPlayPause
            // 
            this.radButtonPlayPause.ImageIndex = 0;
            this.radButtonPlayPause.ImageList = this.imageListControls;
            this.radButtonPlayPause.Location = new Point(12, 100);
            this.radButtonPlayPause.Name = "radButtonPlayPause";
            this.radButtonPlayPause.Size = new Size(110, 40);
            this.radButtonPlayPause.Text = "Play/Pause";
            this.radButtonPlayPause.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.toolTip.SetToolTip(this.radButtonPlayPause, "Start or stop the reader");
            this.radButtonPlayPause.Click += new System.EventHandler(this.radButtonPlayPause_Click);
            // 
            // radButtonReadNow
            // 
            this.radButtonReadNow.Enabled = false;
            this.radButtonReadNow.Location = new Point(130, 100);
            this.radButtonReadNow.Name = "radButtonReadNow";
            this.radButtonReadNow.Size = new Size(110, 40);
            this.radButtonReadNow.Text = "Read Now";
            this.toolTip.SetToolTip(this.radButtonReadNow, "Read the feeds now");
            this.radButtonReadNow.Click += new System.EventHandler(this.buttonReadNow_Click);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(12, 162);
            this.label10.Text = "Database";
            // 
            // pictureBoxDBStatus
            // 
            this.pictureBoxDBStatus.Location = new Point(80, 156);
            this.pictureBoxDBStatus.Name = "pictureBoxDBStatus";
            this.pictureBoxDBStatus.Size = new Size(24, 24);
            this.toolTip.SetToolTip(this.pictureBoxDBStatus, "Database connection");
            // 
            // radPageSetup
            // 
            this.radPageSetup.Controls.Add(this.groupBox5);
            this.radPageSetup.Controls.Add(this.radGroupBox1);
            this.radPageSetup.Controls.Add(this.groupBox3);
            this.radPageSetup.Controls.Add(this.radGroupBox2);
            this.radPageSetup.Name = "radPageSetup";
            this.radPageSetup.Text = "Setup";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.label1);
            this.groupBox5.Controls.Add(this.textBoxInstance);
            this.groupBox5.Location = new Point(8, 8);
            this.groupBox5.Size = new Size(420, 50);
            this.groupBox5.Text = "Instance";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 22);
            this.label1.Text = "Name";
            // 
            // textBoxInstance
            // 
            this.textBoxInstance.Location = new Point(110, 20);
            this.textBoxInstance.Name = "textBoxInstance";
            this.textBoxInstance.Size = new Size(296, 20);
            this.textBoxInstance.TextChanged += new System.EventHandler(this.textBoxInstance_TextChanged);
            // 
            // radGroupBox1
            // 
            this.radGroupBox1.Controls.Add(this.label2);
            this.radGroupBox1.Controls.Add(this.textBoxFlowURL);
            this.radGroupBox1.Controls.Add(this.radButtonGetDBInfo);
            this.radGroupBox1.Location = new Point(8, 64);
            this.radGroupBox1.Size = new Size(420, 50);
            this.radGroupBox1.Text = "Flow";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 22);
            this.label2.Text = "Flow URL";
            // 
            // textBoxFlowURL
            // 
            this.textBoxFlowURL.Location = new Point(110, 20);
            this.textBoxFlowURL.Name = "textBoxFlowURL";
            this.textBoxFlowURL.Size = new Size(196, 20);
            this.textBoxFlowURL.TextChanged += new System.EventHandler(this.textBoxFlowURL_TextChanged);
            // 
            // radButtonGetDBInfo
            // 
            this.radButtonGetDBInfo.Location = new Point(312, 18);
            this.radButtonGetDBInfo.Name = "radButtonGetDBInfo";
            this.radButtonGetDBInfo.Size = new Size(94, 24);
            this.radButtonGetDBInfo.Text = "Get DB Info";
            this.radButtonGetDBInfo.Click += new System.EventHandler(this.radButtonGetDBInfo_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.textBoxMysqlServer);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.textBoxMysqlDatabase);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.textBoxMysqlUserid);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.textBoxMysqlPassword);
            this.groupBox3.Controls.Add(this.radButtonTestDBConnect);
            this.groupBox3.Location = new Point(8, 120);
            this.groupBox3.Size = new Size(420, 130);
            this.groupBox3.Text = "MySQL";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(12, 22);
            this.label4.Text = "Server";
            // 
            // textBoxMysqlServer
            // 
            this.textBoxMysqlServer.Location = new Point(110, 20);
            this.textBoxMysqlServer.Name = "textBoxMysqlServer";
            this.textBoxMysqlServer.Size = new Size(196, 20);
            this.textBoxMysqlServer.TextChanged += new System.EventHandler(this.textBoxMysqlServer_TextChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(12, 48);
            this.label8.Text = "Database";
            // 
            // textBoxMysqlDatabase
            // 
            this.textBoxMysqlDatabase.Location = new Point(110, 46);
            this.textBoxMysqlDatabase.Name = "textBoxMysqlDatabase";
            this.textBoxMysqlDatabase.Size = new Size(196, 20);
            this.textBoxMysqlDatabase.TextChanged += new System.EventHandler(this.textBoxMysqlDatabase_TextChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(12, 74);
            this.label6.Text = "User";
            // 
            // textBoxMysqlUserid
            // 
            this.textBoxMysqlUserid.Location = new Point(110, 72);
            this.textBoxMysqlUserid.Name = "textBoxMysqlUserid";
            this.textBoxMysqlUserid.Size = new Size(196, 20);
            this.textBoxMysqlUserid.TextChanged += new System.EventHandler(this.textBoxMysqlUserid_TextChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(12, 100);
            this.label7.Text = "Password";
            // 
            // textBoxMysqlPassword
            // 
            this.textBoxMysqlPassword.Location = new Point(110, 98);
            this.textBoxMysqlPassword.Name = "textBoxMysqlPassword";
            this.textBoxMysqlPassword.Size = new Size(196, 20);
            this.textBoxMysqlPassword.UseSystemPasswordChar = true;
            this.textBoxMysqlPassword.TextChanged += new System.EventHandler(this.textBoxMysqlPassword_TextChanged);
            // 
            // radButtonTestDBConnect
            // 
            this.radButtonTestDBConnect.Location = new Point(312, 96);
            this.radButtonTestDBConnect.Name = "radButtonTestDBConnect";
            this.radButtonTestDBConnect.Size = new Size(94, 24);
            this.radButtonTestDBConnect.Text = "Test";
            this.radButtonTestDBConnect.Click += new System.EventHandler(this.buttonTestDBConnect_Click);
            // 
            // radGroupBox2
            // 
            this.radGroupBox2.Controls.Add(this.label3);
            this.radGroupBox2.Controls.Add(this.comboBoxContentGroup);
            this.radGroupBox2.Location = new Point(8, 256);
            this.radGroupBox2.Size = new Size(420, 50);
            this.radGroupBox2.Text = "Content";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 22);
            this.label3.Text = "Content group";
            // 
            // comboBoxContentGroup
            // 
            this.comboBoxContentGroup.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxContentGroup.Enabled = false;
            this.comboBoxContentGroup.Location = new Point(110, 20);
            this.comboBoxContentGroup.Name = "comboBoxContentGroup";
            this.comboBoxContentGroup.Size = new Size(196, 21);
            this.comboBoxContentGroup.SelectedIndexChanged += new System.EventHandler(this.comboBoxContentGroup_SelectedIndexChanged);
            // 
            // radPageAP
            // 
            this.radPageAP.Controls.Add(this.gridTopics);
            this.radPageAP.Controls.Add(this.label5);
            this.radPageAP.Controls.Add(this.textBoxApikey);
            this.radPageAP.Name = "radPageAP";
            this.radPageAP.Text = "AP";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(8, 12);
            this.label5.Text = "API key";
            // 
            // textBoxApikey
            // 
            this.textBoxApikey.Location = new Point(70, 10);
            this.textBoxApikey.Name = "textBoxApikey";
            this.textBoxApikey.Size = new Size(358, 20);
            this.textBoxApikey.TextChanged += new System.EventHandler(this.textBoxApikey_TextChanged);
            // 
            // gridTopics
            // 
            this.gridTopics.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.gridTopics.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "", Width = 30 });
            this.gridTopics.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Topic", ReadOnly = true, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
            this.gridTopics.Location = new Point(8, 40);
            this.gridTopics.Name = "gridTopics";
            this.gridTopics.RowHeadersVisible = false;
            this.gridTopics.Size = new Size(420, 266);
            // 
            // imageListStatus
            // 
            this.imageListStatus.Images.AddRange(new Image[] { new Bitmap(16, 16), new Bitmap(16, 16) });
            // 
            // imageListControls
            // 
            this.imageListControls.Images.AddRange(new Image[] { new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16) });
            // 
            // timerDatafeed
            // 
            this.timerDatafeed.Interval = 1000;
            this.timerDatafeed.Tick += new System.EventHandler(this.timerDatafeed_Tick);
            // 
            // timerTestDatabase
            // 
            this.timerTestDatabase.Interval = 10000;
            this.timerTestDatabase.Tick += new System.EventHandler(this.timerTestDatabase_Tick);
            // 
            // bgWorkerDatafeed
            // 
            this.bgWorkerDatafeed.DoWork += new DoWorkEventHandler(this.backgroundWorkerDatafeed_DoWork);
            this.bgWorkerDatafeed.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerDatafeed_RunWorkerCompleted);
            // 
            // bgWorkerLoading
            // 
            this.bgWorkerLoading.DoWork += new DoWorkEventHandler(this.bgWorkerLoading_DoWork);
            this.bgWorkerLoading.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bgWorkerLoading_RunWorkerCompleted);
            // 
            // bgWorkerTestDatabase
            // 
            this.bgWorkerTestDatabase.DoWork += new DoWorkEventHandler(this.bgWorkerTestDatabase_DoWork);
            this.bgWorkerTestDatabase.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bgWorkerTestDatabase_RunWorkerCompleted);
            // 
            // FormMain
            // 
            this.ClientSize = new Size(444, 346);
            this.Controls.Add(this.radPageViewMain);
            this.Name = "FormMain";
            this.Text = "Reader";
            this.FormClosing += new FormClosingEventHandler(this.FormMain_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.FormMain_FormClosed);
            this.Load += new System.EventHandler(this.FormMain_Load);
            ((ISupportInitialize)(this.numericUpDownDatafeedInterval)).EndInit();
            ((ISupportInitialize)(this.pictureBoxDBStatus)).EndInit();
            ((ISupportInitialize)(this.gridTopics)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
