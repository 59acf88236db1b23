/*
 * Runs a pick-and-hold driver board from a Windows form. Each button or timer tick fills a 16-byte
 * command frame, and sendcmd writes it over the FTDI D2XX driver or a serial COM port.
 * parse_status checks the 32-byte status reply and copies its settings, measurements and mode into
 * fields and labels. Timer1 drives the timing: it polls the board with 'R' while idle, counts
 * cnt2s ticks after a timed run or graph command, then reads a 32768-byte capture into Samples for
 * DrawPHgraph to scale onto the bitmap used by the panel and the PNG and xlsx exports. cnt2s,
 * Graph_On and the graph2dir flags carry state between ticks, and link_ok lets a lost or regained
 * link update the controls once.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FTD2XX_NET;
using Infragistics.Documents.Excel;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.IO.Ports;
using Microsoft.Win32;

namespace PHprogrammer
{
    public partial class PHprogForm : Form
    {
        // device link: FTDI D2XX when it opens, else the first COM port whose board answers
        FTDI myFtdiDevice = new FTDI();
        /// <summary>
        /// Used only when D2XX_mode is false; ScanCOMports leaves it open on the port whose board
        /// answered.
        /// </summary>
        SerialPort myserialPort = new SerialPort();
        /// <summary>
        /// D2XX_mode picks the link sendcmd uses, polling_enabled gates timer1_Tick after its
        /// reverse-pass start, and link_ok holds whether the last sendcmd got a valid reply;
        /// parse_status reads it before sendcmd updates it.
        /// </summary>
        bool D2XX_mode, polling_enabled, link_ok;
        byte[] cmdbuff = new byte[16];              // header 0-4, parameters 5-15
        /// <summary>
        /// Kept apart from cmdbuff so camera-timer bytes (sub-command letter in byte 5, value in
        /// byte 6) don't change the parameters of pulse commands, and the reverse.
        /// </summary>
        byte[] cmd_HScamTimer = new byte[16];
        byte[] statusbuff = new byte[32];           // the status reply the board sends to every command
        byte[] RxBytes = new byte[32768];           // one capture: 16384 samples
        uint nBytesAvailable, nBytesRead;
        // PH-Bp mode bytes in cbProgMode order: bipolar, single, dual output, parallel, then the two WireBonding modes
        byte[] PH_Bp_Modes_Write = { 0x10, 0x11, 0x12, 0x13, 0x14, 0x15 };
        /// <summary>
        /// True when byte 3 of the last status reply is 1; it selects the PH-Bp layout and the
        /// extra bytes bWrite sends.
        /// </summary>
        bool PH_Bp;
        /// <summary>
        /// Index in PH_Bp_Modes_Write of the mode byte from the last status reply; -1 before any
        /// reply or when the byte matches no entry, a value no case of enable_PHcontrols handles,
        /// so the layout stays as it was.
        /// </summary>
        int PH_Bp_ActMode = -1;
        /// <summary>
        /// Settings as the board reports them in every status reply; Xlsx_Export writes the channel
        /// 1 values.
        /// </summary>
        double Ipick_setting1, Ihold_setting1, Tpick_setting1, Ipick_setting2, Ihold_setting2, Tpick_setting2;
        /// <summary>
        /// Measurements decoded by parse_meas: suffix 1 is channel 1 or the forward pass, suffix 2
        /// channel 2 or the reverse pass.
        /// </summary>
        double T_rise1, Ipick_meas1, DutyPick1, Ihold_meas1, DutyHold1;
        double T_rise2, Ipick_meas2, DutyPick2, Ihold_meas2, DutyHold2;
        /// <summary>
        /// AllOk1 and AllOk2 are the board's pass flags and AllOk combines them in DrawPHgraph;
        /// HScamWired is bit 0 of status byte 27; HScamTimerLetsStop marks a started camera-timer
        /// run that timer1_Tick must stop.
        /// </summary>
        bool AllOk, AllOk1, AllOk2, HScamWired, HScamTimerLetsStop;
        int DisconnectCnt, HSerrCnt;

        // graph: glength plot points, each gxstep raw samples apart
        const int glength = 1000;
        const int gheight = 220;
        const int gx0 = 40;
        const int gy0 = gheight + 20;
        /// <summary>
        /// gymax is the forward pass peak times 1.1, gymul the pixels per sample unit, gxstep the
        /// raw samples per plot point; a reverse pass keeps the forward gymul and gxstep, so both
        /// curves share one scale.
        /// </summary>
        float gymax, gymul = 1, gxstep = 1;
        /// <summary>
        /// cnt2s counts the Timer1 ticks left before a capture is read or a timed run is stopped,
        /// and any nonzero value blocks new starts; hold_pos1 and hold_pos2 keep the hold line's
        /// plot x for each pass.
        /// </summary>
        int gxcut, hold_pos, hold_pos1, hold_pos2, samples_cnt, cnt2s;
        // gxstep stays under 32.8 (hold_pos < 16384), so k + 3 < 32768
        ushort[,] Samples = new ushort[2, 32768];
        /// <summary>
        /// Plotted values per pass, in raw sample units (smoothed when smoothing is on);
        /// Xlsx_Export reads them.
        /// </summary>
        float[,] xlsx_data = new float[2, glength];
        Point[] gPoints = new Point[glength];
        /// <summary>
        /// graph2dir_on marks a forward-then-reverse capture, graph2dir_neg that the reverse pass
        /// is the one running, graph2dir_lets_start_neg that the next tick must start it.
        /// </summary>
        bool graph_data_ready1, graph_data_ready2, Graph_On, graph2dir_on, graph2dir_neg, graph2dir_lets_start_neg;
        /// <summary>
        /// Drawing goes to MyBmp, so the PNG export saves the same picture and a repaint needs just
        /// one DrawImage.
        /// </summary>
        Bitmap MyBmp;
        Graphics BmpGraph, PGraph;
        Color Bg = Color.White;
        Pen pen_axes = new Pen(Color.Black), pen_hold = new Pen(Color.Orange), pen_TmarkMin = new Pen(Color.Gray);
        Pen pen_curve_OK1 = new Pen(Color.Green), pen_curve_OK2 = new Pen(Color.Blue), pen_curve_FAIL = new Pen(Color.Red);
        Brush axeBrush = Brushes.Black, holdBrush = Brushes.Orange;
        Font myFont = new Font("Arial", 8);
        string Export_filename;
        /// <summary>
        /// Ends with a separator because export file names are appended to it by plain
        /// concatenation.
        /// </summary>
        string PHresultsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "PHresults") + Path.DirectorySeparatorChar;
        string PHpck = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PHpck.png");
        /// <summary>
        /// True while the PHpck picture covers the form; the next key press hides it.
        /// </summary>
        bool is_image;

        // cyclic test
        System.Timers.Timer CycleTimer;
        int cyclecnt;
        /// <summary>
        /// cycle_is_on stops the idle status poll in timer1_Tick.
        /// </summary>
        bool cycle_is_on, cycle_phase_on, cycle_positive;

        /// <summary>
        /// The bitmap takes the panel's size once here, and PGraph is created once and reused by
        /// every paint. CreateDirectory does nothing when the results folder exists. The COM scan
        /// runs only when the first FTDI device can't be opened or doesn't answer 'R'. Timer1
        /// starts last, so its first tick finds the link state set.
        /// </summary>
        public PHprogForm()
        {
            InitializeComponent();
            MyBmp = new Bitmap(PanelGraph.Width, PanelGraph.Height);
            BmpGraph = Graphics.FromImage(MyBmp);
            BmpGraph.Clear(Bg);
            PGraph = PanelGraph.CreateGraphics();
            Directory.CreateDirectory(PHresultsPath);
            if (!InitFTDIConnection())
                ScanCOMports();
            Timer1.Start();
        }

        /// <summary>
        /// Shows the controls for the board type and mode from the last status reply; parse_status
        /// calls it when the link returns or when PH_Bp or the mode changes. Mode 0 gets the
        /// negative start and two-direction graph, 2 the channel 2 groups, 1 and 3 one channel;
        /// modes 4 and 5 only get a message and keep the previous layout.
        /// </summary>
        private void enable_PHcontrols()
        {
            // Enable (Visible) PROG/HOLD controlls.
            // Some of the controlls could be active only in some of the AOS modes.
            // Some of them could be active all the time.
            // Purpose: provide user only the used controlls on the PROG/HOLD tab
            
            bWrite.Enabled = true;
            gbTest.Enabled = true;
            gbCyclicTest.Enabled = true;

            if (PH_Bp)
            {
                lVin.Visible = true;
                tb_Vin.Visible = true;
                switch(PH_Bp_ActMode)
                {
                    case 0: 
                        gbMeasCh2.Visible = false;
                        gbSetingsCh2.Visible = false;
                        cBpNeg_Ch2.Text = "Bipol.Negative";
                        cBpNeg_Ch2.Visible = true;
                        bStartNeg.Visible = true;           // show start-negative button
                        bStart1.Text = "Start+";            // Main start button means start positive pulse
                        bStop1.Text = "Stop";               // Main stop button means stop
                        bGraph2dir.Visible = true;          // Dual graph measurement
                        break;
                    case 1:
                    case 3:
                        gbMeasCh2.Visible = false;
                        gbSetingsCh2.Visible = false;
                        cBpNeg_Ch2.Visible = false;
                        bStartNeg.Visible = false;          // no start-negative button
                        bStart1.Text = "Start";             // Main start button
                        bStop1.Text = "Stop";               // Main stop button
                        bGraph2dir.Visible = false;          // Dual graph measurement
                        break;
                    case 2: 
                        gbMeasCh2.Visible = true;
                        gbSetingsCh2.Visible = true;
                        cBpNeg_Ch2.Text = "DualOut Ch2";
                        cBpNeg_Ch2.Visible = true;
                        bStartNeg.Visible = false;          // no start-negative button
                        bStart1.Text = "Start1";
                        bStop1.Text = "Stop1";
                        bGraph2dir.Visible = false;          // Dual graph measurement
                        break;
                    case 4:
                    case 5:
                        testmsg("WireBonding modes are not supported by this app! Use Wirebonding.exe");
                    break;
                }
            }
            else
            {
                lVin.Visible = false;
                tb_Vin.Visible = false;
                gbMeasCh2.Visible = false;
                gbSetingsCh2.Visible = false;
                cBpNeg_Ch2.Visible = false;
                bStartNeg.Visible = false;
                bGraph2dir.Visible = false;
                lIlimitRead.Text = "Not PH-Bp";
            }
        }

        /// <summary>
        /// Called by sendcmd when a working link fails and by ScanCOMports when no port answers;
        /// the next good reply runs enable_PHcontrols again through parse_status.
        /// </summary>
        private void disable_PHbuttons()
        {
            bWrite.Enabled = false;
            gbTest.Enabled = false;
            gbCyclicTest.Enabled = false;

            gbMeasCh2.Visible = false;
            gbSetingsCh2.Visible = false;
            lVin.Visible = false;
            tb_Vin.Visible = false;
            bGraph2dir.Visible = false;
            lIlimitRead.Text = "";   
        }
        #region control_events
        private void bStart1_Click(object sender, EventArgs e)
        {
            Start(1);
        }

        private void bStart2_Click(object sender, EventArgs e)
        {
            Start(2);
        }

        /// <summary>
        /// Start(3) sends channel byte 2, the same as Start(2).
        /// </summary>
        private void bStartNeg_Click(object sender, EventArgs e)
        {
            Start(3);
        }

        private void bStop1_Click(object sender, EventArgs e)
        {
            Stop(1);
        }

        private void bStop2_Click(object sender, EventArgs e)
        {
            Stop(2);
        }

        /// <summary>
        /// Clearing both ready flags makes a later DrawPHgraph call return early until new capture
        /// data arrives.
        /// </summary>
        private void Graph_clear()
        {
            graph_data_ready1 = false;
            graph_data_ready2 = false;
            BmpGraph.Clear(Bg);
            PGraph_Paint(null, null);
        }
        /// <summary>
        /// Starts a pulse with no countdown, so it runs until a Stop call; ignored while a timed
        /// run or capture counts down. With the camera option on, the camera timer gets 'm' first
        /// and the start waits udHScamDelay milliseconds.
        /// </summary>
        private void Start(int what)
        {
            if (cnt2s > 0) return;
            Graph_clear();
            cnt2s = 0;
            if (cHScamOn.Checked)
            {
                cmd_HScamTimer[5] = (byte)'m';
                sendcmd('T', ref cmd_HScamTimer);
                Thread.Sleep((byte)udHScamDelay.Value);
                HScamTimerLetsStop = true;
            }
            // Any value other than 2 or 3 sends channel byte 1.
            switch(what)
            {
                case 1:
                    cmdbuff[5] = 1;
                    break;
                case 2:
               case 3: 
                cmdbuff[5] = 2;
                    break;
                default:
                    cmdbuff[5] = 1;
                    break;
            }
            sendcmd('S', ref cmdbuff);
        }
       
        /// <summary>
        /// Sends 'P' with channel byte 1 or 2; 100 leaves byte 5 as the last command set it, which
        /// is how timer1_Tick ends a capture or timed run. Zeroing cnt2s means timer1_Tick won't
        /// read a capture or send its own stop for a run already counting.
        /// </summary>
        private void Stop(int what)
        {

            cnt2s = 0;
            switch (what)
            {
                case 1:
                    cmdbuff[5] = 1;
                    break;
                case 2:
                    cmdbuff[5] = 2;
                    break;
                case 100:
                    break;
            }

            sendcmd('P', ref cmdbuff);
            if (cHScamOn.Checked)
            {
                cmd_HScamTimer[5] = (byte)'p';
                sendcmd('T', ref cmd_HScamTimer);
            }
        }

		/// <summary>
		/// Timed run: clears the graph and sends 'S' for the channel the mode picks (modes 0 and 2
		/// use byte 2 when the checkbox is set). It restarts Timer1 so the first tick comes a full
		/// interval later and sets cnt2s to 4, so the fourth tick sends the stop. The countdown is
		/// set whatever sendcmd returns.
		/// </summary>
		private void bStart2s_Click(object sender, EventArgs e)
		{
			if (cnt2s > 0)
				return;
            graph_data_ready1 = false;
            graph_data_ready2 = false;
            graph2dir_neg = false;
            graph2dir_on = false;
            Graph_On = false;
            BmpGraph.Clear(Bg);
            PGraph_Paint(null, null);
            if (cHScamOn.Checked)
            {
                cmd_HScamTimer[5] = (byte)'m';
                sendcmd('T', ref cmd_HScamTimer);
                Thread.Sleep((byte)udHScamDelay.Value);
                HScamTimerLetsStop = true;
            }
            switch (PH_Bp_ActMode)
            {
                case 0:
                    cmdbuff[5] = (byte)(cBpNeg_Ch2.Checked ? 2 : 1);
                    break;
                case 2:
                    cmdbuff[5] = (byte)(cBpNeg_Ch2.Checked ? 2 : 1);
                    break;
                case 1:
                default:
                    cmdbuff[5] = 1;
                    break;
            }
			sendcmd('S', ref cmdbuff);
			Timer1.Enabled = false;
			Timer1.Enabled = true;
			cnt2s = 4;

		}

        /// <summary>
        /// Like a timed run but sends 'G'. Graph_On and the countdown are set only when the board
        /// acknowledges, and on the fourth tick timer1_Tick reads the 32768-byte capture instead of
        /// just stopping.
        /// </summary>
        private void bGraph_Click(object sender, EventArgs e)
        {
            if (cnt2s > 0)
                return;
            graph_data_ready1 = false;
            graph_data_ready2 = false;
            graph2dir_on = false;
            graph2dir_neg = false;
            BmpGraph.Clear(Bg);
            PGraph_Paint(null, null);
            samples_cnt = 0;

            if (cHScamOn.Checked)
            {
                cmd_HScamTimer[5] = (byte)'m';
                sendcmd('T', ref cmd_HScamTimer);
                Thread.Sleep((byte)udHScamDelay.Value);
                HScamTimerLetsStop = true;
            }
            switch (PH_Bp_ActMode)
            {
                case 0:
                    cmdbuff[5] = (byte)(cBpNeg_Ch2.Checked ? 2 : 1);
                    break;
                case 2:
                    cmdbuff[5] = (byte)(cBpNeg_Ch2.Checked ? 2 : 1);
                    break;
                case 1:
                default:
                    cmdbuff[5] = 1;
                    break;
            }
            if (sendcmd('G', ref cmdbuff) == 0)
            {
                Graph_On = true;
                Timer1.Enabled = false;
                Timer1.Enabled = true;
                cnt2s = 4;
            }
        }

        /// <summary>
        /// Forward-then-reverse capture: channel byte 1 first with graph2dir_on set. When that data
        /// is read, timer1_Tick sets graph2dir_lets_start_neg, and the next tick sends 'G' with
        /// byte 2 and stores the result in row 1 of Samples. Exports run only after the second
        /// pass.
        /// </summary>
        private void bGraph2dir_Click(object sender, EventArgs e)
        {
            if (cnt2s > 0)
                return;
            graph_data_ready1 = false;
            graph_data_ready2 = false;
            BmpGraph.Clear(Bg);
            PGraph_Paint(null, null);
            graph2dir_neg = false;
            graph2dir_on = false;
            BmpGraph.Clear(Bg);
            samples_cnt = 0;

            if (cHScamOn.Checked)
            {
                cmd_HScamTimer[5] = (byte)'m';
                sendcmd('T', ref cmd_HScamTimer);
                Thread.Sleep((byte)udHScamDelay.Value);
                HScamTimerLetsStop = true;
            }
            cmdbuff[5] = 1;

            if (sendcmd('G', ref cmdbuff) == 0)
            {
                Graph_On = true;
                graph2dir_on = true;
                Timer1.Enabled = false;
                Timer1.Enabled = true;
                cnt2s = 4;
            }
        }
        #endregion 

        #region control_set
        /// <summary>
        /// Currents go in tenths of an ampere and pick time halved: Ipick 2.5, Ihold 0.5 and Tpick
        /// 20 give bytes 25, 5 and 10. Bytes 8 to 11 stay 1 for other boards. On PH-Bp, byte 8 is
        /// the mode byte, and dual-output mode (index 2) puts channel 2's settings in bytes 9 to
        /// 11. The limit index is sent plus 18, the offset parse_status subtracts.
        /// </summary>
        private void bWrite_Click(object sender, EventArgs e)
        {
            cmdbuff[5] = (byte)(udIpick1.Value * 10);
            cmdbuff[6] = (byte)(udIhold1.Value * 10);
            cmdbuff[7] = (byte)(udTpick1.Value / 2);
            cmdbuff[8] = 1;
            cmdbuff[9] = 1;
            cmdbuff[10] = 1;
            cmdbuff[11] = 1;
            if (PH_Bp)
            {
                cmdbuff[8] = PH_Bp_Modes_Write[cbProgMode.SelectedIndex];
                if (cbProgMode.SelectedIndex == 2)
                {
                    cmdbuff[9] = (byte)(udIpick2.Value * 10);
                    cmdbuff[10] = (byte)(udIhold2.Value * 10);
                    cmdbuff[11] = (byte)(udTpick2.Value / 2);
                }
                cmdbuff[12] = (byte)(cbIlimit.SelectedIndex + 18);

            }

            // Timer1 is stopped so no 'R' poll interleaves with the write, and restarted after
            // half a second.
            Timer1.Stop();
            sendcmd('W', ref cmdbuff);
            Thread.Sleep(500);
            Timer1.Start();
        }

        #endregion
        #region control_get
        /// <summary>
        /// Rounds an odd pick time up because bWrite sends it halved, e.g. 7 becomes 8 and is sent
        /// as 4; the second test then holds it to the control's maximum.
        /// </summary>
        private void udTpick1_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (udTpick1.Value % 2 != 0)
                udTpick1.Value++;
            if (udTpick1.Value > udTpick1.Maximum)
                udTpick1.Value = udTpick1.Maximum;
        }

        private void udTpick2_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (udTpick2.Value % 2 != 0)
                udTpick2.Value++;
            if (udTpick2.Value > udTpick2.Maximum)
                udTpick2.Value = udTpick2.Maximum;
        }
        #endregion

        /// <summary>
        /// Tries FTDI first, then each COM port, as at start-up.
        /// </summary>
        private void bReconnect_Click(object sender, EventArgs e)
        {
            if (!InitFTDIConnection())
                ScanCOMports();
        }
        /// <summary>
        /// Clicking the disconnect counter clears and hides it.
        /// </summary>
        private void lDisconnectCnt_Click(object sender, EventArgs e)
        {
            lDisconnectCnt.Text = "";
            lDisconnectCnt.Visible = false;
            DisconnectCnt = 0;
        }

        /// <summary>
        /// A pending reverse pass starts first, even with polling off, and ends that tick.
        /// Otherwise cnt2s counts down. When it reaches zero, a pending capture is read and drawn
        /// or a timed run is stopped, the camera timer is stopped if one was started, and the tick
        /// ends. On other ticks the board is polled with 'R' unless a capture or cyclic test is
        /// running, so the status labels stay current.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (graph2dir_lets_start_neg)
            {
                graph2dir_lets_start_neg = false;
                graph2dir_neg = true;
                Graph_On = true;
                cmdbuff[5] = 2;
                sendcmd('G', ref cmdbuff);
                cnt2s = 4;
                return;
            }
            if (!polling_enabled)
                return;
            if (cnt2s > 0)
            {
                cnt2s--;
                if (cnt2s == 0)
                {
                    if (Graph_On)
                    {
                        Graph_On = false;
                        int j;
                        // Row 0 of Samples holds a single or forward capture, row 1 the reverse
                        // pass.
                        int graph_dest = (graph2dir_neg ? 1 : 0);
                        // D2XX reads what the driver has buffered and the serial Read returns what
                        // has arrived, so a capture still arriving gives a short count on either
                        // link.
                        if (D2XX_mode)
                        {
                            myFtdiDevice.GetRxBytesAvailable(ref nBytesAvailable);
                            myFtdiDevice.Read(RxBytes, nBytesAvailable, ref nBytesRead);
                        }
                        else
                        {
                            nBytesRead = 0;
                            if (myserialPort.IsOpen)
                                nBytesRead = (uint)myserialPort.Read(RxBytes, 0, RxBytes.Length);
                        }
                        // Only a full capture of 16384 two-byte samples is decoded; a shorter read
                        // reports lost data and draws nothing.
                        if (nBytesRead == RxBytes.Length)
                        {
                            samples_cnt = (int)nBytesRead / 2;
                            hold_pos = 0;
                            // gymax and gymul reset only for a single or forward pass; a reverse
                            // pass keeps the forward scale.
                            if (!graph2dir_neg)
                            {
                                graph_data_ready1 = true;
                                gymax = 0;
                                gymul = 1;
                            }
                            else
                                graph_data_ready2 = true;

                            // Each sample has 10 bits: the first byte shifted left by 2 plus the
                            // top 2 bits of the second. Bit 0 of the second byte marks the hold
                            // phase, and hold_pos takes the first marked index after sample 0, or
                            // stays 0. E.g. bytes 0x64, 0xC1 give 400 | 3 = 403 with the hold bit
                            // set.
                            for (j = 0; j < samples_cnt; j++)
                            {
                                Samples[graph_dest, j] = (ushort)((RxBytes[j * 2] << 2) |
                                                       (RxBytes[j * 2 + 1] >> 6));
                                if (Samples[graph_dest, j] > gymax)
                                    gymax = Samples[graph_dest, j];
                                if (((RxBytes[j * 2 + 1] & 0x01) == 0x01) && (hold_pos == 0))
                                    hold_pos = j;
                            }

                            // The plot covers twice the hold position: hold_pos 2500 gives gxcut
                            // 5000 and gxstep 5, so 1000 points span 5000 samples and the hold
                            // line lands at x 500; a hold before sample 500 keeps one sample per
                            // point. A peak of 400 gives gymax 440 and gymul 220/440 = 0.5.
                            if (!graph2dir_neg)
                            {
                                gymax *= 1.10f;                      // 10% between tip and graph maximum height
                                if (gymax > 1)                              // 1 Sample=25mA        40 samples are 1A
                                    gymul = gheight / gymax;
                                gxcut = hold_pos * 2;
                                if (gxcut < glength)
                                    gxstep = 1.0f;                         // 65us steps
                                else
                                    gxstep = (float)gxcut / glength;
                            }
                            // This turns hold_pos from a raw sample index into a plot x offset,
                            // kept for the export of each pass.
                            hold_pos = (int)(hold_pos / gxstep);
                            if (graph2dir_neg)
                                hold_pos2 = hold_pos;
                            else
                                hold_pos1 = hold_pos;
                            // Stop(100) sends 'P' with the channel byte the 'G' command used.
                            Stop(100);
                            DrawPHgraph();
                            // After a forward pass the next tick starts the reverse; after the
                            // reverse both flags clear, so the export below runs once for the
                            // pair.
                            if (graph2dir_on)
                            {
                                if (!graph2dir_neg)
                                    graph2dir_lets_start_neg = true;
                                else
                                {
                                    graph2dir_neg = false;
                                    graph2dir_on = false;
                                }
                            }
                            if (!graph2dir_on)
                            {
                                generate_export_filename();
                                if (cXlsxEn.Checked)
                                    Xlsx_Export();
                                if (cPNGexport.Checked)       // Save to PNG
                                    GraphPNG_Export();
                            }
                        }
                        else
                        {
                            testmsg("Err! USB Graph data lost, Samples=" + (nBytesAvailable / 2).ToString());
                        }
                    }
                    else
                        Stop(100);
                    // Stops the camera timer started with the run or capture.
                    if (HScamTimerLetsStop)
                        bTimerStop_Click(null, null);
                    // The tick that ends a run skips the status poll.
                    return;
                }
            }

            // An 'R' sent while a capture is pending would make sendcmd read from the same byte
            // stream the capture arrives on.
            if (!Graph_On && !cycle_is_on)
            {
                 sendcmd('R', ref cmdbuff);
                 // The camera timer status is asked for only on the D2XX link and only when the
                 // board reports the camera wired.
                 if (D2XX_mode && HScamWired)
                 {
                         cmd_HScamTimer[5] = (byte)'r';
                         sendcmd('T', ref cmd_HScamTimer);
                 }
            }

        }
        #region drawing
        /// <summary>
        /// Redraws the whole picture from Samples: axes, hold line, two time marks and one or two
        /// curves, then copies it to the panel. Returns at once when no pass has data. Reads gymax,
        /// gymul, gxstep and hold_pos from timer1_Tick and fills xlsx_data with the plotted values,
        /// so Xlsx_Export must run after it.
        /// </summary>
        private void DrawPHgraph()
        {
            if (!graph_data_ready1 && !graph_data_ready2)
                return;

            int i, k;
            float smp;
            int xlines = 10;
            int ylines = 5;

            BmpGraph.Clear(Bg);
            // draw axes
            BmpGraph.DrawLine(pen_axes, gx0, 4, gx0, gy0 + 12);
            // Five y ticks 44 pixels apart at 40 sample units per ampere, so each tick is
            // gymax/200 A: gymax 440 gives 2.2 A, and with gymul 0.5 those 44 pixels are 88 units,
            // also 2.2 A.
            int step = gheight / ylines;
            float val = gymax / 40 / ylines;
            for (int l = 1; l <= ylines; l++)
            {
                BmpGraph.DrawLine(pen_axes, gx0 - 5, gy0 - l * step, gx0, gy0 - l * step);
                BmpGraph.DrawString((val * l).ToString("N1") + "A", myFont, axeBrush, 4, gy0 - l * step);
            }


            BmpGraph.DrawLine(pen_axes, 4, gy0, PanelGraph.Width - 4, gy0);
            // Ten x ticks 100 points apart at 0.065 ms per raw sample: 6.5 ms per tick at gxstep
            // 1, 32.5 ms at gxstep 5.
            step = glength / xlines;
            val = gxstep * 0.065f * step;
            for (int l = 1; l < xlines; l++)
            {
                BmpGraph.DrawLine(pen_axes, gx0 + l * step, gy0, gx0 + l * step, gy0 + 5);
                BmpGraph.DrawString((val * l).ToString("N0") + "ms", myFont, axeBrush, gx0 + l * step, gy0 + 4);
            }
            // in PH mode this is Hold Position

            BmpGraph.DrawLine(pen_hold, gx0 + hold_pos, 4, gx0 + hold_pos, gy0 - 1);
            BmpGraph.DrawString("Hold->", myFont, holdBrush, gx0 + hold_pos + 4, 4);

            //////////     Print Hold Marks
            float durationpm = 1.0f / (gxstep * 0.065f);
            // durationpm is plot points per millisecond, so a 13 ms mark at gxstep 1 lands 200
            // points right of the axis. A mark on the hold line moves one point right so both stay
            // visible, and a mark at 0 is not drawn.
            int markpos1 = (int)((float)udTmark1.Value * durationpm);
            if (markpos1 == hold_pos)
                markpos1++;
            if (markpos1 > 0)
                BmpGraph.DrawLine(pen_TmarkMin, gx0 + markpos1, 4, gx0 + markpos1, gy0 - 1);
            int markpos2 = (int)((float)udTmark2.Value * durationpm);
            if (markpos2 == hold_pos)
                markpos2++;
            if (markpos2 > 0)
                BmpGraph.DrawLine(pen_TmarkMin, gx0 + markpos2, 4, gx0 + markpos2, gy0 - 1);
            if (graph_data_ready1)
            {
                // k is the raw sample behind plot point i, and smoothing averages samples k to k +
                // 3; xlsx_data keeps the value before scaling by gymul.
                for (i = 0; i < glength; i++)           // glength=1000 points all the time - we scale Sample[1000] data to gPoints[1000]
                {
                    gPoints[i].X = gx0 + i;
                    k = (int)(i * gxstep);
                    if (cSmoothing.Checked)
                    {
                        smp = (Samples[0, k] + Samples[0, k + 1] + Samples[0, k + 2] + Samples[0, k + 3]) / 4.0f;
                        xlsx_data[0, i] = smp;
                        smp *= gymul;
                        gPoints[i].Y = gy0 - (int)smp;
                    }
                    else
                    {
                        gPoints[i].Y = gy0 - (int)(Samples[0, k] * gymul);
                        xlsx_data[0, i] = Samples[0, k];
                    }
                }
           
                // The pass/fail colour: every curve shown passed on the board.
                AllOk = AllOk1 && (AllOk2 || !graph_data_ready2);
                // AllOk is set only in this block, and the reverse curve's colour uses it too:
                // green when every shown pass passed, red otherwise.
                if (AllOk)
                    BmpGraph.DrawLines(pen_curve_OK1, gPoints);
                else
                    BmpGraph.DrawLines(pen_curve_FAIL, gPoints);
            }

            if (graph_data_ready2)
            {
                for (i = 0; i < glength; i++)           // glength=1000 points all the time - we scale Sample[1000] data to gPoints[1000]
                {
                    gPoints[i].X = gx0 + i;
                    k = (int)(i * gxstep);
                    if (cSmoothing.Checked)
                    {
                        smp = (Samples[1, k] + Samples[1, k + 1] + Samples[1, k + 2] + Samples[1, k + 3]) / 4.0f;
                        xlsx_data[1, i] = smp;
                        smp *= gymul;
                        gPoints[i].Y = gy0 - (int)smp;
                    }
                    else
                    {
                        gPoints[i].Y = gy0 - (int)(Samples[1, k] * gymul);
                        xlsx_data[1, i] = Samples[1, k];
                    }
                }
           
                // The reverse curve reuses gPoints and the AllOk set above, drawn blue on pass and
                // red on fail.
                if (AllOk)
                    BmpGraph.DrawLines(pen_curve_OK2, gPoints);
                else
                    BmpGraph.DrawLines(pen_curve_FAIL, gPoints);
            }

            PGraph_Paint(null, null);
        }
        #endregion drawing

        /// <summary>
        /// Copies the bitmap through the Graphics made in the constructor; callers pass nulls
        /// because neither argument is read.
        /// </summary>
        private void PGraph_Paint(object sender, PaintEventArgs e)
        {
            PGraph.DrawImage(MyBmp, 0, 0);
        }

        #region export_functions
        /// <summary>
        /// Joins preset name, "_#", serial and the local date and time in unpadded fields. Both
        /// exports append their own extension to it, so a PNG and an xlsx from one capture share a
        /// name.
        /// </summary>
        private void generate_export_filename()
        {
            DateTime dt = DateTime.Now;
            Export_filename = tbPresetName.Text + "_#" + udSerial.Value.ToString() + "_" +
                dt.Year.ToString() + '-' + dt.Month.ToString() + '-' + dt.Day.ToString() +
                        '_' + dt.Hour.ToString() + '-' + dt.Minute.ToString() + '-' + dt.Second.ToString();
        }

        /// <summary>
        /// Saves MyBmp as DrawPHgraph last drew it into the results folder.
        /// </summary>
        private void GraphPNG_Export()
        {
            string picname = Export_filename + ".png";
            MyBmp.Save(PHresultsPath + picname, ImageFormat.Png);
            testmsg("Graph image exported " + picname);
        }
        /// <summary>
        /// Writes one sheet: columns A to D hold the 1000 plot points (index, time, forward
        /// current, reverse current when present) and columns F and G a summary of file name,
        /// serial, settings, sampling and each pass's measurements and result. Time is i × 0.065 ×
        /// gxstep ms and current is value × 0.025 A, e.g. point 200 at gxstep 5 is at 65 ms and a
        /// value of 400 is 10 A.
        /// </summary>
        private void Xlsx_Export()
        {
            string PHxlsxname = Export_filename + ".xlsx";
            Workbook workbook = new Workbook(WorkbookFormat.Excel2007);
            workbook.Worksheets.Add("P&H-test");
            // The summary sits in column F with values in G; data rows use only A to D, so both
            // share rows without overlap.
            int column = 5;
            int row = 0;
            workbook.Worksheets[0].Columns[0].Width = 1600;
            workbook.Worksheets[0].Columns[1].Width = 3000;
            workbook.Worksheets[0].Columns[2].Width = 3000;
            workbook.Worksheets[0].Columns[3].Width = 3000;
            workbook.Worksheets[0].Columns[column].Width = 4000;

            workbook.Worksheets[0].Rows[row].Cells[0].Value = "#";
            workbook.Worksheets[0].Rows[row].Cells[1].Value = "Time[ms]";
            if (!graph_data_ready2)
                workbook.Worksheets[0].Rows[row].Cells[2].Value = "Iout [A]";
            else
            {
                workbook.Worksheets[0].Rows[row].Cells[2].Value = "FWD Iout [A]";
                workbook.Worksheets[0].Rows[row].Cells[3].Value = "REW Iout [A]";
            }
            workbook.Worksheets[0].Rows[row].Cells[0].CellFormat.Alignment = HorizontalCellAlignment.Right;
            workbook.Worksheets[0].Rows[row].Cells[1].CellFormat.Alignment = HorizontalCellAlignment.Right;
            workbook.Worksheets[0].Rows[row].Cells[2].CellFormat.Alignment = HorizontalCellAlignment.Right;
            workbook.Worksheets[0].Rows[row].Cells[3].CellFormat.Alignment = HorizontalCellAlignment.Right;
            workbook.Worksheets[0].Rows[row].Cells[0].CellFormat.BottomBorderStyle = CellBorderLineStyle.Thick;
            workbook.Worksheets[0].Rows[row].Cells[1].CellFormat.BottomBorderStyle = CellBorderLineStyle.Thick;
            workbook.Worksheets[0].Rows[row].Cells[2].CellFormat.BottomBorderStyle = CellBorderLineStyle.Thick;
            workbook.Worksheets[0].Rows[row].Cells[3].CellFormat.BottomBorderStyle = CellBorderLineStyle.Thick;
            workbook.Worksheets[0].Rows[row].Cells[4].CellFormat.BottomBorderStyle = CellBorderLineStyle.Thick;
            workbook.Worksheets[0].Rows[row].Cells[column].CellFormat.BottomBorderStyle = CellBorderLineStyle.Thick;


            workbook.Worksheets[0].Rows[row].Cells[column].Value = "Filename";
            workbook.Worksheets[0].Rows[row].Cells[column + 1].Value = PHxlsxname;
            workbook.Worksheets[0].Rows[row].Cells[column].CellFormat.Font.ColorInfo = new WorkbookColorInfo(System.Drawing.Color.Blue);
            row++;
            workbook.Worksheets[0].Rows[row].Cells[column].Value = "Serial #";
            workbook.Worksheets[0].Rows[row].Cells[column + 1].Value = udSerial.Value.ToString();
            workbook.Worksheets[0].Rows[row].Cells[column].CellFormat.Font.ColorInfo = new WorkbookColorInfo(System.Drawing.Color.Blue);
            row++;
            workbook.Worksheets[0].Rows[row].Cells[column].Value = "Ipick-set[A]";
            workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = Ipick_setting1;
            workbook.Worksheets[0].Rows[row].Cells[column].Value = "Ihold-set[A]";
            workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = Ihold_setting1;
            workbook.Worksheets[0].Rows[row].Cells[column].Value = "Tpick[ms]";
            workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = Tpick_setting1;
            // Sampling period is 65 µs times gxstep, e.g. 325 µs at gxstep 5.
            workbook.Worksheets[0].Rows[row].Cells[column].Value = "Sampling: " + (65.0f * gxstep).ToString() + "us";
            row++;
            row++;

            // The Forward and Reverse headings appear only when a reverse pass exists.
            if (graph_data_ready2)
            {
                workbook.Worksheets[0].Rows[row].Cells[column].Value = "Forward";
                workbook.Worksheets[0].Rows[row++].Cells[column].CellFormat.Font.ColorInfo = new WorkbookColorInfo(System.Drawing.Color.Blue);
            }

            workbook.Worksheets[0].Rows[row].Cells[column].Value = "T-rise[ms]";
            workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = Math.Round(T_rise1, 1);
            workbook.Worksheets[0].Rows[row].Cells[column].Value = "I-pick[A]";
            workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = Math.Round(Ipick_meas1, 2);
            workbook.Worksheets[0].Rows[row].Cells[column].Value = "Duty-Pick[%]";
            workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = Math.Round(DutyPick1, 1);
            workbook.Worksheets[0].Rows[row].Cells[column].Value = "I-hold[A]";
            workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = Math.Round(Ihold_meas1, 2);
            workbook.Worksheets[0].Rows[row].Cells[column].Value = "Duty-Hold[%]";
            workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = Math.Round(DutyHold1, 1);
            workbook.Worksheets[0].Rows[row].Cells[column].Value = "Hold-Position #";
            // hold_pos1 is the plot x of the hold line, not a raw sample index.
            workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = hold_pos1;
            workbook.Worksheets[0].Rows[row].Cells[column].Value = "Result";
            if (AllOk1)
            {
                workbook.Worksheets[0].Rows[row].Cells[column + 1].Value = "OK";
                workbook.Worksheets[0].Rows[row].Cells[column + 1].CellFormat.Fill = CellFill.CreateSolidFill(System.Drawing.Color.LightGreen);
            }
            else
            {
                workbook.Worksheets[0].Rows[row].Cells[column + 1].Value = "Fail";
                workbook.Worksheets[0].Rows[row].Cells[column + 1].CellFormat.Fill = CellFill.CreateSolidFill(System.Drawing.Color.LightSalmon);
            }
            workbook.Worksheets[0].Rows[row].Cells[column + 1].CellFormat.Alignment = HorizontalCellAlignment.Right;

            if (graph_data_ready2)
            {
                row++;
                row++;
                workbook.Worksheets[0].Rows[row].Cells[column].Value = "Reverse";
                workbook.Worksheets[0].Rows[row++].Cells[column].CellFormat.Font.ColorInfo = new WorkbookColorInfo(System.Drawing.Color.Blue);
                workbook.Worksheets[0].Rows[row].Cells[column].Value = "T-rise[ms]";
                workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = Math.Round(T_rise2, 1);
                workbook.Worksheets[0].Rows[row].Cells[column].Value = "I-pick[A]";
                workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = Math.Round(Ipick_meas2, 2);
                workbook.Worksheets[0].Rows[row].Cells[column].Value = "Duty-Pick[%]";
                workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = Math.Round(DutyPick2, 1);
                workbook.Worksheets[0].Rows[row].Cells[column].Value = "I-hold[A]";
                workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = Math.Round(Ihold_meas2, 2);
                workbook.Worksheets[0].Rows[row].Cells[column].Value = "Duty-Hold[%]";
                workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = Math.Round(DutyHold2, 1);
                workbook.Worksheets[0].Rows[row].Cells[column].Value = "Hold-Position #";
                workbook.Worksheets[0].Rows[row++].Cells[column + 1].Value = hold_pos2;
                workbook.Worksheets[0].Rows[row].Cells[column].Value = "Result";
                if (AllOk2)
                {
                    workbook.Worksheets[0].Rows[row].Cells[column + 1].Value = "OK";
                    workbook.Worksheets[0].Rows[row].Cells[column + 1].CellFormat.Fill = CellFill.CreateSolidFill(System.Drawing.Color.LightGreen);
                }
                else
                {
                    workbook.Worksheets[0].Rows[row].Cells[column + 1].Value = "Fail";
                    workbook.Worksheets[0].Rows[row].Cells[column + 1].CellFormat.Fill = CellFill.CreateSolidFill(System.Drawing.Color.LightSalmon);
                }
                workbook.Worksheets[0].Rows[row].Cells[column + 1].CellFormat.Alignment = HorizontalCellAlignment.Right;
            }


            // Row 0 is the header, so point i goes in row i + 1.
            for (int i = 0; i < glength; i++)
            {
                workbook.Worksheets[0].Rows[i + 1].Cells[0].Value = i;
                workbook.Worksheets[0].Rows[i + 1].Cells[1].Value = i * 0.065d * gxstep;
                workbook.Worksheets[0].Rows[i + 1].Cells[2].Value = Math.Round(xlsx_data[0, i] * 0.025d, 2); // 25mA per sample
                if (graph_data_ready2)
                    workbook.Worksheets[0].Rows[i + 1].Cells[3].Value = Math.Round(xlsx_data[1, i] * 0.025d, 2); // 25mA per sample
            }
            workbook.Save(PHresultsPath + PHxlsxname);
            testmsg("Excel file exported " + PHxlsxname);
        }

        #endregion

        private void panelZalrotec_Click(object sender, EventArgs e)
        {
            Process.Start("http://www.zalrotec.example");
        }

        #region HScam_and_timer

        /// <summary>
        /// 's' starts the camera timer, and setting HScamTimerLetsStop makes timer1_Tick send 'p'
        /// when the next run or capture ends.
        /// </summary>
        private void bTimerStart_Click(object sender, EventArgs e)
        {
            cmd_HScamTimer[5] = (byte)'s';
            sendcmd('T', ref cmd_HScamTimer);
            HScamTimerLetsStop = true;
        }

        /// <summary>
        /// 'p' stops it, and clearing the flag keeps timer1_Tick from stopping it again.
        /// </summary>
        private void bTimerStop_Click(object sender, EventArgs e)
        {
            cmd_HScamTimer[5] = (byte)'p';
            sendcmd('T', ref cmd_HScamTimer);
            HScamTimerLetsStop = false;
        }

        /// <summary>
        /// Sends 'm', waits the set delay, then starts a timed run; bStart2s_Click sends 'm' and
        /// waits again when the camera option is checked.
        /// </summary>
        private void bTimerCamStart_Click(object sender, EventArgs e)
        {
            cmd_HScamTimer[5] = (byte)'m';
            sendcmd('T', ref cmd_HScamTimer);
            Thread.Sleep((byte)udHScamDelay.Value);
            HScamTimerLetsStop = true;
            bStart2s_Click(null, null);
        }

        private void bShutter_Click(object sender, EventArgs e)
        {
            cmd_HScamTimer[5] = (byte)'h';  // 104 
         sendcmd('T', ref cmd_HScamTimer);
        }

        /// <summary>
        /// Byte 6 is the slider position plus one, so position 0 sends 1; it stays in
        /// cmd_HScamTimer and goes out with later sub-commands too.
        /// </summary>
        private void trBrightness_Scroll(object sender, EventArgs e)
        {
            cmd_HScamTimer[5] = (byte)'b';
            cmd_HScamTimer[6] = (byte)(trBrightness.Value + 1);
            sendcmd('T', ref cmd_HScamTimer);
        }

        /// <summary>
        /// Resets the camera error count that parse_status raises for each reply with bit 1 of byte
        /// 27 set.
        /// </summary>
        private void lHScamErr_Click(object sender, EventArgs e)
        {
            HSerrCnt = 0;
            lHScamErr.Text = "0";
        }

        private void bHStest_Click(object sender, EventArgs e)
        {
            cmd_HScamTimer[5] = (byte)'t';
          sendcmd('T', ref cmd_HScamTimer);
        }

        private void bMovie_Click(object sender, EventArgs e)
        {
            cmd_HScamTimer[5] = (byte)'m';
            sendcmd('T', ref cmd_HScamTimer);
        }

        private void cHScamOn_CheckedChanged(object sender, EventArgs e)
        {
            // Warns only when the option is turned on.
            if (cHScamOn.Checked)
                MessageBox.Show("Don't forget to setup the camera manually to \r\nHFR mode standby state! (middle button)");
        }

        /// <summary>
        /// While the picture is shown, any key closes it and is consumed; otherwise Ctrl+F8 opens
        /// it if the file exists.
        /// </summary>
        private void PHprogForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (is_image)
            {
                panel_Img.Visible = false;
                panel_Img.BackgroundImage.Dispose();    // frees the picture and its file
                panel_Img.BackgroundImage = null;
                panel_Img.SendToBack();
                is_image = false;
                e.Handled = true;
                return;
            }
            if (!is_image && e.KeyCode == Keys.F8 && e.Modifiers == Keys.Control)
            {
                if (File.Exists(PHpck))
                {
                    panel_Img.BackgroundImage = Image.FromFile(PHpck);
                    is_image = true;
                    panel_Img.Visible = true;
                    panel_Img.BringToFront();
                }
                e.Handled = true;
                return;
            }
        }
        #endregion


        private void bTest1_Click(object sender, EventArgs e)
        {
            // 't' with sub-command byte 1.
            cmdbuff[5] = 1;
            sendcmd('t', ref cmdbuff);
        }

        /// <summary>
        /// Sub-command 2 puts the channel in byte 6 for modes 0 and 2; other modes send byte 6 as
        /// the last command left it. The duty frame then follows at once with the slider's value.
        /// </summary>
        private void bTest2_Click(object sender, EventArgs e)
        {
            cmdbuff[5] = 2;
            switch (PH_Bp_ActMode)
            {
                case 0:
                    cmdbuff[6] = (byte)(cBpNeg_Ch2.Checked ? 2 : 1);
                    break;
                case 2:
                    cmdbuff[6] = (byte)(cBpNeg_Ch2.Checked ? 2 : 1);
                    break;
            }
            sendcmd('t', ref cmdbuff);
            trDuty_Scroll(null, null);
        }

        /// <summary>
        /// Sub-command 3 sends the slider value in byte 7 for the checkbox's channel; the label
        /// shows the same raw value.
        /// </summary>
        private void trDuty_Scroll(object sender, EventArgs e)
        {
            ltrDuty.Text = trDuty.Value.ToString();
            cmdbuff[5] = 3;
            cmdbuff[6] = (byte)(cBpNeg_Ch2.Checked ? 2 : 1);
            cmdbuff[7] = (byte)(trDuty.Value);
            
            sendcmd('t', ref cmdbuff);

        }


    

        #region device_link
        /// <summary>
        /// Sends one command frame and reads the board's status reply. Returns 0 when a valid
        /// reply came, 1 when the port is closed or the write or read failed, 2 for a bad reply.
        /// </summary>
        private int sendcmd(char cmd, ref byte[] buff)
        {
            // header: sync 0x55 0xAA, command letter, frame length, sum of the parameters
            buff[0] = 0x55;
            buff[1] = 0xAA;
            buff[2] = (byte)cmd;
            buff[3] = (byte)buff.Length;
            // Byte 4 is the sum of bytes 5 to 15 modulo 256, since byte addition wraps: parameters
            // 25, 5, 10, 1, 1, 1, 1 and zeros give 44. Bytes the caller didn't set keep earlier
            // values and are sent and summed too.
            buff[4] = 0;
            for (int i = 5; i < buff.Length; i++)
                buff[4] += buff[i];
            // For D2XX, Write leaves the sent count in n and Read then replaces it with the count
            // received.
            uint n = 0;
            int err = 0;
            try
            {
                if (!D2XX_mode)
                {
                    myserialPort.Write(buff, 0, buff.Length);
                    // Serial Read can return fewer bytes than asked, so the loop repeats until 32
                    // have arrived; a silent board ends it with a timeout exception after
                    // ReadTimeout.
                    while (n < statusbuff.Length)
                        n += (uint)myserialPort.Read(statusbuff, (int)n, statusbuff.Length - (int)n);
                }
                else if (myFtdiDevice.Write(buff, buff.Length, ref n) != FTDI.FT_STATUS.FT_OK || n != buff.Length)
                    err = 1;
                else
                    myFtdiDevice.Read(statusbuff, (uint)statusbuff.Length, ref n);
            }
            catch (Exception)   // closed port, failed write or read timeout
            {
                err = 1;
            }
            // Only a completed transfer is parsed; a short D2XX read leaves n under 32, which
            // parse_status rejects.
            if (err == 0 && !parse_status(cmd, n))
                err = 2;
            // Counts a drop only on the change from a good link to a failed one, so a board that
            // stays away adds one to DisconnectCnt, not one per poll.
            if (err != 0 && link_ok)
            {
                DisconnectCnt++;
                lDisconnectCnt.Text = DisconnectCnt.ToString();
                lDisconnectCnt.Visible = true;
                disable_PHbuttons();
            }
            // Set after parse_status, which needs the previous value to recognise a reconnect.
            link_ok = err == 0;
            return err;
        }

        /// <summary>
        /// Accepts the reply only when all 32 bytes came, it begins 0xAA 0x55, echoes the command
        /// letter and byte 31 equals the sum of bytes 0 to 30 modulo 256. It then copies board
        /// type, mode, voltage, current limit, both channels' settings and measurements and the
        /// camera bits. On the first good reply after a failure it also rebuilds the controls and
        /// loads the board's settings into them; a type or mode change only rebuilds.
        /// </summary>
        private bool parse_status(char cmd, uint n)
        {
            byte[] s = statusbuff;
            byte sum = 0;
            for (int i = 0; i < 31; i++)
                sum += s[i];
            if (n != s.Length || s[0] != 0xAA || s[1] != 0x55 || s[2] != (byte)cmd || s[31] != sum)
                return false;
            // IndexOf returns -1 when byte 4 matches no mode byte.
            int mode = Array.IndexOf(PH_Bp_Modes_Write, s[4]);
            bool changed = PH_Bp != (s[3] == 1) || PH_Bp_ActMode != mode;
            PH_Bp = s[3] == 1;
            PH_Bp_ActMode = mode;
            // Byte 6 is tenths of a volt, e.g. 243 shows 24.3 V.
            tb_Vin.Text = (s[6] / 10.0).ToString("N1") + " V";
            if (PH_Bp)
                lIlimitRead.Text = "I limit: " + s[5] + " A";
            // The inverse of bWrite's packing: byte 25 is 2.5 A, a pick byte of 10 is 20.
            Ipick_setting1 = s[7] / 10.0;
            Ihold_setting1 = s[8] / 10.0;
            Tpick_setting1 = s[9] * 2;
            Ipick_setting2 = s[10] / 10.0;
            Ihold_setting2 = s[11] / 10.0;
            Tpick_setting2 = s[12] * 2;
            // Channel 1 fills bytes 13 to 19 and channel 2 bytes 20 to 26.
            lMeas1.Text = parse_meas(s, 13, out T_rise1, out Ipick_meas1, out DutyPick1, out Ihold_meas1, out DutyHold1, out AllOk1);
            lMeas2.Text = parse_meas(s, 20, out T_rise2, out Ipick_meas2, out DutyPick2, out Ihold_meas2, out DutyHold2, out AllOk2);
            HScamWired = (s[27] & 1) != 0;
            if ((s[27] & 2) != 0)
            {
                HSerrCnt++;
                lHScamErr.Text = HSerrCnt.ToString();
            }
            if (!link_ok || changed)
                enable_PHcontrols();
            if (!link_ok)
            {
                // on connect the setting controls show what the board holds
                udIpick1.Value = (decimal)Ipick_setting1;
                udIhold1.Value = (decimal)Ihold_setting1;
                udTpick1.Value = (decimal)Tpick_setting1;
                udIpick2.Value = (decimal)Ipick_setting2;
                udIhold2.Value = (decimal)Ihold_setting2;
                udTpick2.Value = (decimal)Tpick_setting2;
                // The mode goes to the list only when it indexes an item; the limit index undoes
                // bWrite's +18, e.g. 20 selects index 2.
                if (PH_Bp && mode < cbProgMode.Items.Count)
                {
                    cbProgMode.SelectedIndex = mode;
                    cbIlimit.SelectedIndex = s[5] - 18;
                }
            }
            return true;
        }

        // One channel's measurements of its last pulse, at byte o of the status reply.
        private string parse_meas(byte[] s, int o, out double T_rise, out double Ipick_meas, out double DutyPick,
            out double Ihold_meas, out double DutyHold, out bool ok)
        {
            // T_rise is a 16-bit big-endian value in tenths, so 0x01, 0x2C = 300 gives 30.0;
            // currents are tenths, duties whole numbers, and the pass flag counts only when it
            // equals 1.
            T_rise = (s[o] << 8 | s[o + 1]) / 10.0;
            Ipick_meas = s[o + 2] / 10.0;
            DutyPick = s[o + 3];
            Ihold_meas = s[o + 4] / 10.0;
            DutyHold = s[o + 5];
            ok = s[o + 6] == 1;
            return "T-rise " + T_rise + " ms\r\nI-pick " + Ipick_meas + " A, duty " + DutyPick + " %\r\nI-hold " +
                Ihold_meas + " A, duty " + DutyHold + " %\r\n" + (ok ? "OK" : "Fail");
        }

        private bool InitFTDIConnection()
        {
            // Closes any open handle and opens the first device; on success sets 300 ms read and
            // write timeouts and probes with 'R'. Polling is on as soon as the device opens, but
            // true is returned only when the probe gets a valid reply.
            if (myFtdiDevice.IsOpen)
                myFtdiDevice.Close();
            D2XX_mode = myFtdiDevice.OpenByIndex(0) == FTDI.FT_STATUS.FT_OK;
            polling_enabled = D2XX_mode;
            if (!D2XX_mode)
                return false;
            myFtdiDevice.SetTimeouts(300, 300);
            return sendcmd('R', ref cmdbuff) == 0;
        }

        /// <summary>
        /// Tries each port name in turn at 115200 baud: one that fails to open is skipped, one
        /// whose board doesn't answer 'R' is closed again, and the first that answers stays open
        /// with polling on. With no answer the controls are disabled and a message asks for a
        /// reconnect.
        /// </summary>
        private void ScanCOMports()
        {
            D2XX_mode = false;
            polling_enabled = false;
            if (myserialPort.IsOpen)
                myserialPort.Close();
            // Set while the port is closed, which ReadBufferSize requires.
            myserialPort.BaudRate = 115200;
            myserialPort.ReadTimeout = 300;
            myserialPort.ReadBufferSize = 65536;    // room for a whole capture
            foreach (string port in SerialPort.GetPortNames())
            {
                try
                {
                    myserialPort.PortName = port;
                    myserialPort.Open();
                }
                catch (Exception)
                {
                    continue;
                }
                if (sendcmd('R', ref cmdbuff) == 0)
                {
                    polling_enabled = true;
                    return;
                }
                myserialPort.Close();
            }
            testmsg("No PH board answers: connect it and press Reconnect");
            disable_PHbuttons();
        }

        /// <summary>
        /// Every status message goes to the one lMsg label, replacing the previous one.
        /// </summary>
        private void testmsg(string msg)
        {
            lMsg.Text = msg;
        }
        #endregion
    }
}
