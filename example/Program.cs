// The example host: it does the instrument framework's part. It starts the Cdma2k mode and its display,
// then runs each line of standard input as a SCPI command and prints each answer.
// Usage: Example.exe [--family CXA] [--meas CDP] [--iq FILE]
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Agilent.Sa.System;
using Agilent.SA.Application.Controls;
using Agilent.SA.Cdma2kApplication;
using Agilent.SA.Measurements;

static class Program
{
    /// <summary>
    /// Windows Forms needs the UI thread in a single-threaded apartment.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        string family = Option(args, "--family");
        string iqFile = Option(args, "--iq");
        if (family != null)
        {
            // The family name is matched ignoring case, so "cxa" works, and an unknown name throws
            // ArgumentException. It is set before the mode is created.
            LicenseUtil.InstrumentProductFamily = (ProductFamilyEnum)Enum.Parse(typeof(ProductFamilyEnum), family, true);
        }

        Cdma2kApplication app = new Cdma2kApplication();
        app.Initialize(null, Option(args, "--meas"));
        if (iqFile != null)
        {
            // A null separator splits on any whitespace. InvariantCulture makes "0.5" parse in any
            // locale. A bad token throws FormatException.
            float[] samples = File.ReadAllText(iqFile).Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            foreach (Measurement meas in app.Measurements)
            {
                // Every measurement gets the same array instance.
                meas.Samples = samples;
            }
        }
        app.Start();

        Cdma2kAppDisplay display = new Cdma2kAppDisplay(new InstrumentStyle(), app) { ClientSize = new Size(640, 400), Text = "Cdma2k" };
        // The reader thread starts only once the window is shown, because Invoke needs the
        // window's handle.
        display.Shown += (sender, e) => new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Invoke runs the command on the UI thread and waits for its answer. Blank lines
                // are skipped.
                string answer = line.Trim().Length == 0 ? null : (string)display.Invoke(new Func<string>(() => app.ScpiTree.Run(line)));
                if (answer != null)
                {
                    Console.WriteLine(answer);
                }
            }
            // At the end of input this closes the window, which ends Application.Run.
            display.BeginInvoke(new Action(display.Close));
        }) { IsBackground = true }.Start();
        // This blocks until the window closes. Only then are resources released.
        Application.Run(display);

        app.ReleaseResources();
        app.Dispose();
    }

    static string Option(string[] args, string name)
    {
        int i = Array.IndexOf(args, name);
        // With args "--meas CDP" this gives "CDP". With a trailing "--meas", or no "--meas", it
        // gives null.
        return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
    }
}
