/*
 * Drives one Bluetooth serial connection to a meter and turns the meter's replies into device
 * data. A connect step pairs by device name, opens the SerialPort service and creates the network
 * stream; it runs either synchronously through Connect() or on backgroundWorkerConnect through
 * Connect(bool). GetDeviceID and the download worker then use ReadString and WriteString for a
 * text command and echo handshake, followed by a fixed-length read. The download fills binBuffer
 * and checks its CRC, and LSGetBinMData and LSGetSDataFromBin then slice and decode records from
 * that shared buffer. Connection and download stages report through BTStateChanged, and most
 * failures end in NewBluetoothClient, which closes and replaces btClient so the next Connect
 * starts fresh.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO;
using System.Collections;
using System.Threading;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;

using BrilaTro.LSDataLink.Data;
using BrilaTro.Tools;


namespace BrilaTro.LSDataLink.Communication
{
    public partial class BrilaTroBluetoothDevice : Component
    {
      #region Variablen

        /// <summary>
        /// Shared download buffer: the measurement worker writes the 3504-byte block into it from
        /// offset 0, and LSGetBinMData and LSGetSDataFromBin read records from it by offset. A new
        /// download overwrites it in place, and bytes past the block keep whatever was there
        /// before.
        /// </summary>
        public byte[] binBuffer = new byte[16384];   

        /// <summary>
        /// Serves both as the read timeout in milliseconds for every handshake and download read,
        /// and as the pause in milliseconds before the client is rebuilt after a disconnect.
        /// </summary>
        private const int defaultReadTimeout = 1000;     

        private bool crcTest = false;           // true: CRC-Auswertung simulieren (CRC immer falsch)

        /// <summary>
        /// Descriptor of the meter this component talks to. Its BtDeviceInfo supplies the address
        /// and the name that selects the pairing and ID-reply variants, and GetDeviceID writes the
        /// ID, version and possibly the type back into it.
        /// </summary>
        private BrilaTroDeviceInfo slDeviceInfo;
        /// <summary>
        /// Replaced by a new instance on each connect attempt and by NewBluetoothClient after every
        /// teardown, so a reference taken from it earlier may point at a closed client.
        /// </summary>
        private BluetoothClient btClient;

        /// <summary>
        /// Obtained from btClient after a successful connect; all protocol reads and writes go
        /// through it directly.
        /// </summary>
        private NetworkStream networkStream;
        /// <summary>
        /// Wraps networkStream with ASCII encoding. WriteString only tests its base stream for
        /// writability and then writes bytes on networkStream, and closing this writer in
        /// NewBluetoothClient also closes that stream.
        /// </summary>
        private StreamWriter streamWriter;

        /// <summary>
        /// True from just before btClient.Connect until that call ends. While it is set, Connect
        /// and the connect worker answer AlreadyConnected, and Disconnect and DisconnectAsync only
        /// close the client instead of disconnecting the socket.
        /// </summary>
        private bool connecting = false;
        /// <summary>
        /// Set to true for the duration of each teardown, and from DisconnectAsync until its
        /// completion handler has rebuilt the client.
        /// </summary>
        private bool disconnecting = false;

        /// <summary>
        /// A single reusable argument object for Socket.DisconnectAsync, whose Completed handler is
        /// wired in each constructor; a SocketAsyncEventArgs can carry only one pending operation
        /// at a time.
        /// </summary>
        private SocketAsyncEventArgs myAsyncEventArgs = new SocketAsyncEventArgs();

        private bool useReceiveThread = false;
        /// <summary>
        /// Set to ASCII on each connect and used only to build streamWriter.
        /// </summary>
        private Encoding encoding;

        #endregion Variablen

        /// <summary>
        /// States carried in BluetoothPCEventState through BTStateChanged, together with a progress
        /// value that is 0 at the start of a step, 100 at its end and a percentage during the block
        /// download.
        /// </summary>
        public enum BluetoothPCState
        {
            Connecting = 0, Connected, ConnectError, AlreadyConnected,
            Disconnecting, Disconnected,
            MenotifyReceived,
            WaitingForPutMdata, WaitingForPutLData,                                 
            ReceivingMData, ReceivingSData, ReceivingLData, 
            MDataReceived, SDataReceived, LDataReceived,
            ThreadCompleted, ConnectionThreadCompleted,
            CRCError, TransferError
        }

        /// <summary>
        /// Handler signature for BTStateChanged. Handlers run on whichever thread raises the event,
        /// which for both DoWork handlers is a thread-pool thread, so form handlers have to marshal
        /// to the UI thread themselves.
        /// </summary>
        public delegate void MyEventDelegate(BluetoothPCEventState eventState);
        public delegate void MyDataReceivedEventDelegate(BrilaTroDeviceInfo deviceInfo, byte[] data);
        public event MyEventDelegate BTStateChanged;

        /// <summary>
        /// Constructor for callers that already hold a descriptor. Like the other two constructors,
        /// it builds the designer workers, a fresh BluetoothClient and the disconnect completion
        /// hook.
        /// </summary>
        public BrilaTroBluetoothDevice(BrilaTroDeviceInfo slDeviceInfo)
        {
            InitializeComponent();

            this.slDeviceInfo = slDeviceInfo;
            btClient = new BluetoothClient();
            myAsyncEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(myAsyncEventArgs_Completed);
        }

        /// <summary>
        /// Starts with a new descriptor. Every connect path reads the address and name from its
        /// BtDeviceInfo, so assign a filled descriptor through SLDeviceInfo before connecting.
        /// </summary>
        public BrilaTroBluetoothDevice()
        {
            InitializeComponent();
            slDeviceInfo = new BrilaTro.LSDataLink.Communication.BrilaTroDeviceInfo();
            btClient = new BluetoothClient();
            myAsyncEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(myAsyncEventArgs_Completed);
        }

        /// <summary>
        /// Reads BluetoothRadio.PrimaryRadio without a null test; CheckRadio performs that test on
        /// the same property.
        /// </summary>
        public static Manufacturer GetDongleManufacturer()
        {
            return BluetoothRadio.PrimaryRadio.Manufacturer; 
        }

        /// <summary>
        /// Connect and the connect worker compare this same value with Manufacturer.Widcomm to
        /// decide whether to turn on authentication and set a PIN on the client.
        /// </summary>
        public static Manufacturer GetSoftwareManufacturer()
        {
            return BluetoothRadio.PrimaryRadio.SoftwareManufacturer;
        }

        /// <summary>
        /// Designer constructor: adding itself to the container lets the owning form dispose this
        /// component together with the container.
        /// </summary>
        public BrilaTroBluetoothDevice(IContainer container)
        {
            ///
            /// Erforderlich für die Unterstützung des Windows.Forms-Klassenstruktur-Designers
            ///
            container.Add(this);

            InitializeComponent();
            slDeviceInfo = new BrilaTro.LSDataLink.Communication.BrilaTroDeviceInfo();
            btClient = new BluetoothClient();
            myAsyncEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(myAsyncEventArgs_Completed);
        }

        ///================================================================================================// 

        public static bool CheckRadio()
        {

            // A non-null primary radio and IsSupported are both required; if either is missing the
            // result is false.
            BluetoothRadio radio = BluetoothRadio.PrimaryRadio;
            if (radio != null && BluetoothRadio.IsSupported==true )
            { 
                return true; 
            }
            else 
            { 
                return false;
            }
        }

        ///================================================================================================// 

        public static BluetoothDeviceInfo[] DiscoverDevices()
        {
            // Uses its own client so the inquiry does not touch btClient; DiscoverDevices blocks
            // the calling thread until the inquiry ends, and the client is closed afterwards.
            using (BluetoothClient BTClient = new BluetoothClient())
                return BTClient.DiscoverDevices();
        }


        ///================================================================================================// 

        protected void OnBTStateChanged(BluetoothPCEventState state)
        {

            // Skips raising when there are no subscribers; elsewhere the class raises the event
            // inline with the same null check instead of calling this method.
            if (BTStateChanged != null)
                BTStateChanged(state);
        }

        ///================================================================================================// 

        private void NewBluetoothClient()
        {
            // Tears down and leaves a fresh client in this order: clear connecting so later
            // Connect calls go ahead, report Disconnecting, close the writer, close and replace
            // btClient, then report Disconnected. Callers wrap it in disconnecting true/false.
            connecting = false;
            if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                            BluetoothPCState.Disconnecting, 0));
            // Closing the StreamWriter also closes networkStream beneath it, although the
            // networkStream field keeps its reference.
            if (streamWriter != null) { streamWriter.Close(); }
           
            btClient.Close();
            // Gives the next Connect an unused client instead of the closed one.
            btClient = new BluetoothClient();
            
            if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                            BluetoothPCState.Disconnected, 0));
        }
        #region Verbindung
        ///================================================================================================// 
        public virtual void Connect(bool useReceiveThread)
        {
            this.useReceiveThread = useReceiveThread;

            // RunWorkerAsync throws while the worker is busy, so this requests cancellation and
            // pumps UI messages until any earlier attempt has ended. The connect DoWork handler
            // never checks CancellationPending, so in practice the loop waits until that attempt
            // finishes.
            while (backgroundWorkerConnect.IsBusy)
            {
                backgroundWorkerConnect.CancelAsync();
                Application.DoEvents();
            }
            // The result arrives only through events: AlreadyConnected, Connecting then Connected,
            // or ConnectError from DoWork, and afterwards ConnectionThreadCompleted with 100 from
            // the completion handler.
            backgroundWorkerConnect.RunWorkerAsync();
        }
        /// <summary>
        /// Blocking connect on the caller's thread. It returns true when the client connects now,
        /// is already connected, or another attempt is still in progress. It returns false when the
        /// client did not connect or a SocketException occurred.
        /// </summary>
        public virtual bool Connect()
        {
            if (btClient.Connected)
            {
                 if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                BluetoothPCState.AlreadyConnected,0));
                 return (true);
            }

            if (connecting)
            {
                if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                BluetoothPCState.AlreadyConnected, 0));
                return (true);
            }

            // A fresh client for each attempt, so authentication settings from an earlier attempt
            // do not carry over; the earlier client is closed first.
            btClient.Close();
            btClient = new BluetoothClient();
            // Pairing depends on the reported name. "BrilaTro BT Adapter" only sends a pairing
            // request with PIN "0000"; every other name, under the Widcomm stack, also turns on
            // authentication and sets the same PIN on the client. PairRequest runs outside the
            // try, so its exceptions reach the caller.
            switch (slDeviceInfo.BtDeviceInfo.DeviceName)
            {
                case "BrilaTro BT Adapter":
                     BluetoothSecurity.PairRequest(slDeviceInfo.BtDeviceInfo.DeviceAddress, "0000");
                    break;
                
                case "Lactate Scout Plus":
                    BluetoothSecurity.PairRequest(slDeviceInfo.BtDeviceInfo.DeviceAddress, "0000");
                    if (BluetoothRadio.PrimaryRadio.SoftwareManufacturer == Manufacturer.Widcomm)
                    {
                        btClient.Authenticate = true;
                        btClient.SetPin(slDeviceInfo.BtDeviceInfo.DeviceAddress, "0000");
                    }
                    break;
                
                
                default:

                    BluetoothSecurity.PairRequest(slDeviceInfo.BtDeviceInfo.DeviceAddress, "0000");
                    if (BluetoothRadio.PrimaryRadio.SoftwareManufacturer == Manufacturer.Widcomm)
                    {
                        btClient.Authenticate = true;
                        btClient.SetPin(slDeviceInfo.BtDeviceInfo.DeviceAddress, "0000");
                    }

                    break;
            }
             
           // The writer created after a successful connect uses this ASCII encoding.
           encoding = Encoding.GetEncoding("ASCII");
            
            try 
            { 
                disconnecting = false;
                // Set before the blocking Connect, so a concurrent Connect or worker sees
                // AlreadyConnected and a concurrent Disconnect only closes the client.
                connecting = true;
                if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                                    BluetoothPCState.Connecting, 0));
                // Connects to the Serial Port profile service at the meter's address and blocks
                // until the link is up or a SocketException is thrown.
                btClient.Connect(new BluetoothEndPoint(slDeviceInfo.BtDeviceInfo.DeviceAddress, BluetoothService.SerialPort));
                if (btClient.Connected)
                {
                    networkStream = btClient.GetStream();
                    streamWriter=new StreamWriter(networkStream,encoding);
                    
                    connecting = false;
                    if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                                    BluetoothPCState.Connected, 0));
                    return (true);
                }
                else
                {
                    // No event is raised on this path; only the false return tells the caller.
                    connecting = false;
                    return (false);
                }
            }

            catch (SocketException ex)
            {
                // Listeners see ConnectError first, and NewBluetoothClient then adds Disconnecting
                // and Disconnected. Only SocketException is reported here.
                if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                BluetoothPCState.ConnectError, 0));

                connecting = false;
                disconnecting = true;
                NewBluetoothClient();
                disconnecting = false;
                return (false);
            }
            catch (Exception)
            {
                // Any other exception, such as from a client that a concurrent Disconnect closed,
                // goes on to the caller with connecting cleared, so a later Connect goes ahead.
                connecting = false;
                throw;
            }
                
        }

        ///================================================================================================// 
        
        // run asynchronous, should not be called from GUI thread
        public virtual void DisconnectAsync()
        {

            // While a connect attempt is still running, this closes the client and reports
            // Disconnected at once; btClient is not replaced on this branch.
            if (connecting == true)
            {
                btClient.Close();

                if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                    BluetoothPCState.Disconnected, 0));
            }

            else
            {

                // Remains set until myAsyncEventArgs_Completed rebuilds the client.
                disconnecting = true;

                if (btClient.Client.Connected == true)
                {
                    // Starts a non-blocking socket disconnect; the Completed handler then does the
                    // one-second pause and the rebuild. A disconnect that completes at once raises
                    // no Completed event, so the handler is called here.
                    if (!btClient.Client.DisconnectAsync(myAsyncEventArgs))
                        myAsyncEventArgs_Completed(this, myAsyncEventArgs);
                }

            }
        }



        ///================================================================================================// 

        public virtual void Disconnect()
        {
            // Blocking counterpart of DisconnectAsync. In the connected case it shuts the socket
            // down, waits defaultReadTimeout (one second) on the calling thread and then replaces
            // the client, so calling it from the UI thread freezes the form for at least that
            // long.
            if (connecting == true)
            {
                btClient.Close();
                if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                    BluetoothPCState.Disconnected, 0));
            }
            else
            {
                disconnecting = true;
                if (btClient.Client.Connected == true)
                {
                    // The argument true is reuseSocket, but the client is replaced right
                    // afterwards anyway.
                    btClient.Client.Disconnect(true);
                }
                System.Threading.Thread.Sleep(defaultReadTimeout);
                NewBluetoothClient();

                disconnecting = false;
            }
        }

        /// <summary>
        /// Removes the Windows pairing for this device's address and returns the library's success
        /// flag; an open link is not closed here.
        /// </summary>
        public bool RemoveDevice()
        {
            return BluetoothSecurity.RemoveDevice(slDeviceInfo.BtDeviceInfo.DeviceAddress);
        }

        /// <summary>
        /// Completion handler of the shared SocketAsyncEventArgs. It runs on an I/O thread, so the
        /// Disconnecting and Disconnected events raised by NewBluetoothClient arrive on that
        /// thread. Operations other than Disconnect are ignored.
        /// </summary>
        private void myAsyncEventArgs_Completed(object sender, SocketAsyncEventArgs e)
        {
            if (e.LastOperation == SocketAsyncOperation.Disconnect)
            {
                System.Threading.Thread.Sleep(defaultReadTimeout);
                NewBluetoothClient();

                disconnecting = false;
            }
        }

        ///================================================================================================// 
        private void backgroundWorkerConnect_DoWork(object sender, DoWorkEventArgs e)
        {
            // Same sequence as Connect(), except that results go out only as events and the
            // pairing step sits inside a try that catches any exception.
            if (btClient.Connected)
            {
                if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                BluetoothPCState.AlreadyConnected, 0));
                return;
            }

            if (connecting)
            {
                if (BTStateChanged != null)
                    BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                BluetoothPCState.AlreadyConnected, 0));
                return;
            }

            btClient.Close();
            btClient = new BluetoothClient();
            try
            {
                switch (slDeviceInfo.BtDeviceInfo.DeviceName)
                {
                    case "BrilaTro BT Adapter":
                        BluetoothSecurity.PairRequest(slDeviceInfo.BtDeviceInfo.DeviceAddress, "0000");
                        break;
                    
                    case "Lactate Scout Plus":
                        BluetoothSecurity.PairRequest(slDeviceInfo.BtDeviceInfo.DeviceAddress, "0000");
                        if (BluetoothRadio.PrimaryRadio.SoftwareManufacturer == Manufacturer.Widcomm)
                        {
                            btClient.Authenticate = true;
                            btClient.SetPin(slDeviceInfo.BtDeviceInfo.DeviceAddress, "0000");
                        }
                        break;
                    
                    default:

                        BluetoothSecurity.PairRequest(slDeviceInfo.BtDeviceInfo.DeviceAddress, "0000");
                        if (BluetoothRadio.PrimaryRadio.SoftwareManufacturer == Manufacturer.Widcomm)
                        {
                            btClient.Authenticate = true;
                            btClient.SetPin(slDeviceInfo.BtDeviceInfo.DeviceAddress, "0000");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // A pairing failure of any type ends here: ConnectError is raised, then the
                // teardown events, and the worker ends without trying to connect.
                if (BTStateChanged != null)
                    BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                BluetoothPCState.ConnectError, 0));
                connecting = false;
                disconnecting = true;
                NewBluetoothClient();
                disconnecting = false;
                return;
            }
            
            encoding = Encoding.GetEncoding("ASCII");
            
            try
            {
                disconnecting = false;
                connecting = true;
                if (BTStateChanged != null)
                    BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                BluetoothPCState.Connecting, 0));
                // Blocks the worker thread, not the UI, until the link is up or a SocketException
                // is thrown.
                btClient.Connect(new BluetoothEndPoint(slDeviceInfo.BtDeviceInfo.DeviceAddress, BluetoothService.SerialPort));
                if (btClient.Connected)
                {
                    
                    networkStream = btClient.GetStream();
                    streamWriter = new StreamWriter(networkStream, encoding);
                    connecting = false;

                    if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                                        BluetoothPCState.Connected,0));
                }
                else
                {
                    connecting = false;
                    return;
                }
            }

            catch (SocketException ex)
            {
                // Only SocketException is reported. Other exceptions clear connecting and end
                // DoWork, BackgroundWorker hands them to RunWorkerCompleted in e.Error, and
                // ConnectionThreadCompleted is still raised.
                if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                BluetoothPCState.ConnectError, 0));
                connecting = false;
                disconnecting = true;
                NewBluetoothClient();
                disconnecting = false;
                return;
            }
            catch (Exception)
            {
                connecting = false;
                throw;
            }
                
        }

        ///================================================================================================// 

        private void backgroundWorkerConnect_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Raised after every connect attempt, successful or not, with 100, so listeners can
            // treat it as the end of the attempt.
            if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                BluetoothPCState.ConnectionThreadCompleted, 100));
        }
        #endregion Verbindung

        #region Sensorkennung
        ///================================================================================================// 
        ///<summary>Sensorkennung abfragen.</summary>
        ///<param name="inheritDeviceType">Sensortyp aus dem Kennung des Sensors übernehmen.</param>
        public bool GetDeviceID(bool inheritDeviceType, BrilaTro.Tools.BrilaTroDeviceType slDeviceType)
        {
            // Handshake, then a fixed-length read. ReadString sends the ID request and needs the
            // eight-character echo "puthmgid", after which chars2Read bytes of ID text follow. On
            // success the ID, version and possibly the type are stored in slDeviceInfo; any
            // failure, including a read timeout, tears the connection down and returns false.
            byte[] readBuffer = new byte[255];
            string deviceIDBrilaTro3 = "";
            int chars2Read = 0;
            int bytesRead = 0;
            string getString = "";
            string putString = "";

            try
            {
                // A missing connection is thrown into the catch below, so even a component that
                // never connected goes through NewBluetoothClient and reports Disconnecting and
                // Disconnected.
                if (btClient.Connected != true || networkStream == null || networkStream.CanRead == false)
                {
                    Console.Beep();
                    throw new Exception("Keine Verbindung");
                }

                // set endoding
                networkStream.ReadTimeout = defaultReadTimeout;
                System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

                // Request and echo are the same for every name; only "GlucoLine" appends CR LF to
                // the request and expects 14 reply bytes instead of 13.
                switch (slDeviceInfo.BtDeviceInfo.DeviceName)
                {
                    case "BrilaTro BT Adapter":
                        chars2Read = 13;
                        getString = "gethmgid";
                        putString = "puthmgid";
                       break;

                    case "Lactate Scout Plus":
                        chars2Read = 13;
                        getString = "gethmgid";
                        putString = "puthmgid";
                        break;

                    case "GlucoLine":
                        chars2Read = 14;
                        getString = "gethmgid\r\n";
                        putString = "puthmgid";
                        break;

                    default:
                        chars2Read = 13;
                        getString = "gethmgid";
                        putString = "puthmgid";
                        break;
                }


                if (ReadString(getString, "", putString) == true)
                {
                    // Kennung auslesen
                    bytesRead = 0;
                    deviceIDBrilaTro3 = "";
                    // A network read may return fewer bytes than requested, so this loops until
                    // all chars2Read bytes are in. A reply that stalls longer than the one-second
                    // ReadTimeout throws IOException into the catch.
                    while (bytesRead < chars2Read)
                    {
                        int read = networkStream.Read(readBuffer, bytesRead, chars2Read-bytesRead);
                        // A read of 0 bytes means the meter closed the link.
                        if (read == 0)
                            throw new Exception("keine Verbindung");
                        bytesRead += read;
                    }

                    // Decodes all 255 buffer bytes: the reply fills the first chars2Read positions
                    // and the rest decode as zero characters.
                    deviceIDBrilaTro3 = asciiEncoding.GetString(readBuffer);
                    if (inheritDeviceType == true)
                    {
                        // Position 9 holds a single digit that is cast to BrilaTroDeviceType; a
                        // non-digit there makes int.Parse throw into the catch.
                        slDeviceInfo.SlDeviceType = (BrilaTroDeviceType)int.Parse(deviceIDBrilaTro3.Substring(9, 1));
                        slDeviceType = slDeviceInfo.SlDeviceType;
                    }
                    // DeviceID is the first ten characters, so it includes the type digit at
                    // position 9.
                    slDeviceInfo.DeviceID = deviceIDBrilaTro3.Substring(0, 10);

                    // SoftwareVersion
                    int swVersion = int.Parse(deviceIDBrilaTro3.Substring(10, 1));
                    // The major version is the digit at position 10 and the revision is the two
                    // digits at 11 and 12. The revision is formatted without leading zeros, so
                    // "305" there gives "3.5" and "312" gives "3.12".
                    int swRevision = int.Parse(deviceIDBrilaTro3.Substring(11, 2));
                    slDeviceInfo.DeviceSWVersion = swVersion.ToString() + "." + swRevision.ToString();
                    
                    // zu alte Laborsoftware 3.3.2.6 bedient noch BrilaTroType lactatescan
                    if (swVersion == 3 && swRevision <= 3)
                    {
                        // Example: versions 3.0 to 3.3 are forced to LACTATESCAN even when a type
                        // was taken from position 9, while 3.4 or 4.0 keep the earlier type.
                        slDeviceType = BrilaTroDeviceType.LACTATESCAN;
                        slDeviceInfo.SlDeviceType = slDeviceType;
                    }
                    return (true);
                }
                else
                {
                    throw new Exception("Keine Rückmeldung");
                }
            }

            catch (Exception ex)
            {
                // Tries to read the socket error code from the inner exception. If the inner
                // exception is null or not a SocketException, the failed cast is swallowed, and
                // teardown follows in every case.
                try
                {
                    SocketException SocketEx = (SocketException)ex.InnerException;
                    SocketError errorCode = SocketEx.SocketErrorCode;
               }
                    catch (Exception Ex)
                {
                }

                disconnecting = true;
                NewBluetoothClient();
                disconnecting = false;
                return (false);
            }
        }
        #endregion Sensorkennung

        ///================================================================================================// 

        #region Standardkommunikation
        public bool ReadString(string sendString, string sendString2, string compareString)
        {
            // Sends sendString, then after 20 ms sendString2 (an empty string sends nothing), and
            // reads exactly compareString.Length bytes as the reply. Returns true only when that
            // reply equals compareString. A missing connection, a closed link or a read timeout
            // gives false without a teardown here, although WriteString rebuilds the client itself
            // on a write IOException.
            int bytesRead = 0;
            int chars2Read = compareString.Length;

            byte[] readBuffer = new byte[255];
            string receivedString = "";
            networkStream.ReadTimeout = defaultReadTimeout;

            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            try
            {
                if (btClient.Connected != true || networkStream == null || networkStream.CanRead == false)
                {
                    Console.Beep();
                    throw new Exception("keine Verbindung");
                }

                // getCommand 
                WriteString(sendString);
                Thread.Sleep(20);
                WriteString(sendString2);
                // read result
                while (bytesRead < chars2Read)
                {
                    // Same partial-read loop as in GetDeviceID; for "putmdata" it waits for 8
                    // bytes.
                    int read = networkStream.Read(readBuffer, bytesRead, chars2Read - bytesRead);
                    if (read == 0)
                        throw new Exception("keine Verbindung");
                    bytesRead += read;
                }
                receivedString = asciiEncoding.GetString(readBuffer);
                
                if (receivedString.CompareTo(compareString) == 0)
                    return (true);
                else   
                return (false);

            }

            catch (Exception ex)
            {
               return (false);
            }
        }

        ///================================================================================================// 

        public void WriteString(string str)
        {
            // Sends one ASCII byte at a time with 20 ms after each, so an eight-character command
            // such as "getmdata" takes about 160 ms. ASCIIEncoding turns characters outside ASCII
            // into '?'.
            byte[] binData = new byte[str.Length];
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            // Without a writer or a writable stream it beeps and returns silently, and the caller
            // goes on to read as if the command had been sent.
            if (streamWriter == null || streamWriter.BaseStream==null||streamWriter.BaseStream.CanWrite == false)
             {
                    Console.Beep();

                    return;
            }

            try
            {
                // Each WriteByte may block up to 2048 ms before failing with an IOException.
                networkStream.WriteTimeout = 2048;
                binData = asciiEncoding.GetBytes(str);

                foreach (byte sendByte in binData)
                {
                    networkStream.WriteByte(sendByte);
                    Thread.Sleep(20);
                }
            }
          
            catch (IOException ex)
            {
                 // Only IOException is caught. The socket code is read the same way as in
                 // GetDeviceID, then the client is rebuilt, and the caller learns of it only
                 // through the Disconnecting and Disconnected events.
                 try
                    {
                        SocketException SocketEx = (SocketException)ex.InnerException;
                        SocketError errorCode = SocketEx.SocketErrorCode;
                    }
                   catch (Exception Ex)
                   {
                   }

                
                disconnecting = true;
                NewBluetoothClient();
                disconnecting = false;
                return;
            }

        }
        #endregion Standardkommunikation

        #region Datenkommunikation
        ///================================================================================================// 
        public void StoppAll()
        {
            // Requests cancellation of both workers and pumps messages until each has stopped,
            // connect first. The connect worker does not poll for cancellation, so the first loop
            // runs until its attempt ends; the download worker stops after its current read.
            backgroundWorkerConnect.CancelAsync();
            while (backgroundWorkerConnect.IsBusy)
            {
                Application.DoEvents();
            }
            backgroundWorkerLSGetMData.CancelAsync();
            while (backgroundWorkerLSGetMData.IsBusy)
            {
                Application.DoEvents();
            }
        }
        #endregion Datenkommunikation

        ///================================================================================================// 
        #region Eigenschaften
        public BrilaTroDeviceInfo SLDeviceInfo
        {
            // Replacing the descriptor changes the name and address that later calls use; an
            // already open link is unaffected.
            get
            {
                return slDeviceInfo;
            }
            set
            {
                slDeviceInfo = value;
            }
        }

        public bool IsConnected
        {
            get
            {
                // Reflects only the current btClient, which after any teardown is a new,
                // unconnected instance.
                return btClient.Connected;

            }
        }
        #endregion Eigenschaften

        #region Messwertübertragung

        /// <summary>
        /// Download worker: sends the "getmdata" request, needs the "putmdata" echo, and then reads
        /// a fixed 3504-byte block into binBuffer while raising progress events. It then checks a
        /// checksum and reports MDataReceived or CRCError with 100; handshake or read failures
        /// raise TransferError and tear the connection down.
        /// </summary>
        private void backgroundWorkerLSGetMData_DoWork(object sender, DoWorkEventArgs e)
        {
            int bytesRead = 0;
            int chars2Read = 0;
            ushort crcReceived = 0;

            ushort crcCalculated = 0;
            Crc16 crc16 = new Crc16(Crc16.DefaultMask);

            try
            {
                // TransferError is raised here and again in the catch that this throw reaches, so
                // listeners see it twice for a missing connection.
                if (btClient.Connected != true || networkStream == null || networkStream.CanRead == false)
                {
                    Console.Beep();
                    if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                        BluetoothPCState.TransferError, 0));
                    throw new Exception("keine Verbindung");
                }

                // set endoding
                networkStream.ReadTimeout = defaultReadTimeout;
                System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
                #region Datenübertragung BrilaTro////////////////////////////////////////////////////////////////////////////////////////////////// 
            
                if ( ReadString("getmdata","","putmdata") == true )
                {
                    if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                        BluetoothPCState.ReceivingMData, 0));
                    bytesRead = 0;
                    // The whole stored block is read every time, however many records it holds.
                    chars2Read = 3504;

                    while (bytesRead < chars2Read)
                    {
                        int read = networkStream.Read(binBuffer, bytesRead, chars2Read - bytesRead);
                        if (read == 0)
                            throw new Exception("keine Verbindung");
                        bytesRead += read;

                        // Progress uses integer division: after 1752 of 3504 bytes it is 50, and
                        // after 3504 it is 100.
                        if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                          BluetoothPCState.ReceivingMData, (bytesRead * 100) / chars2Read));
                        #region HACK
                        // Cancellation is checked only between reads, so StoppAll can wait up to
                        // one ReadTimeout. Returning here skips both checksum outcome events, but
                        // ThreadCompleted still follows.
                        if (backgroundWorkerLSGetMData.CancellationPending == true)
                            return;
                        #endregion HACK
                    }

                    // CRC überprüfen

                    crcCalculated = crc16.ComputeChecksum(binBuffer, chars2Read - 4);
             

                    // The checksum is computed over the first 3500 bytes. After a full read
                    // bytesRead is 3504, so this takes byte 3500 as the low byte and 3501 as the
                    // high byte on little-endian Windows: 0x34 then 0x12 gives 0x1234.
                    ushort crcReceivedHack = BitConverter.ToUInt16(new byte[]{binBuffer[bytesRead-4], binBuffer[bytesRead-3]},0);

                    if (crcReceivedHack != crcCalculated || crcTest == true)
                    {
                    
                        if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                          BluetoothPCState.CRCError, 100));
                        // A short pause after reporting CRCError, before the worker ends and
                        // ThreadCompleted follows.
                        Thread.Sleep(250);
                    }
                    else
                    {
                        if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                          BluetoothPCState.MDataReceived, 100));
                        Application.DoEvents();
                    }
                }
                #endregion Datenübertragung BrilaTro
                else
                {
                    throw new Exception("keine Rückmeldung");
                }
            }
                // catch all
            catch (Exception ex)
            {
                // Every failure in the handshake or the block read lands here: TransferError, then
                // teardown with its Disconnecting and Disconnected events, then ThreadCompleted
                // from the completion handler.
                if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                        BluetoothPCState.TransferError, 100));
                try
                {
                    SocketException SocketEx = (SocketException)ex.InnerException;
                    SocketError errorCode = SocketEx.SocketErrorCode;
                }
                 catch (Exception Ex)
                    {
                    }
                disconnecting = true;
                NewBluetoothClient();
                disconnecting = false;
               
                return;
            }


        }

        ///================================================================================================// 

        private void backgroundWorkerLSGetMData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Raised after every download run, whether it ended in MDataReceived, CRCError,
            // TransferError or cancellation.
            if (BTStateChanged != null) BTStateChanged(new BluetoothPCEventState(slDeviceInfo,
                                                         BluetoothPCState.ThreadCompleted, 100));
        }

        ///================================================================================================// 

        public byte[] LSGetBinMData(int index)
        {
            // Copies LSData.BinLength raw bytes out of binBuffer, starting at index. An index that
            // runs past the 16384-byte buffer surfaces as an Exception with the German prefix and
            // the original message.
            byte[] bytes = new byte[LSData.BinLength];
            try 
            {
                for (int i = 0; i < LSData.BinLength; i++)
                {
                    bytes[i] = binBuffer[i + index];
                }
                return (bytes);
            }
            catch (Exception ex)
            {
                throw new Exception("Fehler bei Extraktion der Binärdaten (MData):" + ex.Message);
            }
        }

        ///================================================================================================// 
        public LSData LSGetSDataFromBin(int index)
        {
            // Decodes one record starting at index in binBuffer. Bytes 0–1 hold Id, 2–3
            // StepLength, 4 packed state, type and flags, 5–6 the lactate value in tenths, and 7
            // the temperature. Bytes 8–13 hold seconds, minutes, hour, day, month and a two-digit
            // year, each as two packed decimal digits.
            int seconds;
            int minutes;
            int hour;
            int day;
            int month;
            int year;

            LSData aktDatensatz = new LSData();
            try
            {
                // Id is read first, little-endian. If the record then reports IsEmpty, it is
                // returned with only Id assigned.
                aktDatensatz.Id = BitConverter.ToUInt16(this.binBuffer, index);
              
                // wenn leer früh abbrechen
                if (aktDatensatz.IsEmpty == true)
                    return aktDatensatz;

                aktDatensatz.StepLength = BitConverter.ToUInt16(this.binBuffer, index + 2);

                // Bits 0–3 of byte 4 are the state, bits 4–5 the type, bit 6 the start flag and
                // bit 7 the end flag, and BitArray counts bit 0 as the least significant. For
                // example, 0xD2 gives state 2, type 1, start true and end true.
                aktDatensatz.MeasurementState = (LSMeasurementState)(this.binBuffer[index + 4] & 0x0f);
                aktDatensatz.MeasurementType = (LSMeasurementType)((this.binBuffer[index + 4] >> 4) & 0x03);
                BitArray hilfe = new BitArray(new byte[] { this.binBuffer[index + 4]});
                aktDatensatz.StartFlag = hilfe[6];
                aktDatensatz.EndFlag = hilfe[7];
                
                // Stored in tenths: bytes 0x7B, 0x00 give 123, which becomes 12.3; dividing by
                // 10.0 keeps the decimal.
                aktDatensatz.LactateValue = (BitConverter.ToUInt16(this.binBuffer, index + 5)) / 10.0;
                // The raw byte, 0 to 255, is taken without scaling.
                aktDatensatz.Temperature = this.binBuffer[index + 7];

                // Each time byte holds two decimal digits, the high nibble as tens and the low
                // nibble as units: 0x59 gives 5 × 10 + 9 = 59 seconds.
                seconds = (this.binBuffer[index + 8] & 0x0f) + ((this.binBuffer[index + 8] >> 4) & 0x0f) * 10;
                minutes = (this.binBuffer[index + 9] & 0x0f) + ((this.binBuffer[index + 9] >> 4) & 0x0f) * 10;
                hour    = (this.binBuffer[index + 10] & 0x0f) + ((this.binBuffer[index + 10] >> 4) & 0x0f) * 10;
                day     = (this.binBuffer[index + 11] & 0x0f) + ((this.binBuffer[index + 11] >> 4) & 0x0f) * 10;
                month   = (this.binBuffer[index + 12] & 0x0f) + ((this.binBuffer[index + 12] >> 4) & 0x0f) * 10;
                year    = (this.binBuffer[index + 13] & 0x0f) + ((this.binBuffer[index + 13] >> 4) & 0x0f) * 10;

                // The record holds only two year digits, so 2000 is added to them.
                year += 2000;

                // Out-of-range parts, such as month 0 in an unused or corrupt record, make
                // DateTime throw, and the catch rethrows that with a German prefix.
                aktDatensatz.TimeDate = new DateTime(year, month, day, hour, minutes, seconds);

                return aktDatensatz;
            }

            catch (Exception ex)
            {
                throw new Exception("Fehler bei Konvertierung:" + ex.Message);
            }
        }

        ///================================================================================================// 
 
        // LSGetMData
        public void GetMeasuringData()
        {
            // Starts the download worker for LAB_SENSOR and LACTATESCAN; PRO and any other type
            // start nothing, so no events follow. GetDeviceID can change SlDeviceType first, so
            // call order decides which branch runs. RunWorkerAsync throws
            // InvalidOperationException while a download is still running.
            switch (slDeviceInfo.SlDeviceType)
            {
                case BrilaTroDeviceType.LAB_SENSOR:
                {
                    if (Program.IsLaborVersion == true)
                    {
                        backgroundWorkerLSGetMData.RunWorkerAsync();
                    }
                    else
                    {
                        backgroundWorkerLSGetMData.RunWorkerAsync();
                    }
                    break;
                }
                case BrilaTroDeviceType.PRO:
                    break;
                case BrilaTroDeviceType.LACTATESCAN:
                    {
                        backgroundWorkerLSGetMData.RunWorkerAsync();
                        break;
                    }
             }
        }
         #endregion Messwertübertragung

        ///================================================================================================// 
    }
}
