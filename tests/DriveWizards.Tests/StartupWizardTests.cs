using System.Linq;
using System.Windows.Forms;
using PF525StartupWizard;
using PF755_StartupWizard;
using RADrvAPI;
using RADrvWizardControls;
using Xunit;

// The start-up wizard pages in tree wizards over simulated drives: values shown, edited, applied with Finish and
// read back from the drive.
public class StartupWizardTests
{
    /// <summary>
    /// Searches nested controls. It throws if the name is absent and takes the first of duplicates.
    /// </summary>
    static Control Find(Form form, string name) => form.Controls.Find(name, true)[0];

    static string Read(DeviceAccess drive, int port, int number)
    {
        string value;
        // The call's result is not checked; only the string is compared.
        drive.GetParameterEngineerValueString(new ParameterID(port, number, ParameterType.RAParamLong), out value);
        return value;
    }

    static RADrvAPIForm MotorDataWizard(DeviceAccess drive)
    {
        var wizard = new RADrvAPIForm(drive, 0);
        wizard.AddPage("Motor Data", new PF525_MotorData_Page(wizard));
        // Show raises the Load events and DoEvents runs queued messages, so the controls hold the
        // drive's values before they are read.
        wizard.Show();
        Application.DoEvents();
        return wizard;
    }

    static PF755_Wizard ReferenceWizard(DeviceAccess drive)
    {
        var wizard = new PF755_Wizard(drive);
        wizard.Show();
        Application.DoEvents();
        return wizard;
    }

