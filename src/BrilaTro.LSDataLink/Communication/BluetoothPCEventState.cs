namespace BrilaTro.LSDataLink.Communication
{
    /// <summary>
    /// What BTStateChanged reports: the device, its new state and a progress value from 0 to 100.
    /// </summary>
    public class BluetoothPCEventState
    {
        public BluetoothPCEventState(BrilaTroDeviceInfo deviceInfo, BrilaTroBluetoothDevice.BluetoothPCState pcState, int nValue)
        {
            DeviceInfo = deviceInfo;
            PcState = pcState;
            NValue = nValue;
        }

        public BrilaTroDeviceInfo DeviceInfo { get; private set; }
        public BrilaTroBluetoothDevice.BluetoothPCState PcState { get; private set; }
        public int NValue { get; private set; }
    }
}
