// Stand-in for the Communication.ReaderCheck.ReaderChecker class of the microsensys.DevTools library, which can't be had.
// The RFID reader is a device: this plain stand-in sends a reader-ID request over the connection it is given and
// reports what came back. It does not speak the readers' own protocols.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using microsensys.DevTools.Communication.ReaderCheck.Parameters;
using microsensys.DevTools.Converter;

namespace microsensys.DevTools.Communication.ReaderCheck
{
    /// <summary>
    /// Looks for a reader on one connection. Each check runs on its own background thread and
    /// raises its events there.
    /// </summary>
    public class ReaderChecker : IDisposable
    {
        public delegate void StatusEventHandler(StatusEventArgs _status);
        public delegate void ResultChangedEventHandler(ResultInfo _result);

        /// <summary>
        /// CHECKING after each unanswered attempt, FAILED after the last.
        /// </summary>
        public event StatusEventHandler StatusChanged;
        /// <summary>
        /// A reader answered.
        /// </summary>
        public event ResultChangedEventHandler ResultChanged;

        private const int MAX_ATTEMPTS = 10;
        private const byte CMD_READER_ID = 1;
        private const byte CMD_HW_INFO = 2;
        /// <summary>
        /// The protocol codes that AUTO (protocol 0xFF) asks with, one an attempt.
        /// </summary>
        private static readonly short[] AUTO_PROTOCOLS = { 3, 2, 4, 4098, 4097 };

        private volatile CheckRun m_Run;

        /// <summary>
        /// Unanswered attempts of the running check.
        /// </summary>
        public int NoAnswerCounter
        {
            get
            {
                CheckRun run = m_Run;
                return run == null ? 0 : run.NoAnswerCounter;
            }
        }

        public void StartCheckingSER(short _protocol, short _frequency, string _portName, bool _isBluetooth)
        {
            Start(_protocol, _portName, (run, protocol) =>
                Ask(run, new SerialConnection(_portName, protocol), protocol, _frequency, (short)(_isBluetooth ? 2 : 0), null));
        }

        /// <summary>
        /// The reader is a USB serial port: each attempt tries every serial port.
        /// </summary>
        public void StartCheckingUSB(short _protocol, short _frequency)
        {
            Start(_protocol, "USB", (run, protocol) => AskUsb(run, protocol, _frequency, null));
        }

        /// <summary>
        /// Over the serial port of that name, or over USB when the name is null.
        /// </summary>
        public void StartCheckingPCan(short _protocol, short _frequency, string _portName, uint _remotePCanAddr)
        {
            if (_portName == null)
            {
                Start(_protocol, "USB", (run, protocol) => AskUsb(run, protocol, _frequency, _remotePCanAddr));
            }
            else
            {
                Start(_protocol, _portName, (run, protocol) =>
                    Ask(run, new SerialConnection(_portName, protocol), protocol, _frequency, 0, _remotePCanAddr));
            }
        }

        public void StartCheckingUDP(short _protocol, short _frequency, IPEndPoint _local, IPEndPoint _remote, uint _remotePCanAddr)
        {
            Start(_protocol, "UDP " + _remote, (run, protocol) =>
                Ask(run, new UdpConnection(_local, _remote), protocol, _frequency, 4, _remotePCanAddr));
        }

        public void StartCheckingTCP(short _protocol, short _frequency, string _localIp, IPEndPoint _remote, uint _remotePCanAddr)
        {
            Start(_protocol, "TCP " + _remote, (run, protocol) =>
                Ask(run, new TcpConnection(_localIp, _remote), protocol, _frequency, 4, _remotePCanAddr));
        }

        /// <summary>
        /// No I2C adapter is supported: every attempt is unanswered.
        /// </summary>
        public void StartCheckingI2C(short _protocol, short _frequency, byte _address)
        {
            Start(_protocol, "I2C address " + HEXString.FromByte(_address), (run, protocol) => null);
        }