    // The wizard on its Ethernet port page, reached with Next as the user would.
    static PF755_Wizard EthernetPortWizard(DeviceAccess drive)
    {
        var wizard = ReferenceWizard(drive);
        // The navigation buttons sit in the form's only FlowLayoutPanel. Single throws unless
        // there is exactly one panel and one Next button.
        wizard.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "Next >").PerformClick();
        Application.DoEvents();
        return wizard;
    }

    [Fact]
    public void MotorDataPage_EditedOverloadCurrentIsWrittenOnFinish()
    {
        var drive = new DeviceAccess(SimulatedDrive.Pf525());
        var wizard = MotorDataWizard(drive);
        var overload = Find(wizard, "txtMotorOLCurrent");
        Assert.Equal("460", Find(wizard, "txtMotorNPVolts").Text);
        Assert.Equal("3.40", overload.Text);

        // Only the overload current is edited. Parameter 31 is read back to show that Finish
        // leaves the unedited value as it was.
        overload.Text = "2.80";
        Assert.True(wizard.Finish());
        Assert.Equal("2.80", Read(drive, 0, 33));
        Assert.Equal("460", Read(drive, 0, 31));
    }

    [Fact]
    public void MotorDataPage_OutOfRangeValueIsRefusedAndNotWritten()
    {
        var drive = new DeviceAccess(SimulatedDrive.Pf525());
        var wizard = MotorDataWizard(drive);
        var overload = Find(wizard, "txtMotorOLCurrent");

        // 99.00 is out of range, so Finish must refuse before writing anything, and the box
        // returns to the drive's value.
        overload.Text = "99.00";
        Assert.False(wizard.Finish());
        Assert.Equal("3.40", Read(drive, 0, 33));
        Assert.Equal("3.40", overload.Text);
        Assert.NotEqual("", wizard.WizardInfoProvider.GetError(overload));
        wizard.Close();
    }

    [Fact]
    public void ReferencePage_EditedSetpointIsWrittenOnFinish()
    {
        var drive = new DeviceAccess(SimulatedDrive.Pf755());
        var wizard = ReferenceWizard(drive);
        var setpoint = Find(wizard, "P4SpeedRefAStptTB");
        Assert.True(setpoint.Visible);
        Assert.Equal("0.00", setpoint.Text);

        setpoint.Text = "45.50";
        Assert.True(wizard.Finish());
        Assert.Equal("45.50", Read(drive, 0, 546));
    }

    [Fact]
    public void ReferencePage_LinkingAPresetSpeedShowsThePresetPanelWithHertzLimits()
    {
        var drive = new DeviceAccess(SimulatedDrive.Pf755());
        var wizard = ReferenceWizard(drive);
        var selector = (ComboBox)Find(wizard, "P_1SpeedRefParamIndir");

        // The trailing space keeps 571 from matching a longer number that begins with it.
        foreach (var item in selector.Items)
            if (item.ToString().StartsWith("571 ")) selector.SelectedItem = item;
        Application.DoEvents();

        var preset = (ParameterTextBox)Find(wizard, "P1DIPresetSpeed1TB");
        Assert.True(preset.Visible);
        Assert.False(Find(wizard, "P4SpeedRefAStptTB").Visible);
        // The limit may use the culture's decimal comma, so it is turned into a point before
        // comparing.
        Assert.Equal("60.0", preset.UserEngMaxValue.Replace(',', '.'));
        // 61.00 is above the 60.0 limit, so Finish refuses and parameter 571 keeps 5.00.
        preset.Text = "61.00";
        Assert.False(wizard.Finish());
        Assert.Equal("5.00", Read(drive, 0, 571));
        wizard.Close();
    }

    [Fact]
    public void ReferencePage_LinkingAnAnalogInputShowsItsSetupAndGraph()
    {
        var drive = new DeviceAccess(SimulatedDrive.Pf755());
        var wizard = ReferenceWizard(drive);
        var selector = (ComboBox)Find(wizard, "P_1SpeedRefParamIndir");

        // The trailing space keeps parameter 60 from matching 600 and above on port 4.
        foreach (var item in selector.Items)
            if (item.ToString().StartsWith("Port 4: 60 ")) selector.SelectedItem = item;
        Application.DoEvents();

        Assert.Equal("Port 4 Analog In 1 Setup", Find(wizard, "P6AnalogIOLabel").Text);
        Assert.Equal("Voltage", Find(wizard, "P6AnalogTypeValLabel").Text);
        var high = Find(wizard, "P6AnalogInHiTB");
        Assert.True(high.Visible);
        Assert.Equal("10.000", high.Text);
        Assert.True(((CustomGraph)Find(wizard, "P6RefInputGraph")).ShowGraph);

        high.Text = "8.000";
        Assert.True(wizard.Finish());
        Assert.Equal("8.000", Read(drive, 4, 61));
        // Parameter 545 holds the selection as a link value, which must decode to port 4 parameter
        // 60.
        Assert.Equal(new ParameterID(4, 60, ParameterType.RAParamLong), ParameterID.FromLinkValue(int.Parse(Read(drive, 0, 545))));
    }

    // A current input (0-20 mA) with square root: the graph starts at the speed low (0 Hz) at 0 mA.
    [Fact]
    public void ReferencePage_SquareRootCurrentInputGraphStartsAtTheSpeedLow()
    {
        var drive = new DeviceAccess(SimulatedDrive.Pf755());
        // Set on the drive before the wizard is created, so its pages see these values from the
        // start.
        drive.SetParameterValue(new ParameterID(4, 45, ParameterType.RAParamLong), 2);
        drive.SetParameterValue(new ParameterID(4, 46, ParameterType.RAParamLong), 2);
        var wizard = ReferenceWizard(drive);
        var selector = (ComboBox)Find(wizard, "P_1SpeedRefParamIndir");

        foreach (var item in selector.Items)
            if (item.ToString().StartsWith("Port 4: 60 ")) selector.SelectedItem = item;
        Application.DoEvents();

        Assert.Equal("Current", Find(wizard, "P6AnalogTypeValLabel").Text);
        // LineEquation belongs to the page, so the walk goes up from the graph until it reaches
        // it.
        Control page = Find(wizard, "P6RefInputGraph");
        while (!(page is PF755_Reference)) page = page.Parent;
        // The third argument compares to six decimal places.
        Assert.Equal(0.0, ((PF755_Reference)page).LineEquation(0), 6);
        Assert.Equal(60.0, ((PF755_Reference)page).LineEquation(5), 6);
        wizard.Close();
    }

    // The page's lists show the adapter's texts; a changed gateway reaches the drive with Finish.
    [Fact]
    public void EthernetPortPage_ShowsItsListsAndWritesAnEditedGatewayOnFinish()
    {
        var drive = new DeviceAccess(SimulatedDrive.Pf755());
        var wizard = EthernetPortWizard(drive);
        Assert.Equal("Parameters", Find(wizard, "AddressConfigSourceCB").Text);
        var lists = new[] { "rateCB", "webEnableCB", "commFaultActionCB", "idleFauleActionCB" }.Select(name => Find(wizard, name)).ToArray();
        Assert.Equal(new[] { "Autodetect", "Disabled", "Fault", "Fault" }, lists.Select(list => list.Text));
        Assert.All(lists, list => Assert.True(list.Enabled));

        var gateway = Find(wizard, "parameterIPControl3");
        gateway.Controls[0].Text = "10";
        gateway.Controls[6].Text = "1";
        Assert.True(wizard.Finish());
        Assert.Equal("10", Read(drive, 13, 46));
        Assert.Equal("1", Read(drive, 13, 49));
    }

    // The page's online panel shows the adapter's actual gateway; the module reset (its button) applies the page
    // and the module takes the gateway configured.
    [Fact]
    public void EthernetPortPage_ResetModuleTakesTheConfiguredGateway()
    {
        var wizard = EthernetPortWizard(new DeviceAccess(SimulatedDrive.Pf755()));
        var actual = Find(wizard, "IPGatewayActualTB");
        // Compared without spaces, so any padding of the octets in the box does not matter.
        Assert.Equal("0.0.0.0", actual.Text.Replace(" ", ""));

        // There is no Finish here: the reset alone has to apply the page, otherwise the actual
        // gateway would stay 0.0.0.0.
        var gateway = Find(wizard, "parameterIPControl3");
        gateway.Controls[0].Text = "10";
        gateway.Controls[6].Text = "1";
        ((Button)Find(wizard, "resetModuleButton")).PerformClick();
        Assert.Equal("10.0.0.1", actual.Text.Replace(" ", ""));
        wizard.Close();
    }
}
