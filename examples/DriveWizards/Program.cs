// Example: the start-up wizard pages over simulated drives. The motor data page (P31-P37) and the drive's
// reference and Ethernet port pages are shown in tree wizards, values are read, edited, applied with Finish and
// read back from the drive. Pass a folder to save a picture of each wizard there.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PF525StartupWizard;
using PF755_StartupWizard;
using RADrvAPI;
using RADrvWizardControls;

static class Program
{
    static string pictures;

    /// <summary>
    /// Windows Forms needs a single-threaded apartment on the UI thread.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        pictures = args.Length > 0 ? args[0] : null;
        MotorData();
        ReferenceAndEthernet();
    }

    static void MotorData()
    {
        var drive = new DeviceAccess(SimulatedDrive.Pf525());
        var wizard = new RADrvAPIForm(drive, 0) { Text = "Motor data" };
        wizard.AddPage("Motor Data", new PF525_MotorData_Page(wizard));
        wizard.Show();
        // Lets the shown form run its load, so the wizard's controls hold their values before they
        // are read.
        Application.DoEvents();
        var overload = Find(wizard, "txtMotorOLCurrent");
        Console.WriteLine("P31 {0} V, P32 {1} Hz, P33 {2} A", Find(wizard, "txtMotorNPVolts").Text, Find(wizard, "txtMotorNPHertz").Text, overload.Text);
        // This only changes the text; Finish commits it and applies it to the drive.
        overload.Text = "2.80";
        Save(wizard, "pf525-motor-data.png");
        Console.WriteLine("Finish: {0}, P33 on the drive: {1}", wizard.Finish(), Read(drive, 0, 33));
    }

    static void ReferenceAndEthernet()
    {
        var drive = new DeviceAccess(SimulatedDrive.Pf755());
        var wizard = new PF755_Wizard(drive);
        wizard.Show();
        Application.DoEvents();
        var setpoint = Find(wizard, "P4SpeedRefAStptTB");
        Console.WriteLine("Speed Ref A Sel -> P{0}, Speed Ref A Stpt {1}", wizard.GetCachedParameter(0, 545).LinkID.Number, setpoint.Text);
        setpoint.Text = "45.50";
        Save(wizard, "pf755-reference.png");

        Next(wizard);
        Application.DoEvents();
        var ip = Find(wizard, "parameterIPControl1");
        // The four octets sit in child controls 0, 2, 4 and 6.
        Console.WriteLine("IP address {0}.{1}.{2}.{3}", ip.Controls[0].Text, ip.Controls[2].Text, ip.Controls[4].Text, ip.Controls[6].Text);
        ip.Controls[6].Text = "30";
        Save(wizard, "pf755-ethernet-port.png");
        Console.WriteLine("Finish: {0}, P546 on the drive: {1}, port 13 P41 on the drive: {2}", wizard.Finish(), Read(drive, 0, 546), Read(drive, 13, 41));
    }

    /// <summary>
    /// Searches nested controls too; a missing name throws, since index 0 of an empty array is
    /// read.
    /// </summary>
    static Control Find(Form form, string name) => form.Controls.Find(name, true)[0];

    // The wizard's Next button, pressed as the user would.
    static void Next(Form wizard) => wizard.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "Next >").PerformClick();

    static string Read(DeviceAccess drive, int port, int number)
    {
        string value;
        drive.GetParameterEngineerValueString(new ParameterID(port, number, ParameterType.RAParamLong), out value);
        return value;
    }

    static void Save(Form form, string file)
    {
        if (pictures == null) return;
        // Lets pending edits repaint before the capture.
        Application.DoEvents();
        using (var bitmap = new Bitmap(form.Width, form.Height))
        {
            using (var g = Graphics.FromImage(bitmap))
                g.CopyFromScreen(form.Location, Point.Empty, form.Size);
            bitmap.Save(Path.Combine(pictures, file), ImageFormat.Png);
        }
    }
}
