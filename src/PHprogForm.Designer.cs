namespace PHprogrammer
{
    public partial class PHprogForm : System.Windows.Forms.Form
    {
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

            gbTest.Enabled = false;
            lCycleStatus.Text = "Cyclic test Runing";

            CycleTimer.Enabled = true;
        }
        void bCycleStop_Click(object sender, System.EventArgs e)
        {
            CycleTimer.Stop();
            cycle_is_on = false;
            Stop(1);
            gbTest.Enabled = true;
            lCycleStatus.Text = "Cyclic test stopped";
        }
        private void CycleTimer_Elapsed_Event(System.Object source, System.Timers.ElapsedEventArgs e)
        {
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
        void cAvg4smp_CheckedChanged(object sender, System.EventArgs e)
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
