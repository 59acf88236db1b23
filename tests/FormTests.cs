using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FTD2XX_NET;
using PHprogrammer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FormTests
{
    static PHBpBoard board = PHBpBoard.Attached;

    // The window as Program.Main creates it, shown, with the stand-in board behind it.
    static PHprogForm Open()
    {
        var form = new PHprogForm();
        form.Show();
        return form;
    }

    static object Get(object o, string name) =>
        o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    static T C<T>(PHprogForm form, string name) => (T)Get(form, name);

    static void Click(PHprogForm form, string name) => C<Button>(form, name).PerformClick();

    static void Pump(Func<bool> until, int ms = 5000)
    {
        var sw = Stopwatch.StartNew();
        while (!until() && sw.ElapsedMilliseconds < ms)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void Starts_connects_and_shows_status()
    {
        using (var form = Open())
        {
            Assert.True(C<Button>(form, "bWrite").Enabled);
            Assert.Equal("24.0 V", C<TextBox>(form, "tb_Vin").Text);
            Assert.Contains("21 A", C<Label>(form, "lIlimitRead").Text);
        }
    }
}
