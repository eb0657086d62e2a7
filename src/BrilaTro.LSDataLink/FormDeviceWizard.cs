/*
 * Searches for nearby devices and keeps the saved device list in application settings up to date.
 * Each entry is one comma-separated string: address, device ID, type byte, software version and
 * last-seen time. Pressing Next on the preparation page records how many entries already exist and
 * starts a scan. When a scan reports back, DiscoverDevices_SearchSLDevicesReady adds entries for
 * devices of the five accepted types that are not yet saved. If the count grew, it connects to
 * every saved device, rewrites the entry of each that answers and drops some that don't. Finish
 * saves the settings; Cancel and Back reload them and discard the scan's changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BrilaTro.Tools;
using BrilaTro.LSDataLink.Communication;
using BrilaTro.LSDataLink.Properties;
using InTheHand.Net;

namespace BrilaTro.LSDataLink
{
    public partial class FormDeviceWizard : Form
    {
        /// <summary>
        /// Set true once the saved list has grown past its starting count and device queries begin;
        /// set false on the no-device, no-new-device, Cancel and Back paths.
        /// </summary>
        public bool NewDevicesFound { get; set; }

        /// <summary>
        /// Holds one device object for every saved entry, not only the new ones, so every known
        /// device is queried; it is rebuilt on each scan result.
        /// </summary>
        List<BrilaTroBluetoothDevice> btDeviceList = new List<BrilaTroBluetoothDevice>();
        /// <summary>
        /// Parallel list of the same addresses, filled in the same order as btDeviceList.
        /// </summary>
        List<BluetoothAddress> btAddressList = new List<BluetoothAddress>();

        /// <summary>
        /// Entry count taken when Next was pressed; the list has grown only if its count is above
        /// this value.
        /// </summary>
        private int oldDevicesCount;
        /// <summary>
        /// Number of extra scans already started for the current search; reset to 0 by Next.
        /// </summary>
        private int retries;
        /// <summary>
        /// Set by Cancel or Back and checked between the steps of the scan callback, so a cancelled
        /// search stops adding or querying devices.
        /// </summary>
        private bool cancel;

        public FormDeviceWizard()
        {
            InitializeComponent();

            // The form subscribes when it is built and unsubscribes in
            // FormDeviceWizard_FormClosed, so scan results reach this instance only while it is
            // open.
            DiscoverDevices.SearchSLDevicesReady += DiscoverDevices_SearchSLDevicesReady;

        }

        void DelayedClose()
        {
            // Blocks the calling thread for two seconds so the final status text stays visible
            // before the wizard finishes.
            System.Threading.Thread.Sleep(2000);
            // Runs the Finish handler through InvokeIfRequired, so DialogResult is set and the
            // settings are saved just as if Finish had been clicked, unless Cancel or Back was
            // pressed meanwhile.
            this.InvokeIfRequired(new MethodInvoker(() =>
            {
                if (!cancel)
                    wizardPageSearching_FinishButtonClick(this, new CancelEventArgs(false));
            }));
        }



        /// <summary>
        /// Runs once per completed scan, including each rescan it starts itself. Any exception
        /// here, such as an entry whose first field is shorter than twelve characters or holds
        /// non-hex text, ends the whole pass and shows only its message.
        /// </summary>
        void DiscoverDevices_SearchSLDevicesReady(List<BrilaTroDeviceInfo> list)
        {
            try
            {

                if (cancel)
                {
                    return;
                }

                // Handlers are detached before the list is cleared so the old device objects are
                // not left subscribed.
                foreach (BrilaTroBluetoothDevice device in btDeviceList)
                {
                    device.BTStateChanged -= new BrilaTroBluetoothDevice.MyEventDelegate(device_BTStateChanged);
                }

                btDeviceList.Clear();
                btAddressList.Clear();

                // search ready
                progressBar1.InvokeIfRequired(new MethodInvoker(() => progressBar1.Value = 50));
                // The setting can be null on first use, so an empty collection is created before
                // Count, Add and the loops below use it.
                if (Settings.Default.BTDeviceList == null)
                    Settings.Default.BTDeviceList = new System.Collections.Specialized.StringCollection();
                if (list != null)
                {
                    foreach (BrilaTroDeviceInfo deviceInfo in list)
                    {
                        // Only these five device types are kept; any other discovered device is
                        // ignored.
                        if (deviceInfo.SlDeviceType == BrilaTroDeviceType.SLMobileNode ||
                            deviceInfo.SlDeviceType == BrilaTroDeviceType.SLCricNode ||
                            deviceInfo.SlDeviceType == BrilaTroDeviceType.SLLabNode ||
                            deviceInfo.SlDeviceType == BrilaTroDeviceType.SLAsis ||
                            deviceInfo.SlDeviceType == BrilaTroDeviceType.SLSolarNode)
                        {
                            int position = -1;
                            // Entries are matched by address prefix. position keeps the index of
                            // the last match, but only whether it is still -1 matters.
                            foreach (string item in Settings.Default.BTDeviceList)
                            {
                                if (item.StartsWith(deviceInfo.BtDeviceInfo.DeviceAddress.ToString()))
                                    position = Settings.Default.BTDeviceList.IndexOf(item);
                            }
                            // A new entry takes the ID, type and version from the scan result plus
                            // the current local date and time, with the type written as its byte
                            // value.
                            if (position == -1)
                                Settings.Default.BTDeviceList.Add(deviceInfo.BtDeviceInfo.DeviceAddress.ToString() + "," + deviceInfo.DeviceID + "," + ((byte)deviceInfo.SlDeviceType).ToString() + "," + deviceInfo.DeviceSWVersion + "," + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
                        }
                    }

                }
                if (cancel) return;

                // No growth means nothing new was found. Up to two rescans are started (retries 0
                // to 1 to 2), each returning at once and relying on this callback being raised
                // again. The comparison keeps using the count taken at Next.
                if (oldDevicesCount >= Settings.Default.BTDeviceList.Count)
                {
                    // retry scan
                    if (retries < 2 && !cancel)
                    {
                        retries++;
                        DiscoverDevices.Start();
                        return;
                    }
                    if (cancel) return;

                    // An empty list here means nothing was saved before and nothing was added.
                    if (Settings.Default.BTDeviceList.Count == 0)
                    {
                        progressBar1.InvokeIfRequired(new MethodInvoker(() => progressBar1.Value = 100));
                        wizardPageSearching.InvokeIfRequired(new MethodInvoker(() => wizardPageSearching.FinishButtonEnabled = DevComponents.DotNetBar.eWizardButtonState.Auto));
                        retries = 0;
                        labelXState.InvokeIfRequired(new MethodInvoker(() => labelXState.Text = Resources.Strings.No_devices_found));
                        NewDevicesFound = false;
                        DelayedClose();
                        return;
                    }


                    labelXState.InvokeIfRequired(new MethodInvoker(() => labelXState.Text = Resources.Strings.No_new_devices_found));
                    progressBar1.InvokeIfRequired(new MethodInvoker(() => progressBar1.Value = 100));
                    wizardPageSearching.InvokeIfRequired(new MethodInvoker(() => wizardPageSearching.FinishButtonEnabled = DevComponents.DotNetBar.eWizardButtonState.Auto));
                    NewDevicesFound = false;
                    DelayedClose();
                    return;
                }

                // Example: 3 entries at Next and 5 now gives 2, which selects the plural text; 4
                // entries would give 1 and the singular text.
                int newDevicesCount = (Settings.Default.BTDeviceList.Count - oldDevicesCount);
                labelXState.InvokeIfRequired(new MethodInvoker(() => labelXState.Text = newDevicesCount.ToString() + (newDevicesCount > 1 ? Resources.Strings.New_devices_found : Resources.Strings.New_device_found) + Resources.Strings.Starting_device_query));

                string[] splitString = { "," };
                foreach (string item in Settings.Default.BTDeviceList)
                {

                    // Field 0 is the address. Its first twelve characters are read as six hex
                    // pairs and stored in reverse order, so "001122334455" becomes bytes 55 44 33
                    // 22 11 00.
                    string[] deviceProperties = item.Split(splitString, StringSplitOptions.None);
                    // Address
                    byte[] tmpBTAdr = new byte[6];
                    for (int i = 0; i < 6; i++)
                        tmpBTAdr[6 - i - 1] = System.Byte.Parse(deviceProperties[0].Substring(i * 2, 2),
                                                                System.Globalization.NumberStyles.HexNumber);
                    btAddressList.Add(new BluetoothAddress(tmpBTAdr));
                    btDeviceList.Add(new BrilaTroBluetoothDevice(new BrilaTroDeviceInfo(new BluetoothAddress(tmpBTAdr))));
                }

                if (cancel)
                    return;

                // Removing before adding leaves each device with exactly one subscription, even if
                // it was already attached.
                foreach (BrilaTroBluetoothDevice device in btDeviceList)
                {
                    device.BTStateChanged -= new BrilaTroBluetoothDevice.MyEventDelegate(device_BTStateChanged);
                    device.BTStateChanged += new BrilaTroBluetoothDevice.MyEventDelegate(device_BTStateChanged);
                }


                NewDevicesFound = true;

                bool retry = false;
                // A class rather than a local int, so the lambda that builds the retry text below
                // reads the current count through the shared object.
                RetryCounter retryCounter = new RetryCounter();
                retryCounter.retryCount = 0;

                // get id and type of each device !!
                foreach (BrilaTroBluetoothDevice device in btDeviceList)
                {
                    if (cancel)
                        return;

                    // Both the retry flag and the count are reset for each device, so every device
                    // gets its own attempts.
                    retry = false;
                    retryCounter.retryCount = 0;
                    labelXState.InvokeIfRequired(new MethodInvoker(() => labelXState.Text = Resources.Strings.Connecting_with_device + device.SLDeviceInfo.BtDeviceInfo.DeviceAddress.ToString()));

                    // At most two attempts per device. If the first fails, the count becomes 1 and
                    // the loop runs again. If the second also fails, the count becomes 2, the loop
                    // stops and retry is still true.
                    do
                    {

                        if (device.Connect())
                        {
                            // device connected

                            // get device ID and test BT connexion error
                            if (device.GetDeviceID(true, BrilaTroDeviceType.SLMobileNode))
                            {
                                labelXState.InvokeIfRequired(new MethodInvoker(() =>
                                labelXState.Text = Resources.Strings.Connecting_with_device +
                                device.SLDeviceInfo.BtDeviceInfo.DeviceAddress.ToString() +
                                " ... OK"));

                                // The entry is rewritten from device.SLDeviceInfo, so ID, type,
                                // version and last-seen time reflect what the device reported.
                                UpdateDeviceStatus(device.SLDeviceInfo, DateTime.Now);
                                device.Disconnect();
                                retry = false;
                            }
                            else
                            {
                                labelXState.InvokeIfRequired(new MethodInvoker(() =>
                                labelXState.Text = Resources.Strings.Connecting_with_device +
                                    device.SLDeviceInfo.BtDeviceInfo.DeviceAddress.ToString() +
                                        Resources.Strings.Connecting_failed));
                                device.Disconnect();
                                retry = true;
                                retryCounter.retryCount++;
                            }

                        }
                        else
                        {
                            // couldn't connect to device
                            device.RemoveDevice();
                            // Waits one second after RemoveDevice before the next connection
                            // attempt.
                            System.Threading.Thread.Sleep(1000);
                            // The number shown is the attempt that just failed, so the first
                            // failure shows 1.
                            labelXState.InvokeIfRequired(new MethodInvoker(() =>
                                labelXState.Text = Resources.Strings.Connecting_with_device +
                                    device.SLDeviceInfo.BtDeviceInfo.DeviceAddress.ToString() +
                                        Resources.Strings.Connecting_failed_retry + (retryCounter.retryCount + 1).ToString() + ")"));
                            retry = true;
                            retryCounter.retryCount++;
                        }
                    } while (retry && retryCounter.retryCount < 2);

                    // retry is still true only when both attempts failed.
                    if (retry)
                    {
                        // existing device which didn't respond, remove from list
                        foreach (string item in Settings.Default.BTDeviceList)
                        {

                            string[] deviceProperties = item.Split(splitString, StringSplitOptions.None);
                            // Address
                            byte[] tmpBTAdr = new byte[6];
                            for (int i = 0; i < 6; i++)
                                tmpBTAdr[6 - i - 1] = System.Byte.Parse(deviceProperties[0].Substring(i * 2, 2),
                                                                        System.Globalization.NumberStyles.HexNumber);
                            BluetoothAddress tmpBt = new BluetoothAddress(tmpBTAdr);

                            // Only the entry with this address whose ID field equals the literal
                            // "0000000000" is removed. Entries with any other ID stay even though
                            // the device did not answer.
                            if (tmpBt == device.SLDeviceInfo.BtDeviceInfo.DeviceAddress && deviceProperties[1] == "0000000000")
                            {
                                // The loop breaks right after Remove because the collection being
                                // enumerated has just changed.
                                Settings.Default.BTDeviceList.Remove(item);
                                break;
                            }
                        }
                    }


                }
                // Short pause after the last device before the completion text is shown.
                System.Threading.Thread.Sleep(1000);

                wizardPageSearching.InvokeIfRequired(new MethodInvoker(() => wizardPageSearching.FinishButtonEnabled = DevComponents.DotNetBar.eWizardButtonState.Auto));
                labelXState.InvokeIfRequired(new MethodInvoker(() => labelXState.Text = Resources.Strings.Device_search_completed));
                progressBar1.InvokeIfRequired(new MethodInvoker(() => progressBar1.Value = 100));

                DelayedClose();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Holds the per-device attempt count as a field of a reference type; see its use in the
        /// connection loop.
        /// </summary>
        private class RetryCounter
        {
            public int retryCount;
        }

        /// <summary>
        /// update the connection list, only update the device if it is already in the list.
        /// </summary>
        /// <param name="btAdr">bluetooth address of the device</param>
        /// <param name="connectionDate">connection date/time to be seen</param>
        /// <returns>true : device was in the list, is updated. false : device not in the list (nothing updated, call add device)</returns>
        private bool UpdateDeviceStatus(BluetoothAddress btAdr, DateTime connectionDate)
        {
            // Rewrites only the last field, the last-seen time, and keeps the other fields as
            // stored. The updated entry is removed and added again, so it moves to the end of the
            // list. Returns false when no entry has this address.
            string[] splitString = { "," };
            foreach (string item in Settings.Default.BTDeviceList)
            {

                string[] deviceProperties = item.Split(splitString, StringSplitOptions.None);
                string newEntry = "";

                byte[] tmpBTAdr = new byte[6];
                for (int i = 0; i < 6; i++)
                    tmpBTAdr[6 - i - 1] = System.Byte.Parse(deviceProperties[0].Substring(i * 2, 2),
                                                            System.Globalization.NumberStyles.HexNumber);
                BluetoothAddress tmpBt = new BluetoothAddress(tmpBTAdr);

                // Addresses are compared after parsing both sides into BluetoothAddress values,
                // not as text.
                if (tmpBt == btAdr)
                {
                    // For a standard five-field entry this is index 4, the date and time field.
                    deviceProperties[deviceProperties.Length - 1] = connectionDate.ToShortDateString() + " " + connectionDate.ToShortTimeString();
                    Settings.Default.BTDeviceList.Remove(item);
                    newEntry = "";
                    for (int i = 0; i < deviceProperties.Length - 1; i++)
                    {
                        newEntry += deviceProperties[i] + ",";
                    }
                    newEntry += deviceProperties[deviceProperties.Length - 1];
                    Settings.Default.BTDeviceList.Add(newEntry);
                    // Returning right after Add keeps the foreach from continuing over the
                    // collection it has just changed.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// update the connection list, only update the device if it is already in the list.
        /// </summary>
        /// <param name="deviceInfo">information of the device</param>
        /// <param name="connectionDate">connection date/time to be seen</param>
        /// <returns>true : device was in the list, is updated. false : device not in the list (nothing updated, call add device)</returns>
        private bool UpdateDeviceStatus(BrilaTroDeviceInfo deviceInfo, DateTime connectionDate)
        {
            // Same lookup as the address-only overload, but the rewritten entry takes every field
            // from deviceInfo, not from the stored text.
            string[] splitString = { "," };
            foreach (string item in Settings.Default.BTDeviceList)
            {

                string[] deviceProperties = item.Split(splitString, StringSplitOptions.None);
                string newEntry = "";

                byte[] tmpBTAdr = new byte[6];
                for (int i = 0; i < 6; i++)
                    tmpBTAdr[6 - i - 1] = System.Byte.Parse(deviceProperties[0].Substring(i * 2, 2),
                                                            System.Globalization.NumberStyles.HexNumber);
                BluetoothAddress tmpBt = new BluetoothAddress(tmpBTAdr);

                if (tmpBt == deviceInfo.BtDeviceInfo.DeviceAddress)
                {
                    // This assignment only changes the split array; the new entry below is built
                    // from deviceInfo and connectionDate.
                    deviceProperties[deviceProperties.Length - 1] = connectionDate.ToShortDateString() + " " + connectionDate.ToShortTimeString();
                    Settings.Default.BTDeviceList.Remove(item);

                    // Same five-field layout as a newly added entry, with the date and time
                    // written in the current culture's short formats.
                    newEntry = deviceInfo.BtDeviceInfo.DeviceAddress.ToString() + ","
                               + deviceInfo.DeviceID + ","
                               + ((byte)deviceInfo.SlDeviceType).ToString() + ","
                               + deviceInfo.DeviceSWVersion + ","
                               + connectionDate.ToShortDateString() + " " + connectionDate.ToShortTimeString();
                    Settings.Default.BTDeviceList.Add(newEntry);
                    return true;
                }
            }

            return false;
        }




        void device_BTStateChanged(BluetoothPCEventState eventState)
        {
            switch (eventState.PcState)
            {
                case BrilaTroBluetoothDevice.BluetoothPCState.Connecting:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.Connected:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.ConnectError:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.AlreadyConnected:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.Disconnecting:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.Disconnected:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.MenotifyReceived:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.WaitingForPutMdata:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.WaitingForPutLData:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.ReceivingMData:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.ReceivingSData:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.ReceivingLData:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.MDataReceived:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.SDataReceived:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.LDataReceived:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.ThreadCompleted:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.ConnectionThreadCompleted:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.CRCError:
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.TransferError:
                    break;
                default:
                    break;
            }

        }



        #region page preparation
        /// <summary>
        /// Stops device objects left over from an earlier search before a new one starts, then
        /// resets the cancel flag and the retry count.
        /// </summary>
        private void wizardPagePreparation_NextButtonClick(object sender, CancelEventArgs e)
        {
            foreach (BrilaTroBluetoothDevice device in btDeviceList)
            {
                device.DisconnectAsync();
            }
            foreach (BrilaTroBluetoothDevice device in btDeviceList)
            {
                device.StoppAll();
            }

            labelXState.Text = Resources.Strings.Searching_for_devices;
            // The Finish button is set to True while searching; each completion path later sets it
            // to Auto.
            wizardPageSearching.FinishButtonEnabled = DevComponents.DotNetBar.eWizardButtonState.True;
            cancel = false;
            retries = 0;

            // remember how many devices are already known
            if (Settings.Default.BTDeviceList != null)
                oldDevicesCount = Settings.Default.BTDeviceList.Count;
            else
                oldDevicesCount = 0;

            progressBar1.InvokeIfRequired(new MethodInvoker(() => progressBar1.Value = 0));

            DiscoverDevices.Start();

        }
        #endregion

        #region page searching

        /// <summary>
        /// Stops the devices and the scan, then sets cancel so a scan result still arriving does
        /// nothing more.
        /// </summary>
        private void wizardPageSearching_CancelButtonClick(object sender, CancelEventArgs e)
        {
            foreach (BrilaTroBluetoothDevice device in btDeviceList)
            {
                device.DisconnectAsync();
            }
            foreach (BrilaTroBluetoothDevice device in btDeviceList)
            {
                device.StoppAll();
            }

            cancel = true;

            DiscoverDevices.Cancel();

            NewDevicesFound = false;

            // Setting DialogResult on a form shown with ShowDialog closes it with Cancel.
            DialogResult = DialogResult.Cancel;
            // Reload throws away unsaved changes, so entries added or updated during this search
            // are dropped.
            Settings.Default.Reload();
        }

        private void wizardPageSearching_FinishButtonClick(object sender, CancelEventArgs e)
        {
            // Save keeps every entry added, updated or removed during the search. DelayedClose
            // also reaches this method.
            DialogResult = DialogResult.OK;
            Settings.Default.Save();
        }
        #endregion

        /// <summary>
        /// Runs however the form closes. It stops the devices and the scan and detaches from the
        /// scan event so later results do not reach this form.
        /// </summary>
        private void FormDeviceWizard_FormClosed(object sender, FormClosedEventArgs e)
        {
            foreach (BrilaTroBluetoothDevice device in btDeviceList)
            {
                device.DisconnectAsync();
            }
            foreach (BrilaTroBluetoothDevice device in btDeviceList)
            {
                device.StoppAll();
            }

            DiscoverDevices.Cancel();
            DiscoverDevices.SearchSLDevicesReady -= DiscoverDevices_SearchSLDevicesReady;
        }


        #region pages back buttons
        /// <summary>
        /// Does the same as Cancel, including dropping unsaved settings changes, but leaves
        /// DialogResult unchanged, so the wizard stays open and goes back a page.
        /// </summary>
        private void wizardPageSearching_BackButtonClick(object sender, CancelEventArgs e)
        {
            foreach (BrilaTroBluetoothDevice device in btDeviceList)
            {
                device.DisconnectAsync();
            }
            foreach (BrilaTroBluetoothDevice device in btDeviceList)
            {
                device.StoppAll();
            }

            cancel = true;
            DiscoverDevices.Cancel();
            NewDevicesFound = false;

            Settings.Default.Reload();
        }

        private void wizardPagePreparation_CancelButtonClick(object sender, CancelEventArgs e)
        {
        }

        private void wizardPageWelcome_CancelButtonClick(object sender, CancelEventArgs e)
        {
        }

        private void wizardPagePreparation_BackButtonClick(object sender, CancelEventArgs e)
        {
        }
        #endregion
    }
}
