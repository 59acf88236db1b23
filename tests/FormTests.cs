/*
 * Drives PHprogForm end to end through its private controls and fields, reached by reflection,
 * while the form talks through the FTDI stub to the one static PHBpBoard. The asserts read that
 * board's settings, outputs and camera state directly. Buttons are pressed with PerformClick, and
 * other events are raised through the controls' protected On... methods. Anything the form does
 * from its timers needs Pump to run the message loop. Capture wraps a graph capture with both
 * exports on and waits for the files in the form's results folder. Tests run one at a time because
 * they share that board and those files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ClosedXML.Excel;
using FTD2XX_NET;
using PHprogrammer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test goes through the window as Program.Main creates it, with the stand-in board behind it.
// The board keeps its settings between tests, so a test that needs them clicks a preset first.
public class FormTests
{
    /// <summary>
    /// Shared by every test and by each form's FTDI object, so what one form writes is what the
    /// next form reads on opening.
    /// </summary>
    static PHBpBoard board = PHBpBoard.Attached;

    /// <summary>
    /// The form is shown, not just built, so its Load event has run and its buttons are visible,
    /// which PerformClick requires.
    /// </summary>
    static PHprogForm Open()
    {
        var form = new PHprogForm();
        form.Show();
        return form;
    }

    /// <summary>
    /// Looks the field up by its exact private name; a misspelt name gives a null FieldInfo and a
    /// NullReferenceException rather than an assertion failure. Value-type fields such as
    /// graph_data_ready1 unbox through the cast.
    /// </summary>
    static T Field<T>(PHprogForm form, string name) =>
        (T)typeof(PHprogForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

    /// <summary>
    /// PerformClick raises Click only when the button can be selected, so a hidden or disabled
    /// button silently does nothing; it also validates the focused control first.
    /// </summary>
    static void Click(PHprogForm form, string name) => Field<Button>(form, name).PerformClick();

    // Raises a control's event as the user would, through its protected On... method.
    static void Raise(Control c, string on, EventArgs e) =>
        c.GetType().GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });

    // Runs the message loop (and so Timer1) until the condition holds.
    static void Pump(Func<bool> until, int ms = 10000)
    {
        var sw = Stopwatch.StartNew();
        // Returns on timeout without failing; the asserts after each Pump report a condition that
        // never came true.
        while (!until() && sw.ElapsedMilliseconds < ms)
        {
            // Processes queued messages on this thread, including Windows Forms timer ticks and
            // calls marshalled to the form.
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    // Captures with exports on and returns the new .xlsx and .png of this preset name.
    static string[] Capture(PHprogForm form, string button, string preset)
    {
        Field<TextBox>(form, "tbPresetName").Text = preset;
        Field<CheckBox>(form, "cXlsxEn").Checked = true;
        Field<CheckBox>(form, "cPNGexport").Checked = true;
        string dir = Field<string>(form, "PHresultsPath");
        // Old files of the same preset are deleted so that the count of two below counts only this
        // capture's .png and .xlsx.
        foreach (string f in Directory.GetFiles(dir, preset + "_*"))
            File.Delete(f);
        Click(form, button);
        // Stops early on a lost-data message, so a short capture returns with no files instead of
        // waiting the full 10 s.
        Pump(() => Directory.GetFiles(dir, preset + "_*").Length == 2 || Field<Label>(form, "lMsg").Text.Contains("lost"));
        // Sorting by name puts the .png ahead of the .xlsx when both share a stem, which the Graph
        // test relies on.
        return Directory.GetFiles(dir, preset + "_*").OrderBy(f => f).ToArray();
    }

    // The values beside each cell of column F that holds this label.
    static List<XLCellValue> Values(IXLWorksheet ws, string label) =>
        ws.Column(6).CellsUsed().Where(c => c.GetString() == label).Select(c => c.CellRight().Value).ToList();

    [Fact]
    public void Starts_connects_and_shows_the_board_status()
    {
        using (var form = Open())
        {
            // The Bipolar preset writes mode 0x10 with the default settings, so the status comes
            // back known: Vin byte 240 shows as 24.0 V, and limit byte 21 shows as 21 A.
            Click(form, "bT_Bipolar");
            Assert.True(Field<Button>(form, "bWrite").Enabled);
            Assert.Equal("24.0 V", Field<TextBox>(form, "tb_Vin").Text);
            Assert.Equal("I limit: 21 A", Field<Label>(form, "lIlimitRead").Text);
            Assert.True(Field<Button>(form, "bStartNeg").Visible);
            Assert.False(Field<GroupBox>(form, "gbSetingsCh2").Visible);
        }
        // A fresh form reads the stored settings back: Ipick byte 40 is 4.0 A, and Tpick byte 30
        // is 60 ms, since the board counts Tpick in 2 ms steps.
        using (var form = Open())
        {
            Assert.Equal(4.0M, Field<NumericUpDown>(form, "udIpick1").Value);
            Assert.Equal(60M, Field<NumericUpDown>(form, "udTpick1").Value);
            Assert.Equal(0, Field<ComboBox>(form, "cbProgMode").SelectedIndex);
        }
    }

    [Fact]
    public void Write_sends_settings_that_the_board_reports_back()
    {
        using (var form = Open())
        {
            // Index 2 is the mode that shows the channel 2 settings group, as the assert after the
            // write checks.
            Field<ComboBox>(form, "cbProgMode").SelectedIndex = 2;
            Field<ComboBox>(form, "cbIlimit").SelectedIndex = 1;
            Field<NumericUpDown>(form, "udIpick1").Value = 5.5M;
            Field<NumericUpDown>(form, "udIpick2").Value = 3.5M;
            Field<NumericUpDown>(form, "udIhold2").Value = 0.8M;
            Field<NumericUpDown>(form, "udTpick2").Value = 100;
            Click(form, "bWrite");
            Assert.True(Field<GroupBox>(form, "gbSetingsCh2").Visible);
            Assert.Equal("I limit: 19 A", Field<Label>(form, "lIlimitRead").Text);
        }
        // The second form sees only what the board stored: 5.5 A went as 55, 0.8 A as 8 and 100 ms
        // as 50, and each comes back unchanged.
        using (var form = Open())
        {
            Assert.Equal(5.5M, Field<NumericUpDown>(form, "udIpick1").Value);
            Assert.Equal(3.5M, Field<NumericUpDown>(form, "udIpick2").Value);
            Assert.Equal(0.8M, Field<NumericUpDown>(form, "udIhold2").Value);
            Assert.Equal(100M, Field<NumericUpDown>(form, "udTpick2").Value);
            Assert.Equal(2, Field<ComboBox>(form, "cbProgMode").SelectedIndex);
            Assert.Equal(1, Field<ComboBox>(form, "cbIlimit").SelectedIndex);
        }
    }

    [Fact]
    public void Odd_Tpick_rounds_up_to_the_next_2_ms()
    {
        using (var form = Open())
        {
            var tpick = Field<NumericUpDown>(form, "udTpick1");
            tpick.Value = 41;
            // ValidateChildren runs the validation events the user would trigger by leaving the
            // box, and that is where 41 ms becomes 42.
            form.ValidateChildren();
            Assert.Equal(42M, tpick.Value);
            Click(form, "bWrite");
            // 42 ms is stored in 2 ms units as 21.
            Assert.Equal(21, board.settings[2]);
        }
    }

    [Fact]
    public void Lost_link_counts_a_disconnect_and_Reconnect_restores_it()
    {
        using (var form = Open())
        {
            Field<FTDI>(form, "myFtdiDevice").Close();     // the cable is pulled
            // With the stub closed, Write returns FT_DEVICE_NOT_OPENED, so this start is the
            // failed command the form counts as a disconnect and answers by disabling bWrite.
            Click(form, "bStart1");
            var count = Field<Label>(form, "lDisconnectCnt");
            Assert.True(count.Visible);
            Assert.Equal("1", count.Text);
            Assert.False(Field<Button>(form, "bWrite").Enabled);
            // Reconnect opens device 0 again; the stub also empties its reply queue on open, so no
            // stale bytes remain.
            Click(form, "bReconnect");
            Assert.True(Field<Button>(form, "bWrite").Enabled);
            Raise(count, "OnClick", EventArgs.Empty);
            Assert.False(count.Visible);
        }
    }

    [Fact]
    public void Graph_exports_this_pulse_to_xlsx_and_png()
    {
        using (var form = Open())
        {
            Click(form, "bT_Bipolar");
            string[] files = Capture(form, "bGraph", "G1");
            Assert.EndsWith(".png", files[0]);
            Assert.EndsWith(".xlsx", files[1]);
            var ws = new XLWorkbook(files[1]).Worksheet(1);
            Assert.Equal("#", ws.Cell(1, 1).GetString());
            Assert.Equal("Iout [A]", ws.Cell(1, 3).GetString());
            // Rows 2 to 1001 hold plot points 0 to 999, so the capture is written as exactly 1000
            // points.
            Assert.Equal(999, ws.Cell(1001, 1).GetDouble());
            Assert.True(ws.Cell(1002, 1).IsEmpty());
            // The coil's limit is 24 V / 2 Ω = 12 A, well above the 4 A pick setting, so the
            // current levels off at exactly 4.0 A (160 counts of 25 mA).
            Assert.Equal(4.0, ws.Column(3).CellsUsed().Skip(1).Max(c => c.GetDouble()));
            Assert.Equal(4.0, Values(ws, "Ipick-set[A]")[0]);
            Assert.Equal(60.0, Values(ws, "Tpick[ms]")[0]);
            Assert.Equal(4.0, Values(ws, "I-pick[A]")[0]);
            // The stub's rise time is −10 ms × ln(1 − 4/12) ≈ 4.05 ms, sent as 40 tenths, so the
            // sheet shows 4.0.
            Assert.Equal(4.0, Values(ws, "T-rise[ms]")[0]);
            Assert.Equal("OK", Values(ws, "Result")[0]);
        }
    }

    [Fact]
    public void Graph2dir_exports_forward_and_reverse()
    {
        using (var form = Open())
        {
            Click(form, "bT_Bipolar");
            string[] files = Capture(form, "bGraph2dir", "G2");
            var ws = new XLWorkbook(files[1]).Worksheet(1);
            Assert.Equal("FWD Iout [A]", ws.Cell(1, 3).GetString());
            Assert.Equal("REW Iout [A]", ws.Cell(1, 4).GetString());
            // The reverse direction uses channel code 2, which outside dual mode takes channel 1's
            // settings in the stub, so it reaches the same 4.0 A.
            Assert.Equal(4.0, ws.Column(4).CellsUsed().Skip(1).Max(c => c.GetDouble()));
            Assert.Single(Values(ws, "Forward"));
            Assert.Single(Values(ws, "Reverse"));
            // Tpick 60 ms: the hold flag is on sample 924, gxstep 1.848, so plot point 500 in both directions
            Assert.Equal(new XLCellValue[] { 500, 500 }, Values(ws, "Hold-Position #"));
            Assert.Equal(new XLCellValue[] { "OK", "OK" }, Values(ws, "Result"));
        }
    }

    [Fact]
    public void Short_capture_is_reported_and_not_exported()
    {
        using (var form = Open())
        {
            Field<TextBox>(form, "tbPresetName").Text = "G3";
            // The stub answers inside Write, so the status reply and capture bytes are already
            // queued when the next line reads 100 of them.
            Click(form, "bGraph");
            uint n = 0;
            Field<FTDI>(form, "myFtdiDevice").Read(new byte[100], 100, ref n);   // 100 bytes lost on the way
            string[] files = Capture(form, "bGraph", "G3");
            Assert.Empty(files);
            // (32768 − 100) / 2 = 16334 is the number of two-byte samples left after the 100 bytes
            // taken; the empty file list shows a short capture is not exported.
            Assert.Equal("Err! USB Graph data lost, Samples=16334", Field<Label>(form, "lMsg").Text);
        }
    }

    [Fact]
    public void Smoothing_and_marks_redraw_the_last_capture()
    {
        using (var form = Open())
        {
            Click(form, "bT_Bipolar");
            Click(form, "bGraph");
            // Waits on the form's own flag for the received capture rather than on files, since no
            // export is asked for here.
            Pump(() => Field<bool>(form, "graph_data_ready1"));
            var data = Field<float[,]>(form, "xlsx_data");
            var bmp = Field<Bitmap>(form, "MyBmp");
            // Plot point 10 lies on the rising edge; its value is kept from before smoothing for
            // comparison.
            float rising = data[0, 10];
            // Counts non-white pixels along row 10 between x 41 and 530: none while no mark is
            // set, and exactly one once mark 1 is at 10.
            Func<int> marked = () => Enumerable.Range(41, 490).Count(x => bmp.GetPixel(x, 10).ToArgb() != Color.White.ToArgb());
            Assert.Equal(0, marked());
            // The green pixel shows the 4 A plateau is drawn in the colour for a passed result.
            Assert.Equal(Color.Green.ToArgb(), bmp.GetPixel(300, 40).ToArgb());   // the 4 A plateau, drawn as passed
            Field<CheckBox>(form, "cSmoothing").Checked = true;
            // data is the array fetched before the box was checked, so this passes only if
            // smoothing rewrites that same array in place.
            Assert.True(data[0, 10] > rising);
            Field<NumericUpDown>(form, "udTmark1").Value = 10;
            // bmp is the Bitmap fetched earlier, so the new mark must be drawn into that same
            // object to be counted.
            Assert.Equal(1, marked());
        }
    }

    [Fact]
    public void Outputs_start_and_stop()
    {
        using (var form = Open())
        {
            Click(form, "bT_Bipolar");
            Click(form, "bStart1");
            // Start1 sends 'S' for channel code 1; the stub switches output 1 on, runs a pulse and
            // returns its measurements, which lMeas1 shows.
            Assert.True(board.output[1]);
            Assert.Contains("I-pick 4 A", Field<Label>(form, "lMeas1").Text);
            Click(form, "bStop1");
            Assert.False(board.output[1]);
            Click(form, "bStart2");
            Assert.True(board.output[2]);
            Click(form, "bStop2");
            Assert.False(board.output[2]);
            // In bipolar mode the negative start goes to channel code 2, the output that bStop2
            // switches off.
            Click(form, "bStartNeg");
            Assert.True(board.output[2]);
            Click(form, "bStop2");
            Click(form, "bStart2s");
            Assert.True(board.output[1]);
            // This start is switched off by the form itself, so the message loop must run until
            // the board sees the stop.
            Pump(() => !board.output[1]);
            Assert.False(board.output[1]);
        }
    }

    [Fact]
    public void Presets_write_their_mode_and_the_controls_follow()
    {
        using (var form = Open())
        {
            Click(form, "bT_Dual");
            // Each preset writes all eight settings bytes; here they are the defaults with mode
            // 0x12.
            Assert.Equal(new byte[] { 40, 10, 30, 0x12, 40, 10, 30, 21 }, board.settings);
            Assert.True(Field<GroupBox>(form, "gbMeasCh2").Visible);
            Assert.Equal("Start1", Field<Button>(form, "bStart1").Text);
            Click(form, "bT_Paralel");
            Assert.Equal(0x13, board.settings[3]);
            Assert.False(Field<GroupBox>(form, "gbMeasCh2").Visible);
            Assert.False(Field<Button>(form, "bStartNeg").Visible);
            Click(form, "bT_Bipolar");
            Assert.Equal(0x10, board.settings[3]);
            Assert.True(Field<Button>(form, "bStartNeg").Visible);
            Assert.Equal("Start+", Field<Button>(form, "bStart1").Text);
        }
    }

    [Fact]
    public void Output_tests_reach_the_board()
    {
        using (var form = Open())
        {
            Click(form, "bT_Bipolar");
            Click(form, "bTest1");
            Assert.Equal(1, board.test);
            Field<CheckBox>(form, "cBpNeg_Ch2").Checked = true;
            var duty = Field<TrackBar>(form, "trDuty");
            duty.Value = 40;
            Click(form, "bTest2");
            // The stub keeps the duty byte only from a 't' frame with code 3, while code 2 sets
            // test and test_channel, so this triple checks that both reached the board.
            Assert.Equal(new byte[] { 2, 2, 40 }, new[] { board.test, board.test_channel, board.test_duty });
            duty.Value = 55;
            // Setting Value raises no Scroll event, so the test raises it to make the form send
            // the new duty and update ltrDuty.
            Raise(duty, "OnScroll", EventArgs.Empty);
            Assert.Equal(55, board.test_duty);
            Assert.Equal("55", Field<Label>(form, "ltrDuty").Text);
            Click(form, "bTest3");
            // Test 3 and test 4 send codes 4 and 5; in the stub code 3 is the duty frame.
            Assert.Equal(4, board.test);
            Click(form, "bTest4");
            Assert.Equal(5, board.test);
        }
    }

    [Fact]
    public void Cyclic_test_counts_cycles_and_stops()
    {
        using (var form = Open())
        {
            Click(form, "bT_Bipolar");
            // A stop with nothing running has to pass quietly, as the test goes on from here.
            Click(form, "bCycleStop");                  // stop before any start
            var count = Field<Label>(form, "lCycleCount");
            var status = Field<Label>(form, "lCycleStatus");
            var ui = Thread.CurrentThread;
            bool offThread = false;
            // Records whether the count is ever updated from a thread other than the form's; this
            // is checked after the run.
            count.TextChanged += (s, e) => offThread |= Thread.CurrentThread != ui;
            Field<NumericUpDown>(form, "udCycleTon").Value = 0.1M;
            Field<NumericUpDown>(form, "udCycleToff").Value = 0.1M;
            // Short on and off times and a limit of three cycles end the run on its own.
            Field<NumericUpDown>(form, "udMaxCycles").Value = 3;
            Click(form, "bCycleStart");
            // The manual test group stays disabled while the cycle runs and is enabled again when
            // it stops.
            Assert.False(Field<GroupBox>(form, "gbTest").Enabled);
            Pump(() => status.Text == "Cyclic test stopped");
            Assert.Equal("3", count.Text);
            Assert.False(offThread);                    // the count is shown from the form's thread
            Assert.True(Field<GroupBox>(form, "gbTest").Enabled);
            Assert.False(board.output[1] || board.output[2]);
            // Double-clicking the counter resets it.
            Raise(count, "OnDoubleClick", EventArgs.Empty);
            Assert.Equal("0", count.Text);

            // A long off time lets the test stop the run during the off phase after the first
            // cycle.
            Field<NumericUpDown>(form, "udCycleToff").Value = 5;
            Click(form, "bCycleStart");
            Pump(() => count.Text == "1" && !board.output[1]);
            Click(form, "bCycleStop");
            Assert.Equal("Cyclic test stopped", status.Text);
            Thread.Sleep(200);
            // The count still reads 1 after the pause, which shows that stopping in the off phase
            // ended the run.
            Assert.Equal("1", count.Text);

            // Stop comes after the timer elapsed but before its handler ran: no cycle follows
            Click(form, "bCycleStart");
            // No messages run during this Sleep, so the on time can elapse while the form's
            // handler still waits.
            Thread.Sleep(200);
            Click(form, "bCycleStop");
            // Pumps for half a second so any late handler gets its chance to run before the
            // asserts.
            Pump(() => false, 500);
            // A count of 0 shows that a start begins the count afresh and that the late handler
            // counted no cycle.
            Assert.Equal("0", count.Text);
            Assert.False(board.output[1]);
        }
    }

    [Fact]
    public void Camera_timer()
    {
        using (var form = Open())
        {
            // The board keeps its camera state between tests, so the timer is stopped first to
            // make the next start a clean one.
            Click(form, "bTimerStop");
            Click(form, "bTimerStart");
            Assert.True(board.cam_running);
            Click(form, "bTimerStart");                 // started again while running: an error
            var errors = Field<Label>(form, "lHScamErr");
            // The board flags the error once, in bit 1 of status byte 27, and then clears it; the
            // form shows it in lHScamErr.
            Assert.Equal("1", errors.Text);
            Raise(errors, "OnClick", EventArgs.Empty);
            Assert.Equal("0", errors.Text);
            Click(form, "bTimerStop");
            Assert.False(board.cam_running);
            Click(form, "bShutter");
            Assert.Equal('h', board.cam_last);
            Click(form, "bHStest");
            Assert.Equal('t', board.cam_last);
            var brightness = Field<TrackBar>(form, "trBrightness");
            brightness.Value = 5;
            Raise(brightness, "OnScroll", EventArgs.Empty);
            // The form sends the trackbar value plus one, so 5 becomes 6.
            Assert.Equal(6, board.brightness);
            Click(form, "bMovie");
            Assert.Equal('m', board.cam_last);
            // bMovie started the timer again, so it is stopped before the next start.
            Click(form, "bTimerStop");

            Click(form, "bTimerCamStart");              // camera, then the 2 s start
            Assert.True(board.cam_running && board.output[1]);
            // The timed start ends the camera timer and the output by itself, so the loop runs
            // until the board sees that.
            Pump(() => !board.cam_running);
            Assert.False(board.output[1]);

            // checking cHScamOn shows a reminder box; a timer closes it as the user would
            var close = new System.Windows.Forms.Timer { Interval = 200 };
            close.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != form).ToList().ForEach(f => f.Close());
            close.Start();
            // Setting Checked blocks in the reminder's modal loop, which also runs the close
            // timer, so execution returns here once the box is closed.
            Field<CheckBox>(form, "cHScamOn").Checked = true;
            close.Stop();
            // With cHScamOn on, starting channel 1 also starts the camera timer in 'm' mode, and
            // stopping channel 1 stops it.
            Click(form, "bStart1");
            Assert.Equal('m', board.cam_last);
            Assert.True(board.cam_running);
            Click(form, "bStop1");
            Assert.False(board.cam_running);
            // No error is counted, because the timer was already stopped when this start came.
            Assert.Equal("0", errors.Text);
        }
    }

    [Fact]
    public void Ctrl_F8_shows_the_picture_and_any_key_hides_it()
    {
        using (var form = Open())
        {
            var panel = Field<Panel>(form, "panel_Img");
            // Raised on the form itself through its protected OnKeyDown, with Ctrl held.
            Raise(form, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.F8));
            Assert.True(panel.Visible);
            Assert.NotNull(panel.BackgroundImage);
            // Any other key hides the picture panel again.
            Raise(form, "OnKeyDown", new KeyEventArgs(Keys.A));
            Assert.False(panel.Visible);
        }
    }
}