        /// <summary>
        /// Stops the running check. It raises nothing more. Does not wait for its thread.
        /// </summary>
        public void Cancel()
        {
            CheckRun run = m_Run;
            if (run != null) run.Cancelled = true;
        }

        public void Dispose()
        {
            Cancel();
        }

        #region check

        private class CheckRun
        {
            public volatile bool Cancelled;
            public volatile int NoAnswerCounter;
        }

        private void Start(short _protocol, string _where, Func<CheckRun, short, ResultInfo> _attempt)
        {
            Cancel();
            CheckRun run = new CheckRun();
            m_Run = run;

            Thread thread = new Thread(() => Run(run, _protocol, _where, _attempt));
            thread.IsBackground = true;
            thread.Start();
        }

        private void Run(CheckRun _run, short _protocol, string _where, Func<CheckRun, short, ResultInfo> _attempt)
        {
            for (int attempt = 0; attempt < MAX_ATTEMPTS; attempt++)
            {
                short protocol = _protocol == 0xFF ? AUTO_PROTOCOLS[attempt % AUTO_PROTOCOLS.Length] : _protocol;
                ResultInfo result = null;
                try
                {
                    result = _attempt(_run, protocol);
                }
                catch (Exception e)
                {
                    Tracer.WriteLine("Reader check on " + _where + ": " + e.Message);
                }

                if (_run.Cancelled) return;
                if (result != null)
                {
                    if (ResultChanged != null) ResultChanged(result);
                    return;
                }
                _run.NoAnswerCounter++;
                RaiseStatus(_run, CheckStatus.CHECKING, "No answer received");
            }
            RaiseStatus(_run, CheckStatus.FAILED, "No reader answered on " + _where);
        }

        private void RaiseStatus(CheckRun _run, CheckStatus _status, string _text)
        {
            if (!_run.Cancelled && StatusChanged != null)
                StatusChanged(new StatusEventArgs(_status, _text));
        }

