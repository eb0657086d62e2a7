/*
 * One test for each task of the program, run through FormMain and its dialogs as a user runs them,
 * with the Bluetooth stand-in as the radio and meter stand-ins as the meters.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BrilaTro.LSDataLink;
using BrilaTro.LSDataLink.Communication;
using BrilaTro.LSDataLink.Properties;
using BrilaTro.LSDataLink.Resources;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using DevComponents.DotNetBar.SuperGrid;
using Xunit;

namespace BrilaTro.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Bluetooth addresses of the two meters, written as 12 hex digits without separators. They
        /// are the addresses the device file and the saved entries use.
        /// </summary>
        private const string ScanAddress = "00107A3B4C01";
        private const string LabAddress = "00107A3B4C02";

        /// <summary>
        /// A saved device-list entry: address, ID, type digit, firmware, and then the current short
        /// date and time after the last comma, for example 00107A3B4C01,0012326107,7,3.5 followed
        /// by that time. Tests that compare saved entries cut off this last field.
        /// </summary>
        private static string Entry(string address, string id, int type, string firmware)
        {
            return address + "," + id + "," + type + "," + firmware + "," + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
        }

        private static SuperGridControl Grid(FormMain form)
        {
            // The grid is a private field of FormMain, so it is read through reflection.
            return Host.Get<SuperGridControl>(form, "superGridControlDeviceList");
        }

        /// <summary>
        /// Clicks the wizard's Next button the given number of times, one page per click.
        /// </summary>
        private static void Next(FormDeviceWizard wizard, int times)
        {
            Wizard control = Host.Get<Wizard>(wizard, "wizard1");
            for (int i = 0; i < times; i++)
                Host.Get<Button>(control, "NextButton").PerformClick();
        }

        /// <summary>
        /// The reading number doubles as the minute, so Reading(3, "8.3") gives time 09:03:00,
        /// lactate 8.3, temperature 22, and state, type, start and end all 0.
        /// </summary>
        private static string Reading(int number, string lactate)
        {
            return number + ";" + lactate + ";22;2026-12-01 09:" + number.ToString("00") + ":00;0;0;0;0\n";
        }

        private static void Click(SuperGridControl grid, int row, int column)
        {
            // ColumnEdges holds the x of each column border, so column c lies between edges[c] and
            // edges[c + 1].
            int[] edges = (int[])Host.Call(grid, "ColumnEdges");
            int line = (int)typeof(SuperGridControl).GetField("LineHeight", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            // row + 1 skips the header line, and line / 2 aims at the middle of the row. With
            // HeaderTop 0 and a line height of 20, row 1 is hit at y = 0 + 40 + 10 = 50.
            int y = Host.Get<int>(grid, "HeaderTop") + line * (row + 1) + line / 2;
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, (edges[column] + edges[column + 1]) / 2, y, 0);
            // Calls the protected mouse handlers directly, in the order a real click raises them,
            // so no screen input is needed.
            Host.Call(grid, "OnMouseDown", e);
            Host.Call(grid, "OnMouseUp", e);
            Host.Call(grid, "OnClick", EventArgs.Empty);
        }

        /// <summary>
        /// Starts FormMain on one saved meter, current and in range, exporting to a new folder.
        /// </summary>
        private static FormMain StartOn(Meter meter, string id, int type, string firmware, out string folder)
        {
            // The device file lists only this meter, and its address is saved as the recent one,
            // so this meter is current when the form starts.
            Host.Radio("Microsoft", meter.DeviceLine);
            folder = Host.TempFolder();
            Host.Saved(folder, meter.Address, Entry(meter.Address, id, type, firmware));
            FormMain form = new FormMain();
            form.Show();
            return form;
        }

        /// <summary>
        /// Clicks Receive and waits until the result bar shows the given text.
        /// </summary>
        private static void Receive(FormMain form, string expected)
        {
            // The download runs while Pump keeps the UI thread's messages flowing. The end of the
            // download is marked by the bar showing the expected text and the button being enabled
            // again.
            Host.Get<ButtonX>(form, "buttonXReceiveMData").PerformClick();
            ProgressBarX bar = Host.Get<ProgressBarX>(form, "progressBarX1");
            Host.Pump(() => bar.Text == expected && Host.Get<ButtonX>(form, "buttonXReceiveMData").Enabled);
            // If Pump ran out of time, this assert reports the text the bar showed instead.
            Assert.Equal(expected, bar.Text);
        }

        [Fact]
        public void Start_WithRadio_ShowsSavedMetersOnTheDataTab_AndExtrasOnlyForMicrosoft()
        {
            Host.Gui(() =>
            {
                // There are no device lines, so only the saved list fills the grid.
                Host.Radio("Microsoft");
                // The recent address belongs to the second entry, so its row must be selected and
                // its name shown in the label.
                Host.Saved("", LabAddress, Entry(ScanAddress, "0012326107", 7, "3.5"), Entry(LabAddress, "0004125108", 8, "4.12"));
                using (FormMain form = new FormMain())
                {
                    form.Show();
                    GridPanel grid = Grid(form).PrimaryGrid;
                    Assert.Equal(new[] { "0012326107", "0004125108" }, grid.Rows.Select(r => (string)r.Cells[0].Value));
                    // Type 8 is shown as "Lab Sensor" in the third column.
                    Assert.Equal("Lab Sensor", grid.GetCell(1, 2).Value);
                    Assert.True(grid.Rows[1].IsSelected);
                    Assert.Same(Host.Get<SuperTabItem>(form, "superTabItemDataManagement"), Host.Get<SuperTabControl>(form, "superTabControl1").SelectedTab);
                    Assert.Equal("Lab Sensor  -  0004125108", Host.Get<LabelItem>(form, "labelItem1").Text);
                    Assert.True(Host.Get<ButtonItem>(form, "buttonItemExtras").Visible);
                }
                // Any other stack value hides the Extras menu. This second form is never shown, so
                // the menu's visibility is already set during construction.
                Host.Radio("Widcomm");
                using (FormMain form = new FormMain())
                    Assert.False(Host.Get<ButtonItem>(form, "buttonItemExtras").Visible);
            });
        }

        [Fact]
        public void Start_WithoutRadio_WarnsAndDisablesTheSearch()
        {
            Host.Gui(() =>
            {
                // A null stack removes the device-file variable, so the program finds no radio.
                Host.Radio(null);
                Host.Saved("", ScanAddress, Entry(ScanAddress, "0012326107", 7, "3.5"));
                // The warning box appears while FormMain is being constructed, before Show. The
                // Dialogs timer answers it with OK inside the box's modal loop.
                using (Dialogs dialogs = new Dialogs(DialogResult.OK))
                using (FormMain form = new FormMain())
                {
                    Assert.Equal(new[] { Strings.Attention }, dialogs.Captions);
                    Assert.False(Host.Get<ButtonX>(form, "buttonXBTDeviceSearch").Enabled);
                    Assert.Equal(Strings.No_interface, Host.Get<LabelItem>(form, "labelItem1").Text);
                    // The saved meter is still listed even without a radio.
                    Assert.Single(Grid(form).PrimaryGrid.Rows);
                }
            });
        }

        [Fact]
        public void DeviceSearch_SavesTheRunningMeters_AndNotOneThatDoesNotAnswer()
        {
            using (Meter scan = new Meter(ScanAddress, "Lactate Scout Plus", "0012326107305", ""))
            using (Meter lab = new Meter(LabAddress, "BrilaTro BT Adapter", "0004125108412", ""))
                Host.Gui(() =>
                {
                    Host.Radio("Microsoft", scan.DeviceLine, lab.DeviceLine, "00107A3B4C03;Lactate Scout Plus;127.0.0.1;" + Host.FreePort());
                    // The search starts from an empty saved list with no recent meter.
                    Host.Saved("", "");
                    // When the wizard opens, Next is clicked twice to start the search. The Search
                    // click returns only after the modal wizard has closed.
                    using (new Dialogs(DialogResult.OK).On<FormDeviceWizard>(wizard => Next(wizard, 2)))
                    using (FormMain form = new FormMain())
                    {
                        form.Show();
                        Host.Get<ButtonX>(form, "buttonXBTDeviceSearch").PerformClick();

                        // Reload reads the persisted settings, so the check covers what was saved
                        // and not only what is in memory.
                        Settings.Default.Reload();
                        Assert.Equal(new[] { "00107A3B4C01,0012326107,7,3.5", "00107A3B4C02,0004125108,8,4.12" },
                                     Settings.Default.BTDeviceList.Cast<string>().Select(e => e.Substring(0, e.LastIndexOf(','))).OrderBy(e => e));
                        Assert.Equal(2, Grid(form).PrimaryGrid.Rows.Count);
                        // The search makes one of the found meters the recent one.
                        Assert.NotEqual("", Settings.Default.RecentBTDeviceAddress);
                    }
                });
        }

        [Fact]
        public void DeviceSearch_BackDuringTheQueryThenCancel_LeavesTheSavedListUnchanged()
        {
            using (Meter scan = new Meter(ScanAddress, "Lactate Scout Plus", "0012326107305", ""))
            using (Meter lab = new Meter(LabAddress, "BrilaTro BT Adapter", "0004125108412", ""))
                Host.Gui(() =>
                {
                    Host.Radio("Microsoft", scan.DeviceLine, lab.DeviceLine);
                    string saved = Entry(LabAddress, "0004125108", 8, "4.10");
                    Host.Saved("", "", saved);
                    using (new Dialogs(DialogResult.OK).On<FormDeviceWizard>(wizard =>
                    {
                        Next(wizard, 2);
                        Wizard control = Host.Get<Wizard>(wizard, "wizard1");
                        LabelX state = Host.Get<LabelX>(wizard, "labelXState");
                        // Waits until the wizard is connecting to a device, so that Back is
                        // pressed during the query.
                        Host.Pump(() => state.Text.StartsWith(Strings.Connecting_with_device));
                        Host.Get<Button>(control, "BackButton").PerformClick();
                        // The query goes on with the device it has begun; the wizard must not
                        // finish by itself afterwards.
                        Host.Pump(() => wizard.DialogResult == DialogResult.OK, 7);
                        // The Pump's result above is not asserted: it only gives the query already
                        // begun up to 7 seconds to run out before Cancel closes the wizard.
                        Host.Get<Button>(control, "CancelButton").PerformClick();
                    }))
                    using (FormMain form = new FormMain())
                    {
                        form.Show();
                        Host.Get<ButtonX>(form, "buttonXBTDeviceSearch").PerformClick();

                        Settings.Default.Reload();
                        // The saved list is exactly the one entry as written, with firmware 4.10
                        // and its time.
                        Assert.Equal(new[] { saved }, Settings.Default.BTDeviceList.Cast<string>());
                        Assert.Single(Grid(form).PrimaryGrid.Rows);
                    }
                });
        }

        [Fact]
        public void DeviceList_RowClickMakesTheMeterCurrent_AndClearListEmptiesIt()
        {
            Host.Gui(() =>
            {
                Host.Radio("Microsoft");
                // "/tmp" is the export folder. The Yes answer given below confirms clearing the
                // list.
                Host.Saved("/tmp", ScanAddress, Entry(ScanAddress, "0012326107", 7, "3.5"), Entry(LabAddress, "0004125108", 8, "4.12"));
                using (Dialogs dialogs = new Dialogs(DialogResult.Yes))
                using (FormMain form = new FormMain())
                {
                    form.Show();
                    SuperTabControl tabs = Host.Get<SuperTabControl>(form, "superTabControl1");
                    tabs.SelectedTab = Host.Get<SuperTabItem>(form, "superTabItemDeviceManagement");
                    // Row 1, column 0 is the lab meter. Clicking it saves its address as the
                    // recent one and shows the meter in the label.
                    Click(Grid(form), 1, 0);
                    Assert.Equal(LabAddress, Settings.Default.RecentBTDeviceAddress);
                    Assert.Equal("Lab Sensor  -  0004125108", Host.Get<LabelItem>(form, "labelItem1").Text);
                    tabs.SelectedTab = Host.Get<SuperTabItem>(form, "superTabItemDataManagement");
                    // The export path is the folder, a backslash and the current ID with .csv, and
                    // it uses a backslash even after a folder written with forward slashes.
                    Assert.Equal(@"/tmp\0004125108.csv", Host.Get<LabelX>(form, "labelXExportPath").Text);

                    tabs.SelectedTab = Host.Get<SuperTabItem>(form, "superTabItemDeviceManagement");
                    Host.Get<ButtonX>(form, "buttonXClearList").PerformClick();
                    // Clearing asks once, under the Clear_list caption, and is answered Yes.
                    Assert.Equal(new[] { Strings.Clear_list }, dialogs.Captions);
                    Assert.Empty(Grid(form).PrimaryGrid.Rows);
                    Settings.Default.Reload();
                    Assert.Empty(Settings.Default.BTDeviceList);
                    // With the list empty, no meter is current.
                    Assert.Equal(Strings.No_device, Host.Get<LabelItem>(form, "labelItem1").Text);
                }
            });
        }

        [Fact]
        public void VirtualPort_TickAddsTheSerialPortService_UntickRemovesIt_NoKeepsIt()
        {
            Host.Gui(() =>
            {
                // The device only has to be known to the radio. Nothing listens on the free port,
                // since no data is read.
                Host.Radio("Microsoft", ScanAddress + ";Lactate Scout Plus;127.0.0.1;" + Host.FreePort());
                Host.Saved("", ScanAddress, Entry(ScanAddress, "0012326107", 7, "3.5"));
                // Asks the Bluetooth library afresh, on each call, whether the device has the
                // serial port service installed.
                Func<bool> installed = () => new InTheHand.Net.Sockets.BluetoothDeviceInfo(InTheHand.Net.BluetoothAddress.Parse(ScanAddress))
                    .InstalledServices.Contains(InTheHand.Net.Bluetooth.BluetoothService.SerialPort);
                using (Dialogs dialogs = new Dialogs(DialogResult.Yes))
                using (FormMain form = new FormMain())
                {
                    form.Show();
                    GridPanel grid = Grid(form).PrimaryGrid;
                    // Column 5 is the virtual-port checkbox. The click asks under the Serial_port
                    // caption, and the Yes answer adds the serial port service.
                    Click(Grid(form), 0, 5);
                    Assert.Equal(new[] { Strings.Serial_port }, dialogs.Captions);
                    Assert.True(installed());
                    // The grid cell shows the new state only after UpdateSuperGrid refreshes it.
                    Host.Call(form, "UpdateSuperGrid");
                    Assert.Equal(true, grid.GetCell(0, 5).Value);

                    // The second click asks again, is answered Yes, and removes the service.
                    Click(Grid(form), 0, 5);
                    Assert.False(installed());
                    Host.Call(form, "UpdateSuperGrid");
                    Assert.Equal(false, grid.GetCell(0, 5).Value);

                    // With No, the click changes nothing: the service stays removed and the cell
                    // stays false.
                    dialogs.Answer = DialogResult.No;
                    Click(Grid(form), 0, 5);
                    Assert.False(installed());
                    Assert.Equal(false, grid.GetCell(0, 5).Value);
                    // Each of the three clicks asked exactly once.
                    Assert.Equal(3, dialogs.Captions.Count);
                }
            });
        }

        [Fact]
        public void Receive_WritesTheReadingsSorted_ThenNoneAgain_ThenOnlyTheNewOne()
        {
            using (Meter meter = new Meter(ScanAddress, "Lactate Scout Plus", "0012326107305", Reading(3, "8.3") + Reading(1, "2.1") + Reading(2, "4.8")))
                Host.Gui(() =>
                {
                    string folder;
                    using (new Dialogs(DialogResult.OK))
                    using (FormMain form = StartOn(meter, "0012326107", 7, "3.5", out folder))
                    {
                        string csv = Path.Combine(folder, "0012326107.csv");
                        // The bar shows the count of new values in front of the localized text.
                        Receive(form, "3" + Strings.N_new_measuring_values);
                        string[] lines = File.ReadAllLines(csv);
                        Assert.Equal("MID;Mem Pos;Date;Time;Lactate value[mmol/L];Measurement type", lines[0]);
                        // Lines come sorted by number, with the MID as five digits and the memory
                        // position as three.
                        Assert.Equal(new[] { "00001;001", "00002;002", "00003;003" }, lines.Skip(1).Select(l => l.Substring(0, 9)));
                        // Reading 1 has minute 01, lactate 2.1 and type 0, which the CSV shows as
                        // Blood.
                        Assert.EndsWith(";09:01:00;2.1;Blood", lines[1]);

                        // Downloading the same readings again adds no lines, leaving the header
                        // plus three.
                        Receive(form, Strings.No_new_measuring_values);
                        Assert.Equal(4, File.ReadAllLines(csv).Length);

                        // One more reading in the file gives one new value, which is appended
                        // last.
                        File.AppendAllText(meter.ReadingsFile, Reading(4, "9.9"));
                        Receive(form, Strings.One_new_measuring_value);
                        Assert.StartsWith("00004;004;", File.ReadAllLines(csv).Last());
                    }
                });
        }

        [Theory]
        [InlineData("--bad-crc", "CRC_Error")]
        [InlineData("--drop", "Transfer_Error")]
        [InlineData("--close", "Transfer_Error")]
        public void Receive_WrongChecksumOrDroppedConnection_ShowsTheError_AndWritesNothing(string flag, string error)
        {
            using (Meter meter = new Meter(LabAddress, "BrilaTro BT Adapter", "0004125108412", Reading(1, "2.1"), flag))
                Host.Gui(() =>
                {
                    string folder;
                    // The No answer goes to the error box captioned Data_transmission.
                    using (Dialogs dialogs = new Dialogs(DialogResult.No))
                    using (FormMain form = StartOn(meter, "0004125108", 8, "4.12", out folder))
                    {
                        // The error's resource name from the inline data is looked up as its
                        // localized text.
                        Receive(form, Strings.ResourceManager.GetString(error));
                        Assert.Contains(Strings.Data_transmission, dialogs.Captions);
                        // A failed download writes no CSV file.
                        Assert.False(File.Exists(Path.Combine(folder, "0004125108.csv")));
                    }
                });
        }

        [Fact]
        public void ExportFolder_MissingFileIsReported_ChosenFolderShowsInTheLabel_AndGetsTheDownload()
        {
            using (Meter meter = new Meter(ScanAddress, "Lactate Scout Plus", "0012326107305", Reading(1, "2.1")))
                Host.Gui(() =>
                {
                    string folder, chosen = Host.TempFolder();
                    using (Dialogs dialogs = new Dialogs(DialogResult.OK))
                    using (FormMain form = StartOn(meter, "0012326107", 7, "3.5", out folder))
                    {
                        // No CSV exists yet in the export folder, so opening it shows a single
                        // message box.
                        Host.Get<ButtonX>(form, "buttonXOpenExportFile").PerformClick();
                        Assert.Single(dialogs.Captions);

                        // The folder dialog appears as a form of the non-public type DialogForm.
                        // The action sets SelectedPath on the form's FolderBrowserDialog and then
                        // closes the dialog with OK.
                        dialogs.On("DialogForm", dialog =>
                        {
                            Host.Get<FolderBrowserDialog>(form, "folderBrowserDialog1").SelectedPath = chosen;
                            dialog.DialogResult = DialogResult.OK;
                        });
                        Host.Get<ButtonX>(form, "buttonXSelectExportDirectory").PerformClick();
                        // The label follows the chosen folder at once.
                        Assert.Equal(chosen + @"\0012326107.csv", Host.Get<LabelX>(form, "labelXExportPath").Text);
                        // The download then goes into the chosen folder, not into the one StartOn
                        // made.
                        Receive(form, Strings.One_new_measuring_value);
                        Assert.True(File.Exists(Path.Combine(chosen, "0012326107.csv")));
                    }
                });
        }

        [Fact]
        public void Menus_ResetPairings_About_Tabs_AndExit()
        {
            Host.Gui(() =>
            {
                Host.Radio("Microsoft", ScanAddress + ";Lactate Scout Plus;127.0.0.1;" + Host.FreePort());
                Host.Saved("", ScanAddress, Entry(ScanAddress, "0012326107", 7, "3.5"));
                // Pairs the address through the Bluetooth library, so the reset has a pairing to
                // remove.
                InTheHand.Net.Bluetooth.BluetoothSecurity.PairRequest(InTheHand.Net.BluetoothAddress.Parse(ScanAddress), "0000");
                string pairings = null, about = null;
                // Each action records what its dialog shows and closes it with OK, so each menu
                // click returns.
                using (new Dialogs(DialogResult.OK)
                    .On<FormCleanUp>(cleanUp =>
                    {
                        // Remove is clicked as soon as the clean-up form opens. The list box then
                        // reports each pairing it removed.
                        Host.Get<Button>(cleanUp, "buttonRemove").PerformClick();
                        pairings = string.Join("|", Host.Get<ListBox>(cleanUp, "listBoxDevices").Items.Cast<string>());
                        cleanUp.DialogResult = DialogResult.OK;
                    })
                    .On<AboutBox>(box =>
                    {
                        about = box.Text + "|" + string.Join("|", box.Controls.OfType<Label>().Select(l => l.Text));
                        box.DialogResult = DialogResult.OK;
                    }))
                {
                    // The form is not in a using block because Application.Run below disposes it
                    // when it closes.
                    FormMain form = new FormMain();
                    form.Show();
                    Host.Get<ButtonItem>(form, "buttonItemResetPairingList").Item.PerformClick();
                    Assert.Equal(ScanAddress + " " + Strings.Pairing_removed, pairings);
                    // The pairing is already gone, so removing it again returns false.
                    Assert.False(InTheHand.Net.Bluetooth.BluetoothSecurity.RemoveDevice(InTheHand.Net.BluetoothAddress.Parse(ScanAddress)));

                    Host.Get<ButtonItem>(form, "buttonItemAbout").Item.PerformClick();
                    Assert.Contains("Lactate Scout Data Link\nVersion 2.0.0.0\nCopyright", about);

                    SuperTabControl tabs = Host.Get<SuperTabControl>(form, "superTabControl1");
                    tabs.SelectedTab = Host.Get<SuperTabItem>(form, "superTabItemDataManagement");
                    // The help panel's text follows the selected tab.
                    Assert.Equal(Strings.HelpTextDataManagement, Host.Get<PanelEx>(form, "panelEx1").Text);
                    tabs.SelectedTab = Host.Get<SuperTabItem>(form, "superTabItemDeviceManagement");
                    Assert.Equal(Strings.HelpTextDeviceManagement, Host.Get<PanelEx>(form, "panelEx1").Text);

                    // Exit from inside the message loop that Program.Main runs, which takes up its quit message.
                    form.BeginInvoke((Action)(() => Host.Get<ButtonItem>(form, "buttonItemExit").Item.PerformClick()));
                    // Run returns once the form has closed, and a main form closed this way is
                    // disposed.
                    Application.Run(form);
                    Assert.True(form.IsDisposed);
                }
            });
        }
    }
}
