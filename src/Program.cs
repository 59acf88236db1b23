/*
 * Starts the Windows Forms app with visual styles and runs PHprogForm as its main window.
 */
using System;
using System.Windows.Forms;

namespace PHprogrammer
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new PHprogForm());
        }
    }
}
