namespace PHprogrammer
{
    public partial class PHprogForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gbSetingsCh1 = new System.Windows.Forms.GroupBox();
            this.gbSetingsCh2 = new System.Windows.Forms.GroupBox();
            this.lIpick1 = new System.Windows.Forms.Label();
            this.udIpick1 = new System.Windows.Forms.NumericUpDown();
            this.lIhold1 = new System.Windows.Forms.Label();
            this.udIhold1 = new System.Windows.Forms.NumericUpDown();
            this.lTpick1 = new System.Windows.Forms.Label();
            this.udTpick1 = new System.Windows.Forms.NumericUpDown();
            this.lIpick2 = new System.Windows.Forms.Label();
            this.udIpick2 = new System.Windows.Forms.NumericUpDown();
            this.lIhold2 = new System.Windows.Forms.Label();
            this.udIhold2 = new System.Windows.Forms.NumericUpDown();
            this.lTpick2 = new System.Windows.Forms.Label();
            this.udTpick2 = new System.Windows.Forms.NumericUpDown();
            this.lMode = new System.Windows.Forms.Label();
            this.cbProgMode = new System.Windows.Forms.ComboBox();
            this.lIlimit = new System.Windows.Forms.Label();
            this.cbIlimit = new System.Windows.Forms.ComboBox();
            this.lIlimitRead = new System.Windows.Forms.Label();
            this.lVin = new System.Windows.Forms.Label();
            this.tb_Vin = new System.Windows.Forms.TextBox();
            this.bWrite = new System.Windows.Forms.Button();
            this.bT_Bipolar = new System.Windows.Forms.Button();
            this.bT_Dual = new System.Windows.Forms.Button();
            this.bT_Paralel = new System.Windows.Forms.Button();
            this.bStart1 = new System.Windows.Forms.Button();
            this.bStop1 = new System.Windows.Forms.Button();
            this.bStart2 = new System.Windows.Forms.Button();
            this.bStop2 = new System.Windows.Forms.Button();
            this.bStartNeg = new System.Windows.Forms.Button();
            this.bStart2s = new System.Windows.Forms.Button();
            this.bGraph = new System.Windows.Forms.Button();
            this.bGraph2dir = new System.Windows.Forms.Button();
            this.cBpNeg_Ch2 = new System.Windows.Forms.CheckBox();
            this.cSmoothing = new System.Windows.Forms.CheckBox();
            this.cXlsxEn = new System.Windows.Forms.CheckBox();
            this.cPNGexport = new System.Windows.Forms.CheckBox();
            this.lPreset = new System.Windows.Forms.Label();
            this.tbPresetName = new System.Windows.Forms.TextBox();
            this.lSerial = new System.Windows.Forms.Label();
            this.udSerial = new System.Windows.Forms.NumericUpDown();
            this.lTmark1 = new System.Windows.Forms.Label();
            this.udTmark1 = new System.Windows.Forms.NumericUpDown();
            this.lTmark2 = new System.Windows.Forms.Label();
            this.udTmark2 = new System.Windows.Forms.NumericUpDown();
            this.bReconnect = new System.Windows.Forms.Button();
            this.lDisconnectCnt = new System.Windows.Forms.Label();
            this.panelZalrotec = new System.Windows.Forms.Panel();
            this.gbMeasCh1 = new System.Windows.Forms.GroupBox();
            this.lMeas1 = new System.Windows.Forms.Label();
            this.gbMeasCh2 = new System.Windows.Forms.GroupBox();
            this.lMeas2 = new System.Windows.Forms.Label();
            this.PanelGraph = new System.Windows.Forms.Panel();
            this.gbTest = new System.Windows.Forms.GroupBox();
            this.bTest1 = new System.Windows.Forms.Button();
            this.bTest2 = new System.Windows.Forms.Button();
            this.bTest3 = new System.Windows.Forms.Button();
            this.bTest4 = new System.Windows.Forms.Button();
            this.lDuty = new System.Windows.Forms.Label();
            this.trDuty = new System.Windows.Forms.TrackBar();
            this.ltrDuty = new System.Windows.Forms.Label();
            this.gbCyclicTest = new System.Windows.Forms.GroupBox();
            this.lCycleTon = new System.Windows.Forms.Label();
            this.udCycleTon = new System.Windows.Forms.NumericUpDown();
            this.lCycleToff = new System.Windows.Forms.Label();
            this.udCycleToff = new System.Windows.Forms.NumericUpDown();
            this.lMaxCycles = new System.Windows.Forms.Label();
            this.udMaxCycles = new System.Windows.Forms.NumericUpDown();
            this.lCycleCount = new System.Windows.Forms.Label();
            this.bCycleStart = new System.Windows.Forms.Button();
            this.bCycleStop = new System.Windows.Forms.Button();
            this.lCycleStatus = new System.Windows.Forms.Label();
            this.bTimerStart = new System.Windows.Forms.Button();
            this.bTimerStop = new System.Windows.Forms.Button();
            this.bTimerCamStart = new System.Windows.Forms.Button();
            this.bShutter = new System.Windows.Forms.Button();
            this.bHStest = new System.Windows.Forms.Button();
            this.bMovie = new System.Windows.Forms.Button();
            this.cHScamOn = new System.Windows.Forms.CheckBox();
            this.lHScamDelay = new System.Windows.Forms.Label();
            this.udHScamDelay = new System.Windows.Forms.NumericUpDown();
            this.lBrightness = new System.Windows.Forms.Label();
            this.trBrightness = new System.Windows.Forms.TrackBar();
            this.lHScamErr = new System.Windows.Forms.Label();
            this.lMsg = new System.Windows.Forms.Label();
            this.panel_Img = new System.Windows.Forms.Panel();
            this.Timer1 = new System.Windows.Forms.Timer(this.components);
            this.gbSetingsCh1.Controls.AddRange(new System.Windows.Forms.Control[] { this.lIpick1, this.udIpick1, this.lIhold1, this.udIhold1, this.lTpick1, this.udTpick1 });
            this.gbSetingsCh1.Location = new System.Drawing.Point(10, 10);
            this.gbSetingsCh1.Size = new System.Drawing.Size(180, 110);
            this.gbSetingsCh1.Text = "Settings Ch1";
            this.gbSetingsCh2.Controls.AddRange(new System.Windows.Forms.Control[] { this.lIpick2, this.udIpick2, this.lIhold2, this.udIhold2, this.lTpick2, this.udTpick2 });
            this.gbSetingsCh2.Location = new System.Drawing.Point(10, 125);
            this.gbSetingsCh2.Size = new System.Drawing.Size(180, 110);
            this.gbSetingsCh2.Text = "Settings Ch2";
            this.lIpick1.Location = new System.Drawing.Point(8, 22);
            this.lIpick1.Size = new System.Drawing.Size(75, 20);
            this.lIpick1.Text = "Ipick [A]";
            this.udIpick1.Location = new System.Drawing.Point(90, 20);
            this.udIpick1.Size = new System.Drawing.Size(80, 20);
            this.udIpick1.DecimalPlaces = 1;
            this.udIpick1.Increment = 0.1M;
            this.udIpick1.Maximum = 25.5M;
            this.lIhold1.Location = new System.Drawing.Point(8, 52);
            this.lIhold1.Size = new System.Drawing.Size(75, 20);
            this.lIhold1.Text = "Ihold [A]";
            this.udIhold1.Location = new System.Drawing.Point(90, 50);
            this.udIhold1.Size = new System.Drawing.Size(80, 20);
            this.udIhold1.DecimalPlaces = 1;
            this.udIhold1.Increment = 0.1M;
            this.udIhold1.Maximum = 25.5M;
            this.lTpick1.Location = new System.Drawing.Point(8, 82);
            this.lTpick1.Size = new System.Drawing.Size(75, 20);
            this.lTpick1.Text = "Tpick [ms]";
            this.udTpick1.Location = new System.Drawing.Point(90, 80);
            this.udTpick1.Size = new System.Drawing.Size(80, 20);
            this.udTpick1.Increment = 2;
            this.udTpick1.Minimum = 2;
            this.udTpick1.Maximum = 510;
            this.udTpick1.Validating += new System.ComponentModel.CancelEventHandler(this.udTpick1_Validating);
            this.lIpick2.Location = new System.Drawing.Point(8, 22);
            this.lIpick2.Size = new System.Drawing.Size(75, 20);
            this.lIpick2.Text = "Ipick [A]";
            this.udIpick2.Location = new System.Drawing.Point(90, 20);
            this.udIpick2.Size = new System.Drawing.Size(80, 20);
            this.udIpick2.DecimalPlaces = 1;
            this.udIpick2.Increment = 0.1M;
            this.udIpick2.Maximum = 25.5M;
            this.lIhold2.Location = new System.Drawing.Point(8, 52);
            this.lIhold2.Size = new System.Drawing.Size(75, 20);
            this.lIhold2.Text = "Ihold [A]";
            this.udIhold2.Location = new System.Drawing.Point(90, 50);
            this.udIhold2.Size = new System.Drawing.Size(80, 20);
            this.udIhold2.DecimalPlaces = 1;
            this.udIhold2.Increment = 0.1M;
            this.udIhold2.Maximum = 25.5M;
            this.lTpick2.Location = new System.Drawing.Point(8, 82);
            this.lTpick2.Size = new System.Drawing.Size(75, 20);
            this.lTpick2.Text = "Tpick [ms]";
            this.udTpick2.Location = new System.Drawing.Point(90, 80);
            this.udTpick2.Size = new System.Drawing.Size(80, 20);
            this.udTpick2.Increment = 2;
            this.udTpick2.Minimum = 2;
            this.udTpick2.Maximum = 510;
            this.udTpick2.Validating += new System.ComponentModel.CancelEventHandler(this.udTpick2_Validating);
            this.lMode.Location = new System.Drawing.Point(200, 15);
            this.lMode.Size = new System.Drawing.Size(55, 20);
            this.lMode.Text = "Mode";
            this.cbProgMode.Location = new System.Drawing.Point(260, 12);
            this.cbProgMode.Size = new System.Drawing.Size(110, 21);
            this.cbProgMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbProgMode.Items.AddRange(new object[] { "Bipolar", "Single", "Dual output", "Parallel" });
            this.cbProgMode.SelectedIndex = 0;
            this.lIlimit.Location = new System.Drawing.Point(200, 45);
            this.lIlimit.Size = new System.Drawing.Size(55, 20);
            this.lIlimit.Text = "I limit";
            this.cbIlimit.Location = new System.Drawing.Point(260, 42);
            this.cbIlimit.Size = new System.Drawing.Size(110, 21);
            this.cbIlimit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbIlimit.Items.AddRange(new object[] { "18 A", "19 A", "20 A", "21 A", "22 A", "23 A", "24 A", "25 A" });
            this.cbIlimit.SelectedIndex = 3;
            this.lIlimitRead.Location = new System.Drawing.Point(200, 75);
            this.lIlimitRead.Size = new System.Drawing.Size(170, 20);
            this.lVin.Location = new System.Drawing.Point(200, 102);
            this.lVin.Size = new System.Drawing.Size(55, 20);
            this.lVin.Text = "Vin";
            this.tb_Vin.Location = new System.Drawing.Point(260, 99);
            this.tb_Vin.Size = new System.Drawing.Size(110, 20);
            this.tb_Vin.ReadOnly = true;
            this.bWrite.Location = new System.Drawing.Point(200, 130);
            this.bWrite.Text = "Write";
            this.bWrite.Click += new System.EventHandler(this.bWrite_Click);
            this.bT_Bipolar.Location = new System.Drawing.Point(200, 165);
            this.bT_Bipolar.Text = "Bipolar";
            this.bT_Bipolar.Click += new System.EventHandler(this.bT_Bipolar_Click);
            this.bT_Dual.Location = new System.Drawing.Point(280, 165);
            this.bT_Dual.Text = "Dual";
            this.bT_Dual.Click += new System.EventHandler(this.bT_Dual_Click);
            this.bT_Paralel.Location = new System.Drawing.Point(200, 195);
            this.bT_Paralel.Text = "Parallel";
            this.bT_Paralel.Click += new System.EventHandler(this.bT_Paralel_Click);
            this.bStart1.Location = new System.Drawing.Point(450, 12);
            this.bStart1.Text = "Start";
            this.bStart1.Click += new System.EventHandler(this.bStart1_Click);
            this.bStop1.Location = new System.Drawing.Point(530, 12);
            this.bStop1.Text = "Stop";
            this.bStop1.Click += new System.EventHandler(this.bStop1_Click);
            this.bStart2.Location = new System.Drawing.Point(450, 42);
            this.bStart2.Text = "Start2";
            this.bStart2.Click += new System.EventHandler(this.bStart2_Click);
            this.bStop2.Location = new System.Drawing.Point(530, 42);
            this.bStop2.Text = "Stop2";
            this.bStop2.Click += new System.EventHandler(this.bStop2_Click);
            this.bStartNeg.Location = new System.Drawing.Point(450, 72);
            this.bStartNeg.Text = "Start-";
            this.bStartNeg.Click += new System.EventHandler(this.bStartNeg_Click);
            this.bStart2s.Location = new System.Drawing.Point(530, 72);
            this.bStart2s.Text = "Start 2s";
            this.bStart2s.Click += new System.EventHandler(this.bStart2s_Click);
            this.bGraph.Location = new System.Drawing.Point(450, 102);
            this.bGraph.Text = "Graph";
            this.bGraph.Click += new System.EventHandler(this.bGraph_Click);
            this.bGraph2dir.Location = new System.Drawing.Point(530, 102);
            this.bGraph2dir.Text = "Graph 2dir";
            this.bGraph2dir.Click += new System.EventHandler(this.bGraph2dir_Click);
            this.cBpNeg_Ch2.Location = new System.Drawing.Point(450, 132);
            this.cBpNeg_Ch2.Size = new System.Drawing.Size(155, 24);
            this.cBpNeg_Ch2.Text = "Bipol.Negative";
            this.cSmoothing.Location = new System.Drawing.Point(450, 157);
            this.cSmoothing.Size = new System.Drawing.Size(155, 24);
            this.cSmoothing.Text = "Average 4 samples";
            this.cSmoothing.CheckedChanged += new System.EventHandler(this.cSmoothing_CheckedChanged);
            this.cXlsxEn.Location = new System.Drawing.Point(450, 182);
            this.cXlsxEn.Size = new System.Drawing.Size(155, 24);
            this.cXlsxEn.Text = "Export .xlsx";
            this.cPNGexport.Location = new System.Drawing.Point(450, 207);
            this.cPNGexport.Size = new System.Drawing.Size(155, 24);
            this.cPNGexport.Text = "Export .png";
            this.lPreset.Location = new System.Drawing.Point(620, 15);
            this.lPreset.Size = new System.Drawing.Size(75, 20);
            this.lPreset.Text = "Preset";
            this.tbPresetName.Location = new System.Drawing.Point(700, 12);
            this.tbPresetName.Size = new System.Drawing.Size(110, 20);
            this.tbPresetName.Text = "PH";
            this.lSerial.Location = new System.Drawing.Point(620, 45);
            this.lSerial.Size = new System.Drawing.Size(75, 20);
            this.lSerial.Text = "Serial #";
            this.udSerial.Location = new System.Drawing.Point(700, 42);
            this.udSerial.Size = new System.Drawing.Size(110, 20);
            this.udSerial.Maximum = 999999;
            this.lTmark1.Location = new System.Drawing.Point(620, 75);
            this.lTmark1.Size = new System.Drawing.Size(75, 20);
            this.lTmark1.Text = "Mark1 [ms]";
            this.udTmark1.Location = new System.Drawing.Point(700, 72);
            this.udTmark1.Size = new System.Drawing.Size(110, 20);
            this.udTmark1.Maximum = 1000;
            this.udTmark1.ValueChanged += new System.EventHandler(this.udTmark1_ValueChanged);
            this.lTmark2.Location = new System.Drawing.Point(620, 105);
            this.lTmark2.Size = new System.Drawing.Size(75, 20);
            this.lTmark2.Text = "Mark2 [ms]";
            this.udTmark2.Location = new System.Drawing.Point(700, 102);
            this.udTmark2.Size = new System.Drawing.Size(110, 20);
            this.udTmark2.Maximum = 1000;
            this.udTmark2.ValueChanged += new System.EventHandler(this.udTmark2_ValueChanged);
            this.bReconnect.Location = new System.Drawing.Point(620, 135);
            this.bReconnect.Text = "Reconnect";
            this.bReconnect.Click += new System.EventHandler(this.bReconnect_Click);
            this.lDisconnectCnt.Location = new System.Drawing.Point(700, 140);
            this.lDisconnectCnt.Size = new System.Drawing.Size(110, 20);
            this.lDisconnectCnt.ForeColor = System.Drawing.Color.Red;
            this.lDisconnectCnt.Visible = false;
            this.lDisconnectCnt.Click += new System.EventHandler(this.lDisconnectCnt_Click);
            this.panelZalrotec.Location = new System.Drawing.Point(620, 170);
            this.panelZalrotec.Size = new System.Drawing.Size(190, 60);
            this.panelZalrotec.BackColor = System.Drawing.Color.SteelBlue;
            this.panelZalrotec.Click += new System.EventHandler(this.panelZalrotec_Click);
            this.gbMeasCh1.Controls.AddRange(new System.Windows.Forms.Control[] { this.lMeas1 });
            this.gbMeasCh1.Location = new System.Drawing.Point(830, 10);
            this.gbMeasCh1.Size = new System.Drawing.Size(250, 110);
            this.gbMeasCh1.Text = "Measured Ch1";
            this.lMeas1.Location = new System.Drawing.Point(8, 18);
            this.lMeas1.Size = new System.Drawing.Size(235, 88);
            this.gbMeasCh2.Controls.AddRange(new System.Windows.Forms.Control[] { this.lMeas2 });
            this.gbMeasCh2.Location = new System.Drawing.Point(830, 125);
            this.gbMeasCh2.Size = new System.Drawing.Size(250, 110);
            this.gbMeasCh2.Text = "Measured Ch2";
            this.lMeas2.Location = new System.Drawing.Point(8, 18);
            this.lMeas2.Size = new System.Drawing.Size(235, 88);
            this.PanelGraph.Location = new System.Drawing.Point(10, 240);
            this.PanelGraph.Size = new System.Drawing.Size(1070, 265);
            this.PanelGraph.Paint += new System.Windows.Forms.PaintEventHandler(this.PGraph_Paint);
            this.gbTest.Controls.AddRange(new System.Windows.Forms.Control[] { this.bTest1, this.bTest2, this.bTest3, this.bTest4, this.lDuty, this.trDuty, this.ltrDuty });
            this.gbTest.Location = new System.Drawing.Point(10, 515);
            this.gbTest.Size = new System.Drawing.Size(330, 120);
            this.gbTest.Text = "Output test";
            this.bTest1.Location = new System.Drawing.Point(10, 20);
            this.bTest1.Text = "Test1";
            this.bTest1.Click += new System.EventHandler(this.bTest1_Click);
            this.bTest2.Location = new System.Drawing.Point(90, 20);
            this.bTest2.Text = "Test2";
            this.bTest2.Click += new System.EventHandler(this.bTest2_Click);
            this.bTest3.Location = new System.Drawing.Point(170, 20);
            this.bTest3.Text = "Test3";
            this.bTest3.Click += new System.EventHandler(this.bTest3_Click);
            this.bTest4.Location = new System.Drawing.Point(250, 20);
            this.bTest4.Text = "Test4";
            this.bTest4.Click += new System.EventHandler(this.bTest4_Click);
            this.lDuty.Location = new System.Drawing.Point(10, 62);
            this.lDuty.Size = new System.Drawing.Size(45, 20);
            this.lDuty.Text = "Duty";
            this.trDuty.Location = new System.Drawing.Point(60, 55);
            this.trDuty.Size = new System.Drawing.Size(200, 45);
            this.trDuty.Maximum = 100;
            this.trDuty.TickFrequency = 10;
            this.trDuty.Scroll += new System.EventHandler(this.trDuty_Scroll);
            this.ltrDuty.Location = new System.Drawing.Point(270, 62);
            this.ltrDuty.Size = new System.Drawing.Size(50, 20);
            this.ltrDuty.Text = "0";
            this.gbCyclicTest.Controls.AddRange(new System.Windows.Forms.Control[] { this.lCycleTon, this.udCycleTon, this.lCycleToff, this.udCycleToff, this.lMaxCycles, this.udMaxCycles, this.lCycleCount, this.bCycleStart, this.bCycleStop, this.lCycleStatus });
            this.gbCyclicTest.Location = new System.Drawing.Point(350, 515);
            this.gbCyclicTest.Size = new System.Drawing.Size(330, 120);
            this.gbCyclicTest.Text = "Cyclic test";
            this.lCycleTon.Location = new System.Drawing.Point(10, 22);
            this.lCycleTon.Size = new System.Drawing.Size(65, 20);
            this.lCycleTon.Text = "Ton [s]";
            this.udCycleTon.Location = new System.Drawing.Point(80, 20);
            this.udCycleTon.Size = new System.Drawing.Size(60, 20);
            this.udCycleTon.DecimalPlaces = 1;
            this.udCycleTon.Increment = 0.1M;
            this.udCycleTon.Minimum = 0.1M;
            this.udCycleTon.Maximum = 60;
            this.udCycleTon.Value = 1;
            this.lCycleToff.Location = new System.Drawing.Point(150, 22);
            this.lCycleToff.Size = new System.Drawing.Size(65, 20);
            this.lCycleToff.Text = "Toff [s]";
            this.udCycleToff.Location = new System.Drawing.Point(220, 20);
            this.udCycleToff.Size = new System.Drawing.Size(60, 20);
            this.udCycleToff.DecimalPlaces = 1;
            this.udCycleToff.Increment = 0.1M;
            this.udCycleToff.Minimum = 0.1M;
            this.udCycleToff.Maximum = 60;
            this.udCycleToff.Value = 1;
            this.lMaxCycles.Location = new System.Drawing.Point(10, 52);
            this.lMaxCycles.Size = new System.Drawing.Size(65, 20);
            this.lMaxCycles.Text = "Cycles";
            this.udMaxCycles.Location = new System.Drawing.Point(80, 50);
            this.udMaxCycles.Size = new System.Drawing.Size(60, 20);
            this.udMaxCycles.Maximum = 100000;
            this.udMaxCycles.Value = 10;
            this.lCycleCount.Location = new System.Drawing.Point(150, 52);
            this.lCycleCount.Size = new System.Drawing.Size(100, 20);
            this.lCycleCount.Text = "0";
            this.lCycleCount.DoubleClick += new System.EventHandler(this.lCycleCount_DoubleClick);
            this.bCycleStart.Location = new System.Drawing.Point(10, 85);
            this.bCycleStart.Text = "Start";
            this.bCycleStart.Click += new System.EventHandler(this.bCycleStart_Click);
            this.bCycleStop.Location = new System.Drawing.Point(90, 85);
            this.bCycleStop.Text = "Stop";
            this.bCycleStop.Click += new System.EventHandler(this.bCycleStop_Click);
            this.lCycleStatus.Location = new System.Drawing.Point(170, 90);
            this.lCycleStatus.Size = new System.Drawing.Size(150, 20);
            this.bTimerStart.Location = new System.Drawing.Point(690, 520);
            this.bTimerStart.Text = "Timer start";
            this.bTimerStart.Click += new System.EventHandler(this.bTimerStart_Click);
            this.bTimerStop.Location = new System.Drawing.Point(770, 520);
            this.bTimerStop.Text = "Timer stop";
            this.bTimerStop.Click += new System.EventHandler(this.bTimerStop_Click);
            this.bTimerCamStart.Location = new System.Drawing.Point(850, 520);
            this.bTimerCamStart.Text = "Cam + 2s";
            this.bTimerCamStart.Click += new System.EventHandler(this.bTimerCamStart_Click);
            this.bShutter.Location = new System.Drawing.Point(690, 550);
            this.bShutter.Text = "Shutter";
            this.bShutter.Click += new System.EventHandler(this.bShutter_Click);
            this.bHStest.Location = new System.Drawing.Point(770, 550);
            this.bHStest.Text = "Cam test";
            this.bHStest.Click += new System.EventHandler(this.bHStest_Click);
            this.bMovie.Location = new System.Drawing.Point(850, 550);
            this.bMovie.Text = "Movie";
            this.bMovie.Click += new System.EventHandler(this.bMovie_Click);
            this.cHScamOn.Location = new System.Drawing.Point(690, 580);
            this.cHScamOn.Size = new System.Drawing.Size(110, 24);
            this.cHScamOn.Text = "HS camera on";
            this.cHScamOn.CheckedChanged += new System.EventHandler(this.cHScamOn_CheckedChanged);
            this.lHScamDelay.Location = new System.Drawing.Point(805, 583);
            this.lHScamDelay.Size = new System.Drawing.Size(95, 20);
            this.lHScamDelay.Text = "Cam delay [ms]";
            this.udHScamDelay.Location = new System.Drawing.Point(900, 580);
            this.udHScamDelay.Size = new System.Drawing.Size(60, 20);
            this.udHScamDelay.Maximum = 255;
            this.lBrightness.Location = new System.Drawing.Point(690, 617);
            this.lBrightness.Size = new System.Drawing.Size(75, 20);
            this.lBrightness.Text = "Brightness";
            this.trBrightness.Location = new System.Drawing.Point(770, 610);
            this.trBrightness.Size = new System.Drawing.Size(150, 45);
            this.trBrightness.Maximum = 254;
            this.trBrightness.Scroll += new System.EventHandler(this.trBrightness_Scroll);
            this.lHScamErr.Location = new System.Drawing.Point(930, 617);
            this.lHScamErr.Size = new System.Drawing.Size(100, 20);
            this.lHScamErr.Text = "0";
            this.lHScamErr.ForeColor = System.Drawing.Color.Red;
            this.lHScamErr.Click += new System.EventHandler(this.lHScamErr_Click);
            this.lMsg.Location = new System.Drawing.Point(10, 645);
            this.lMsg.Size = new System.Drawing.Size(1070, 25);
            this.panel_Img.Location = new System.Drawing.Point(0, 0);
            this.panel_Img.Size = new System.Drawing.Size(1090, 680);
            this.panel_Img.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.panel_Img.Visible = false;
            this.Timer1.Interval = 500;
            this.Timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.ClientSize = new System.Drawing.Size(1090, 680);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.gbSetingsCh1, this.gbSetingsCh2, this.lMode, this.cbProgMode, this.lIlimit, this.cbIlimit,
                this.lIlimitRead, this.lVin, this.tb_Vin, this.bWrite, this.bT_Bipolar, this.bT_Dual,
                this.bT_Paralel, this.bStart1, this.bStop1, this.bStart2, this.bStop2, this.bStartNeg,
                this.bStart2s, this.bGraph, this.bGraph2dir, this.cBpNeg_Ch2, this.cSmoothing, this.cXlsxEn,
                this.cPNGexport, this.lPreset, this.tbPresetName, this.lSerial, this.udSerial, this.lTmark1,
                this.udTmark1, this.lTmark2, this.udTmark2, this.bReconnect, this.lDisconnectCnt, this.panelZalrotec,
                this.gbMeasCh1, this.gbMeasCh2, this.PanelGraph, this.gbTest, this.gbCyclicTest, this.bTimerStart,
                this.bTimerStop, this.bTimerCamStart, this.bShutter, this.bHStest, this.bMovie, this.cHScamOn,
                this.lHScamDelay, this.udHScamDelay, this.lBrightness, this.trBrightness, this.lHScamErr, this.lMsg,
                this.panel_Img });
            this.KeyPreview = true;
            this.Text = "PH programmer";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PHprogForm_KeyDown);
        }
        #endregion

        private System.Windows.Forms.GroupBox gbSetingsCh1;
        private System.Windows.Forms.GroupBox gbSetingsCh2;
        private System.Windows.Forms.Label lIpick1;
        private System.Windows.Forms.NumericUpDown udIpick1;
        private System.Windows.Forms.Label lIhold1;
        private System.Windows.Forms.NumericUpDown udIhold1;
        private System.Windows.Forms.Label lTpick1;
        private System.Windows.Forms.NumericUpDown udTpick1;
        private System.Windows.Forms.Label lIpick2;
        private System.Windows.Forms.NumericUpDown udIpick2;
        private System.Windows.Forms.Label lIhold2;
        private System.Windows.Forms.NumericUpDown udIhold2;
        private System.Windows.Forms.Label lTpick2;
        private System.Windows.Forms.NumericUpDown udTpick2;
        private System.Windows.Forms.Label lMode;
        private System.Windows.Forms.ComboBox cbProgMode;
        private System.Windows.Forms.Label lIlimit;
        private System.Windows.Forms.ComboBox cbIlimit;
        private System.Windows.Forms.Label lIlimitRead;
        private System.Windows.Forms.Label lVin;
        private System.Windows.Forms.TextBox tb_Vin;
        private System.Windows.Forms.Button bWrite;
        private System.Windows.Forms.Button bT_Bipolar;
        private System.Windows.Forms.Button bT_Dual;
        private System.Windows.Forms.Button bT_Paralel;
        private System.Windows.Forms.Button bStart1;
        private System.Windows.Forms.Button bStop1;
        private System.Windows.Forms.Button bStart2;
        private System.Windows.Forms.Button bStop2;
        private System.Windows.Forms.Button bStartNeg;
        private System.Windows.Forms.Button bStart2s;
        private System.Windows.Forms.Button bGraph;
        private System.Windows.Forms.Button bGraph2dir;
        private System.Windows.Forms.CheckBox cBpNeg_Ch2;
        private System.Windows.Forms.CheckBox cSmoothing;
        private System.Windows.Forms.CheckBox cXlsxEn;
        private System.Windows.Forms.CheckBox cPNGexport;
        private System.Windows.Forms.Label lPreset;
        private System.Windows.Forms.TextBox tbPresetName;
        private System.Windows.Forms.Label lSerial;
        private System.Windows.Forms.NumericUpDown udSerial;
        private System.Windows.Forms.Label lTmark1;
        private System.Windows.Forms.NumericUpDown udTmark1;
        private System.Windows.Forms.Label lTmark2;
        private System.Windows.Forms.NumericUpDown udTmark2;
        private System.Windows.Forms.Button bReconnect;
        private System.Windows.Forms.Label lDisconnectCnt;
        private System.Windows.Forms.Panel panelZalrotec;
        private System.Windows.Forms.GroupBox gbMeasCh1;
        private System.Windows.Forms.Label lMeas1;
        private System.Windows.Forms.GroupBox gbMeasCh2;
        private System.Windows.Forms.Label lMeas2;
        private System.Windows.Forms.Panel PanelGraph;
        private System.Windows.Forms.GroupBox gbTest;
        private System.Windows.Forms.Button bTest1;
        private System.Windows.Forms.Button bTest2;
        private System.Windows.Forms.Button bTest3;
        private System.Windows.Forms.Button bTest4;
        private System.Windows.Forms.Label lDuty;
        private System.Windows.Forms.TrackBar trDuty;
        private System.Windows.Forms.Label ltrDuty;
        private System.Windows.Forms.GroupBox gbCyclicTest;
        private System.Windows.Forms.Label lCycleTon;
        private System.Windows.Forms.NumericUpDown udCycleTon;
        private System.Windows.Forms.Label lCycleToff;
        private System.Windows.Forms.NumericUpDown udCycleToff;
        private System.Windows.Forms.Label lMaxCycles;
        private System.Windows.Forms.NumericUpDown udMaxCycles;
        private System.Windows.Forms.Label lCycleCount;
        private System.Windows.Forms.Button bCycleStart;
        private System.Windows.Forms.Button bCycleStop;
        private System.Windows.Forms.Label lCycleStatus;
        private System.Windows.Forms.Button bTimerStart;
        private System.Windows.Forms.Button bTimerStop;
        private System.Windows.Forms.Button bTimerCamStart;
        private System.Windows.Forms.Button bShutter;
        private System.Windows.Forms.Button bHStest;
        private System.Windows.Forms.Button bMovie;
        private System.Windows.Forms.CheckBox cHScamOn;
        private System.Windows.Forms.Label lHScamDelay;
        private System.Windows.Forms.NumericUpDown udHScamDelay;
        private System.Windows.Forms.Label lBrightness;
        private System.Windows.Forms.TrackBar trBrightness;
        private System.Windows.Forms.Label lHScamErr;
        private System.Windows.Forms.Label lMsg;
        private System.Windows.Forms.Panel panel_Img;
        private System.Windows.Forms.Timer Timer1;

        void bTest3_Click(object sender, System.EventArgs e)
        {
            cmdbuff[5] = 0x04;
            sendcmd('t', ref cmdbuff);
        }
        void bTest4_Click(object sender, System.EventArgs e)
        {
            cmdbuff[5] = 0x05;
            sendcmd('t', ref cmdbuff);
        }
        void lCycleCount_DoubleClick(object sender, System.EventArgs e)
        {
            cyclecnt = 0;
            lCycleCount.Text = "0";
        }
        void bCycleStart_Click(object sender, System.EventArgs e)
        {
            cyclecnt = 0;
            lCycleCount.Text = "0";
            cycle_is_on = true;
            cycle_phase_on = false;
            cycle_positive = true;

            CycleTimer = new System.Timers.Timer();
            CycleTimer.Interval = 50;
            CycleTimer.Elapsed += new System.Timers.ElapsedEventHandler(CycleTimer_Elapsed_Event);
            CycleTimer.AutoReset = false;
            CycleTimer.SynchronizingObject = this;      // the handler runs on the form's thread

            gbTest.Enabled = false;
            lCycleStatus.Text = "Cyclic test Runing";

            CycleTimer.Enabled = true;
        }
        void bCycleStop_Click(object sender, System.EventArgs e)
        {
            CycleTimer?.Stop();
            cycle_is_on = false;
            Stop(1);
            gbTest.Enabled = true;
            lCycleStatus.Text = "Cyclic test stopped";
        }
        private void CycleTimer_Elapsed_Event(System.Object source, System.Timers.ElapsedEventArgs e)
        {
            if (!cycle_is_on)
                return;
            if (cycle_phase_on)
            {
                CycleTimer.Interval = (double)(udCycleToff.Value * 1000);
                Stop(1);
            }
            else
            {
                if (cyclecnt >= udMaxCycles.Value)
                {
                    bCycleStop_Click(null, null);
                    return;
                }
                if (PH_Bp)
                {
                    sendcmd('R', ref cmdbuff);
                }
                cyclecnt++;
                lCycleCount.Text = cyclecnt.ToString();
                CycleTimer.Interval = (double)(udCycleTon.Value * 1000);
                if (PH_Bp_ActMode == 0)
                {
                    if (cycle_positive)
                        Start(1);
                    else
                        Start(2);
                    cycle_positive = !cycle_positive;
                }
                else
                {
                    Start(1);
                }
            }
            cycle_phase_on = !cycle_phase_on;
            CycleTimer.Start();
        }
        void udTmark1_ValueChanged(object sender, System.EventArgs e)
        {
            DrawPHgraph();
        }
        void udTmark2_ValueChanged(object sender, System.EventArgs e)
        {
            DrawPHgraph();
        }
        void cSmoothing_CheckedChanged(object sender, System.EventArgs e)
        {
            DrawPHgraph();
        }
        void bT_Bipolar_Click(object sender, System.EventArgs e)
        {
            cmdbuff[5] = 40;
            cmdbuff[6] = 10;
            cmdbuff[7] = 30;
            cmdbuff[8] = 0x01;
            cmdbuff[9] = 0x01;
            cmdbuff[10] = 0x01;
            cmdbuff[11] = 0x01;
            if (PH_Bp)
            {
                cmdbuff[8] = PH_Bp_Modes_Write[0];
                cmdbuff[12] = 21;
            }
            Timer1.Stop();
            sendcmd('W', ref cmdbuff);
            System.Threading.Thread.Sleep(500);
            Timer1.Start();
        }
        void bT_Dual_Click(object sender, System.EventArgs e)
        {
            cmdbuff[5] = 40;
            cmdbuff[6] = 10;
            cmdbuff[7] = 30;
            cmdbuff[8] = 0x01;
            cmdbuff[9] = 0x01;
            cmdbuff[10] = 0x01;
            cmdbuff[11] = 0x01;
            if (PH_Bp)
            {
                cmdbuff[8] = PH_Bp_Modes_Write[2];
                cmdbuff[9] = 40;
                cmdbuff[10] = 10;
                cmdbuff[11] = 30;
                cmdbuff[12] = 21;
            }
            Timer1.Stop();
            sendcmd('W', ref cmdbuff);
            System.Threading.Thread.Sleep(500);
            Timer1.Start();
        }
        void bT_Paralel_Click(object sender, System.EventArgs e)
        {
            cmdbuff[5] = 40;
            cmdbuff[6] = 10;
            cmdbuff[7] = 30;
            cmdbuff[8] = 0x01;
            cmdbuff[9] = 0x01;
            cmdbuff[10] = 0x01;
            cmdbuff[11] = 0x01;
            if (PH_Bp)
            {
                cmdbuff[8] = PH_Bp_Modes_Write[3];
                cmdbuff[12] = 21;
            }
            Timer1.Stop();
            sendcmd('W', ref cmdbuff);
            System.Threading.Thread.Sleep(500);
            Timer1.Start();
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