        private static ResultInfo AskUsb(CheckRun _run, short _protocol, short _frequency, uint? _remotePCanAddr)
        {
            foreach (string portName in SerialPort.GetPortNames())
            {
                if (_run.Cancelled) return null;
                try
                {
                    ResultInfo result = Ask(_run, new SerialConnection(portName, _protocol), _protocol, _frequency, 4, _remotePCanAddr);
                    if (result != null) return result;
                }
                catch (Exception e)
                {
                    Tracer.WriteLine("Reader check on " + portName + ": " + e.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Asks for the reader ID over the opened connection, then, with an answer of four bytes
        /// or more, for the HW info, and closes it. Null without such an answer.
        /// </summary>
        private static ResultInfo Ask(CheckRun _run, Connection _connection, short _protocol, short _frequency, short _portType, uint? _remotePCanAddr)
        {
            using (_connection)
            {
                byte[] readerId = _connection.Exchange(_run, Request(CMD_READER_ID, _protocol, _remotePCanAddr));
                if (readerId == null || readerId.Length < 4) return null;

                ResultInfo result = new ResultInfo();
                result.ReaderID = (uint)(readerId[0] << 24 | readerId[1] << 16 | readerId[2] << 8 | readerId[3]);
                result.ReaderIdAnswerBytes = readerId;
                result.GetHWInfoAnswerBytes = _connection.Exchange(_run, Request(CMD_HW_INFO, _protocol, _remotePCanAddr));
                result.Protocol = _protocol;
                result.Frequency = _frequency;
                result.Baudrate = _connection.Baudrate;
                result.PortType = _portType;
                return result;
            }
        }

        /// <summary>
        /// The command byte, the protocol code high byte first and, where given, the remote PCan
        /// address high byte first.
        /// </summary>
        private static byte[] Request(byte _command, short _protocol, uint? _remotePCanAddr)
        {
            List<byte> request = new List<byte> { _command, (byte)(_protocol >> 8), (byte)_protocol };
            if (_remotePCanAddr.HasValue)
            {
                uint address = _remotePCanAddr.Value;
                request.AddRange(new byte[] { (byte)(address >> 24), (byte)(address >> 16), (byte)(address >> 8), (byte)address });
            }
            return request.ToArray();
        }

        #endregion

        #region connections

        /// <summary>
        /// A connection to the reader, opened by its ctor.
        /// </summary>
        private abstract class Connection : IDisposable
        {
            public virtual uint Baudrate { get { return 0; } }
            protected abstract void Write(byte[] _data);
            /// <summary>
            /// The bytes that have arrived, empty when none.
            /// </summary>
            protected abstract byte[] ReadAvailable();
            public abstract void Dispose();

            /// <summary>
            /// Sends the request and waits up to a second for the answer to start, then until 50 ms
            /// pass without more. Null without an answer.
            /// </summary>
            public byte[] Exchange(CheckRun _run, byte[] _request)
            {
                Write(_request);

                List<byte> answer = new List<byte>();
                DateTime deadline = DateTime.UtcNow.AddSeconds(1);
                while (DateTime.UtcNow < deadline && !_run.Cancelled)
                {
                    byte[] part = ReadAvailable();
                    if (part.Length > 0)
                    {
                        answer.AddRange(part);
                        deadline = DateTime.UtcNow.AddMilliseconds(50);
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                }
                return answer.Count > 0 ? answer.ToArray() : null;
            }
        }

        /// <summary>
        /// Serial and Bluetooth ports: 115200 baud for protocol 4098, 57600 for the others.
        /// </summary>
        private class SerialConnection : Connection
        {
            private readonly SerialPort m_Port;

            public SerialConnection(string _portName, short _protocol)
            {
                m_Port = new SerialPort(_portName, _protocol == 4098 ? 115200 : 57600);
                m_Port.Open();
            }

            public override uint Baudrate { get { return (uint)m_Port.BaudRate; } }
            protected override void Write(byte[] _data) { m_Port.Write(_data, 0, _data.Length); }

            protected override byte[] ReadAvailable()
            {
                byte[] data = new byte[m_Port.BytesToRead];
                if (data.Length > 0) Array.Resize(ref data, m_Port.Read(data, 0, data.Length));
                return data;
            }

            public override void Dispose() { m_Port.Dispose(); }
        }

        private class UdpConnection : Connection
        {
            private readonly UdpClient m_Client;
            private readonly IPEndPoint m_Remote;

            public UdpConnection(IPEndPoint _local, IPEndPoint _remote)
            {
                m_Client = new UdpClient(_local);
                m_Remote = _remote;
            }

            protected override void Write(byte[] _data) { m_Client.Send(_data, _data.Length, m_Remote); }

            protected override byte[] ReadAvailable()
            {
                IPEndPoint sender = null;
                return m_Client.Available > 0 ? m_Client.Receive(ref sender) : new byte[0];
            }

            public override void Dispose() { m_Client.Close(); }
        }

        private class TcpConnection : Connection
        {
            private readonly TcpClient m_Client;

            /// <summary>
            /// Connects from the local address within a second, or closes and throws.
            /// </summary>
            public TcpConnection(string _localIp, IPEndPoint _remote)
            {
                m_Client = new TcpClient(new IPEndPoint(IPAddress.Parse(_localIp), 0));
                try
                {
                    if (!m_Client.ConnectAsync(_remote.Address, _remote.Port).Wait(1000))
                        throw new TimeoutException("No connection to " + _remote);
                }
                catch
                {
                    m_Client.Close();
                    throw;
                }
            }

            protected override void Write(byte[] _data) { m_Client.GetStream().Write(_data, 0, _data.Length); }

            protected override byte[] ReadAvailable()
            {
                byte[] data = new byte[m_Client.Available];
                if (data.Length > 0) Array.Resize(ref data, m_Client.GetStream().Read(data, 0, data.Length));
                return data;
            }

            public override void Dispose() { m_Client.Close(); }
        }

        #endregion
    }
}
