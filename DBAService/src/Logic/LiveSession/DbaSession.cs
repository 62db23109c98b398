/*
 * Keeps a live UDP session with one call server. A background thread binds a config socket and a
 * data socket, sends an encrypted CONFIG packet carrying the login, the data port and the stored
 * uncollected file name, and checks the CONFIG_ACK. It then receives DATA datagrams, checks their
 * type and sequence, and writes accepted ones through DataWriter while holding FileLockMutex. It
 * records the receive time and echoes each packet back as DATA_ACK. A receive timeout starts a
 * PING, and a failed ping reconnects. On exit the thread saves the receive times, closes both
 * sockets and notifies SessionEventListener.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DBACommon.Logic;
using DBACommon.Logic.Configuration;
using DBACommon.Logic.Data.Packet;
using DBACommon.Logic.Database;
using DBACommon.Logic.Exception;
using DBACommon.Logic.Helper;
using DBACommon.Logic.Model;
using DBACommon.Logic.Packet;

using NLog;
using DBAService.Logic.Data;

namespace DBAService.Logic.LiveSession
{
    internal class DbaSession
    {
        #region Static

        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so one lock is shared by every DbaSession; it guards only _isRunning.
        /// </summary>
        private static readonly Object SyncRoot = new Object();

        #endregion

        #region Public Properties

        public ISessionEventListener SessionEventListener { get; set; }

        public IDataWriter DataWriter { get; set;  }

        /// <summary>
        /// Set true by Run and read by every loop. Setting it false from another thread stops the
        /// connect, receive and ping loops at their next check, which can be up to one receive
        /// timeout later.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                bool result;
                lock (SyncRoot)
                {
                    result = _isRunning;
                }
                return result;
            }
            set
            {
                lock (SyncRoot)
                {
                    _isRunning = value;
                }
            }
        }

        public SessionData SessionData { get; set; }

        public SessionRuntimeData SessionRuntimeData { get; set; }

        public int ConfigPort { get; set; }

        public int DataPort { get; set; }

        /// <summary>
        /// Obtained from DaoFactory in the constructor; it stores the uncollected file name and the
        /// last receive times per call server address.
        /// </summary>
        private IRuntimeDao RuntimeDao { get; set; }

        /// <summary>
        /// Held around each DataWriter.WriteData call; it is used without a null check, so it is
        /// set before StartSession.
        /// </summary>
        public Mutex FileLockMutex { get; set; }

        #endregion

        #region Private Fields

        private bool _isRunning;
        private Socket _configSocket;
        private Socket _dataSocket;
        /// <summary>
        /// Sequence number of the last accepted DATA packet; it is reset to 0 after each successful
        /// CONFIG_ACK.
        /// </summary>
        private UInt16 _lastSequenceNumber;
        /// <summary>
        /// Receive buffer reused for every DATA datagram; only the session thread uses it.
        /// </summary>
        private Byte[] _tempDataBuffer;

        #endregion

        #region Public Methods

        public DbaSession(SessionData data)
        {
            SessionData = data;
            SessionRuntimeData = new SessionRuntimeData();
            
            IsRunning = false;
            
            SessionEventListener = null;
            DataWriter = new FileDataWriterImpl();
            RuntimeDao = DaoFactory.GetRuntimeDao();

            _lastSequenceNumber = 0;
            SessionRuntimeData.Status = SessionState.Disconnected;

            _tempDataBuffer = new Byte[DbaConstants.MaxPacketSize + DbaConstants.MaxPacketDataSize];
        }

        /// <summary>
        /// Creates the session folder and its temp, restored, cut-over and backup subfolders only
        /// when the session folder is missing; an existing folder is used as it is.
        /// </summary>
        private void CreateSessionDataStorage()
        {
            string fileStorage = FilePathHelper.GetSessionFilePath(SessionData, false);

            if (!System.IO.Directory.Exists(fileStorage))
            {
                Log.Info(string.Format("Creating data storage for session {0}", SessionData.IpAddress));
                System.IO.Directory.CreateDirectory(fileStorage);
                System.IO.Directory.CreateDirectory(FilePathHelper.GetSessionTempFilePath(SessionData, false));
                System.IO.Directory.CreateDirectory(FilePathHelper.GetRestoredFilesPath(SessionData, false));
                System.IO.Directory.CreateDirectory(FilePathHelper.GetSessionCutOverFilePath(SessionData, false));
                System.IO.Directory.CreateDirectory(FilePathHelper.GetSessionBackupFilesPath(SessionData, false));
            }
            else
            {
                Log.Info(string.Format("Using existing storage for session {0}", SessionData.IpAddress));
            }
        }

        /// <summary>
        /// Returns at once; the work runs in Run on a background thread named after the call server
        /// address.
        /// </summary>
        public void StartSession()
        {
            Log.Info(string.Format("Starting session to {0}", SessionData.IpAddress));

            CreateSessionDataStorage();

            var sessionThread = new Thread(Run);

            sessionThread.IsBackground = true;

            sessionThread.Name = DbaConstants.LiveSessionThreadNamePrefix + SessionData.IpAddress;
            sessionThread.Start();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Thread body: connect, then listen. EstablishConnection rethrows after its last attempt,
        /// and ListenForData returns only once IsRunning is false, so every exit passes through the
        /// finally block for cleanup.
        /// </summary>
        private void Run()
        {
            try
            {
                Log.Info("Starting live session...");
                IsRunning = true;

                InitConnections();

                EstablishConnection();

                ListenForData();

                Log.Info("Live session ends...");
            }
            catch (DbaConnectionException e)
            {
                Log.ErrorException("Connection failure during live session: ", e);
            }
            catch (ThreadInterruptedException e)
            {
                Log.ErrorException("Live session thread was interrupted: ", e);
            }
            catch (Exception e)
            {
                Log.ErrorException("Unhandled exception during live session ", e);
            }
            finally
            {
                // Reported before the save and the socket close, so the listener sees Disconnected
                // on every exit path.
                ChangeConnectionState(SessionState.Disconnected);
                Log.Info("Live session is being closed...");
                // A failed save is logged, as OnSessionEnd does, so the session still ends below.
                try
                {
                    RuntimeDao.SetLastReceivedCdrTime(SessionData.IpAddress, SessionRuntimeData.LastReceivedCdrTime);
                    RuntimeDao.SetLastReceivedTrfTime(SessionData.IpAddress, SessionRuntimeData.LastReceivedTrfTime);
                }
                catch (Exception e)
                {
                    Log.ErrorException("Unknown error during last received times save: ", e);
                }
                // Closed before OnSessionEnd, so both ports are already released when the listener
                // runs.
                CloseConnections();
                if (SessionEventListener != null)
                {
                    SessionEventListener.OnSessionEnd(this);
                }
            }
        }

        /// <summary>
        /// Binds both UDP sockets to the configured local address. The config port carries the
        /// CONFIG and PING exchanges, and the data port receives DATA and sends DATA_ACK. A port
        /// already in use makes Bind throw, and Run logs that as an unhandled exception.
        /// </summary>
        public void InitConnections()
        {
            Log.Info("Initializing config socket for the session");
            _configSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            var configEndPoint = new IPEndPoint(DbaConfiguration.Instance.LocalIpAddress, ConfigPort);
            _configSocket.Bind(configEndPoint);

            Log.Info("Initializing data socket for the session");
            _dataSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            EndPoint dataEndPoint = new IPEndPoint(DbaConfiguration.Instance.LocalIpAddress, DataPort);
            _dataSocket.Bind(dataEndPoint);
        }

        public void CloseConnections()
        {
            Log.Info("Closing config socket");
            if (_configSocket != null)
            {
                _configSocket.Close();
                _configSocket = null;
            }

            Log.Info("Closing data socket");
            if (_dataSocket != null)
            {
                _dataSocket.Close();
                _dataSocket = null;
            }
        }

        /// <summary>
        /// Tries up to four times: failures at attemptCounter 0, 1 and 2 are logged and retried,
        /// and the failure at 3 sets Disconnected and rethrows. There is no pause between tries
        /// beyond the CONFIG_ACK timeout. Only DbaConnectionException is retried; other exceptions,
        /// such as a FormatException from an unparsable SessionData.IpAddress, leave at once.
        /// </summary>
        private void EstablishConnection()
        {
            Int32 attemptCounter = 0;

            while (IsRunning)
            {
                try
                {
                    var csAddress = IPAddress.Parse(SessionData.IpAddress);
                    EndPoint csEndpoint = new IPEndPoint(csAddress, DbaConstants.M1ConfigPort);

                    Log.Info(string.Format("Establishing connection to {0}@{1} (attempt {2})", 
                                           DbaConstants.M1ConfigPort, csAddress, attemptCounter));

                    var packet = new DBAConfigPacket();
                    packet.DataType = SessionData.DataType;
                    // Tells the call server which local port to send DATA to.
                    packet.DataPort = (UInt16) DataPort;
                    packet.Login = Encoding.ASCII.GetBytes(SessionData.Login);
                    packet.Password = Encoding.ASCII.GetBytes(SessionData.Password);
                    // Sends the uncollected file name that ProcessConfigAck last stored for this
                    // address.
                    packet.UncollectedFile = SerializationHelper.SerializeUncollectedFileName(RuntimeDao.GetUncollectedFileName(SessionData.IpAddress));

                    Log.Info(string.Format("Sending CONFIG packet to call server: {0}", packet));

                    // The CONFIG packet is serialized, then passed through EncryptDecrypt before
                    // sending.
                    Byte[] outPacket = EncryptionHelper.EncryptDecrypt(SerializationHelper.Serialize(packet));

                    _configSocket.SendTo(outPacket, outPacket.Length, SocketFlags.None, csEndpoint);

                    EndPoint recvEndPoint = new IPEndPoint(IPAddress.Any, 0);

                    var tempBuffer = new Byte[DbaConstants.MaxPacketDataSize];

                    try
                    {
                        ReceiveFrom(_configSocket, tempBuffer, ref recvEndPoint, DbaConstants.ConfigAckDefaultTimeoutMs);
                    }
                    catch (SocketException e)
                    {
                        // ReceiveFrom reports its own timeout as SocketError.TimedOut; both cases
                        // become DbaConnectionException so the retry loop catches them.
                        if (e.ErrorCode == ((Int32) SocketError.TimedOut))
                        {
                            throw new DbaConnectionException("No reply from server to CONFIG packet", e);
                        }
                        throw new DbaConnectionException("Unknown socket error while sending CONFIG to server");
                    }

                    // Only the sender's address is compared, not its port.
                    if (!IsFromCallServer(recvEndPoint, csAddress))
                    {
                        throw new DbaConnectionException(string.Format("Reply to CONFIG received from unexpected address {0}", recvEndPoint));
                    }

                    var configAckPacket = new DBAConfigAckPacket();
                    SerializationHelper.Deserialize(ref configAckPacket, tempBuffer);
                    ProcessConfigAck(configAckPacket);

                    Log.Info("Connection established");

                    // A fresh connection restarts sequence checking: with last = 0, a packet
                    // numbered 1 or higher is accepted and a packet numbered 0 is rejected.
                    _lastSequenceNumber = 0;
                    ChangeConnectionState(SessionState.Connected);
                    break;
                }
                catch (DbaConnectionException e)
                {
                    if (attemptCounter < 3)
                    {
                        Log.Error(string.Format("Failed to establish connection to CS (attempt {0}): ", attemptCounter));

                        attemptCounter++;
                    }
                    else
                    {
                        ChangeConnectionState(SessionState.Disconnected);
                        throw;
                    }

                }
            }
        }

        /// <summary>
        /// Calls SessionEventListener without a null check, so a listener is set before the session
        /// starts.
        /// </summary>
        private void ChangeConnectionState(SessionState newState)
        {
            SessionRuntimeData.Status = newState;
            SessionEventListener.OnConnectionStateChange(this);
        }

        /// <summary>
        /// Rejects any reply type other than ConfigAck. It then joins the reported address from two
        /// parts as addr1 | (addr2 &lt;&lt; 16); for example, 0x0A00 and 0x0001 give 0x00010A00.
        /// Zero, or a value whose network-to-host conversion is 1, accepts the connection. A value
        /// of -1 throws a login error. Any other value is taken as another DBA instance's address:
        /// this host's addresses are logged and an exception is thrown.
        /// </summary>
        private void ProcessConfigAck(DBAConfigAckPacket packet)
        {
            Log.Info(string.Format("CONFIG_ACK received from call server: {0}", packet));

            if (packet.Type != (ushort) PacketType.ConfigAck)
            {
                throw new DbaConnectionException("Wrong reply to CONFIG received " + packet);
            }

            Int64 addr1 = packet.NAddr1;
            Int64 addr2 = packet.NAddr2;

            Int64 nAddress = addr1 | (addr2 << 16);
            if ((nAddress == 0) || (IPAddress.NetworkToHostOrder(nAddress) == 1))
            {
                // The uncollected file name is stored when the reply has the CDR bit with a type
                // other than None, or has the TRF bit; a reply with neither only logs a warning,
                // and the connection still succeeds.
                if (((packet.DataType != (ushort) DataType.None) && ((packet.DataType & (ushort) DataType.Cdr) == (ushort) DataType.Cdr))
                    || ((packet.DataType & (ushort) DataType.Trf) == (ushort) DataType.Trf))
                {
                    RuntimeDao.SetUncollectedFileName(SessionData.IpAddress, SerializationHelper.DeserializeUncollectedFileName(packet.UncollectedFile));
                }
                else
                {
                    Log.Warn("Call server is not configured to send either CDR or TRF data");
                }
            }
            else if (nAddress == -1)
            {
                throw new DbaConnectionException("Authentication error, incorrect login or password");
            }
            else
            {
                String callServerIpAddress = GeneralHelper.GetIpAddressString(addr1, addr2);

                List<string> ipAddressList = HostIpAddress(); 
                            
                foreach (string hostIpAddress in ipAddressList)
                {
                    // The LocalIpAddress hint is logged only when the reported address equals one
                    // of this host's addresses and the configured local address is 0.0.0.0.
                    if (hostIpAddress.Equals(callServerIpAddress) && "0.0.0.0".Equals(DbaConfiguration.Instance.LocalIpAddress.ToString()))
                    {
                        Log.Warn("Please change LocalIpAddress option refer to \"DBA Configuration Guide\"");
                    }
                    Log.Warn(string.Format("IP addresses of DBA host are the following: {0} ", hostIpAddress));
                }
                throw new DbaConnectionException(string.Format("Call server is connected to another instance of DBA toolkit: {0}", callServerIpAddress));
            }
        }

        /// <summary>
        /// Resolves this host's name and keeps, as strings, the addresses
        /// GeneralHelper.ValidateIpAddress accepts, so they can be compared with the reported
        /// address.
        /// </summary>
        private static List<string> HostIpAddress()
        {
            List<string> hostIpAddressList = new List<string>();

            var hostIpAddresses = Dns.GetHostEntry(Dns.GetHostName()).AddressList;

            foreach (var hostIpAddress in hostIpAddresses)
            {
                if (GeneralHelper.ValidateIpAddress(hostIpAddress.ToString()))
                {
                    hostIpAddressList.Add(hostIpAddress.ToString());
                }
            }
            return hostIpAddressList;
        }

        /// <summary>
        /// Checks both rules and logs each failure. A number at or below the last accepted one is
        /// rejected as a repeat, except 1 right after MaxSeqNum: with last = MaxSeqNum, packet 1
        /// passes as the wrap-around, while with last = 5, packet 5 fails.
        /// </summary>
        private Boolean CheckIncomingData(DBADataPacket packet)
        {
            Boolean result = true;

            if (packet.Type != (ushort) PacketType.Data)
            {
                Log.Error(string.Format("Unknown packet received instead of DATA: {0}", packet));
                result = false;
            }

            if (packet.SequenceNumber <= _lastSequenceNumber)
            {
                if (packet.SequenceNumber != 1 || _lastSequenceNumber != DbaConstants.MaxSeqNum)
                {
                    Log.Warn(string.Format("Data packet has incorrect sequence number, packet({0}) local({1})",
                             packet.SequenceNumber, _lastSequenceNumber)); 
                    result = false;
                }
            }

            return result;
        }

        private Boolean ProcessPingAck(DBADataPacket packet)
        {
            return packet.Type == (ushort) PacketType.PingAck;
        }

        /// <summary>
        /// Waits at most timeoutMs for a datagram. Mono restarts a receive that a signal interrupts
        /// with its whole timeout, so under load ReceiveTimeout alone may never expire; Poll keeps
        /// to the time and reports it as SocketError.TimedOut.
        /// </summary>
        private static void ReceiveFrom(Socket socket, Byte[] buffer, ref EndPoint endPoint, Int32 timeoutMs)
        {
            socket.ReceiveTimeout = timeoutMs;
            // Poll takes microseconds, hence timeoutMs * 1000; a 3000 ms timeout polls for
            // 3,000,000 µs.
            if (!socket.Poll(timeoutMs * 1000, SelectMode.SelectRead))
            {
                throw new SocketException((Int32) SocketError.TimedOut);
            }
            socket.ReceiveFrom(buffer, ref endPoint);
        }

        /// <summary>
        /// A sender endpoint that is not an IPEndPoint counts as foreign.
        /// </summary>
        private static Boolean IsFromCallServer(EndPoint senderEndPoint, IPAddress csAddress)
        {
            var senderIpEndPoint = senderEndPoint as IPEndPoint;
            return senderIpEndPoint != null && senderIpEndPoint.Address.Equals(csAddress);
        }

        /// <summary>
        /// Each pass of the outer loop receives until a timeout, then pings. Non-timeout socket
        /// errors are logged and retried up to MaxErrorsInDataCollection times per pass, and the
        /// next one fails the session; the counter restarts after each ping. Datagrams from other
        /// addresses are ignored, and rejected packets get no ack.
        /// </summary>
        private void ListenForData()
        {
            Log.Info("Start listening for data from call server");

            var csAddress = IPAddress.Parse(SessionData.IpAddress);

            while (IsRunning)
            {
                EndPoint recvEndPoint = new IPEndPoint(IPAddress.Any, 0);
                Boolean needPing = false;

                Int32 count = 0;

                while (IsRunning)
                {
                    try
                    {
                        ReceiveFrom(_dataSocket, _tempDataBuffer, ref recvEndPoint, DbaConstants.DataDefaultTimeoutMs);
                    }
                    catch (SocketException e)
                    {
                        if (e.ErrorCode == ((Int32)SocketError.TimedOut))
                        {
                            needPing = true;
                            break;
                        }

                        if (count < DbaConstants.MaxErrorsInDataCollection)
                        {
                            Log.ErrorException("Unknown socket error during data receive: ", e);
                            count += 1;
                            continue;
                        }

                        throw new DbaConnectionException("Unknown socket error during data receive: ", e);
                    }

                    if (!IsFromCallServer(recvEndPoint, csAddress))
                    {
                        Log.Warn(string.Format("Ignoring DATA received from unexpected address {0}", recvEndPoint));
                        continue;
                    }

                    var incomingPacket = new DBADataPacket();
                    // Incoming DATA goes through EncryptDecrypt before it is deserialized.
                    SerializationHelper.Deserialize(ref incomingPacket, EncryptionHelper.EncryptDecrypt(_tempDataBuffer));

                    Log.Debug(string.Format("Processing DATA: {0}", incomingPacket));
                    Log.Debug(string.Format("Recieved DATA from CS before last sequence number check: {0}",
                                            Encoding.ASCII.GetString(incomingPacket.Data.ToArray())));

                    if (CheckIncomingData(incomingPacket))
                    {
                        _lastSequenceNumber = incomingPacket.SequenceNumber;
                        Log.Debug("Last sequence number: " + _lastSequenceNumber );
                    
                        try
                        {
                            // The mutex is released in finally, so a failed write does not leave
                            // other users of FileLockMutex blocked; the exception still ends the
                            // session through Run.
                            FileLockMutex.WaitOne();
                            DataWriter.WriteData(SessionData, incomingPacket);
                            switch (incomingPacket.DataType)
                            {
                                case (ushort) DataType.Cdr:
                                    // Receive times are stored as formatted local-time strings and
                                    // saved by Run when the session ends; other data types update
                                    // neither time.
                                    SessionRuntimeData.LastReceivedCdrTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                    break;

                                case (ushort) DataType.Trf:
                                    SessionRuntimeData.LastReceivedTrfTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                                    break;
                                default: break;
                            }
                        }
                        finally{
                            FileLockMutex.ReleaseMutex(); 
                        }
                        

                        // The ack reuses the received packet, so its sequence number and data go
                        // back with only the type changed, sent to the endpoint the DATA came
                        // from.
                        incomingPacket.Type = (UInt16) PacketType.DataAck;
                        
                        Byte[] outPacket = SerializationHelper.Serialize(incomingPacket);

                        _dataSocket.SendTo(outPacket, outPacket.Length, SocketFlags.None, recvEndPoint);
                    }
                }

                // needPing stays false when the inner loop ended because IsRunning went false, so
                // a stopping session does not ping.
                if (needPing && IsRunning)
                {
                    Log.Info("Data receive timeout, starting ping");
                    Ping();
                }
            }
        }
        
        /// <summary>
        /// Sends PING from the config socket to the server's config port up to MaxPingAttempts
        /// times, waiting PingAckDefaultTimeoutMs for each reply. A timeout, a reply from another
        /// address and a reply of another type each use up an attempt. Without a PING_ACK the state
        /// goes to Disconnected and EstablishConnection runs; if that also fails, its exception
        /// leaves ListenForData and ends the session.
        /// </summary>
        private void Ping()
        {
            EndPoint recvEndPoint = new IPEndPoint(IPAddress.Any, 0);
            var csAddress = IPAddress.Parse(SessionData.IpAddress);
            EndPoint csEndpoint = new IPEndPoint(csAddress, DbaConstants.M1ConfigPort);

            var pingPacket = new DBADataPacket();
            pingPacket.Type = (UInt16) PacketType.Ping;
            
            // Serialized once and resent unchanged on each attempt.
            Byte[] outPacket = EncryptionHelper.EncryptDecrypt(SerializationHelper.Serialize(pingPacket));

            Boolean done = false;
            for (int i = 0; i < DbaConstants.MaxPingAttempts && IsRunning; i++)
            {
                Log.Info("Ping attempt " + i);

                _configSocket.SendTo(outPacket, outPacket.Length, SocketFlags.None, csEndpoint);

                var tempBuffer = new Byte[DbaConstants.MaxPacketDataSize];

                try
                {
                    ReceiveFrom(_configSocket, tempBuffer, ref recvEndPoint, DbaConstants.PingAckDefaultTimeoutMs);
                }
                catch (SocketException e)
                {
                    if (e.ErrorCode == ((Int32)SocketError.TimedOut))
                    {
                        continue;
                    }
                    throw new DbaConnectionException("Unknown socket error during PING_ACK receive", e);
                }

                if (!IsFromCallServer(recvEndPoint, csAddress))
                {
                    Log.Warn(string.Format("Ignoring PING_ACK received from unexpected address {0}", recvEndPoint));
                    continue;
                }

                var incomingPacket = new DBADataPacket();
                SerializationHelper.Deserialize(ref incomingPacket, tempBuffer);
                
                if (ProcessPingAck(incomingPacket))
                {
                    done = true;
                    break;
                }
            }

            // A session stopped during the attempts neither logs a result nor reconnects.
            if (IsRunning)
            {
                if (done)
                {
                    Log.Info("Ping succeded, connection is restored");
                }
                else
                {
                    Log.Warn("Ping failed, trying to reestablish connection");

                    ChangeConnectionState(SessionState.Disconnected);
                    
                    EstablishConnection();
                }
            }
        }
        
        #endregion

        #region Overrides of Object

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.Append("SessionData: " + SessionData + "\n");
            result.Append("Configuration port: " + ConfigPort + "\n");
            result.Append("Data port: " + DataPort + "\n");
            result.Append("Running: " + IsRunning + "\n");

            return result.ToString();
        }

        #endregion
    }
}
