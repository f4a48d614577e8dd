// Stand-in for DotRas (Windows dial-up networking, not served by any registry and Windows-only):
// only the members the RAS terminal controller calls. Phone books and connections live in memory;
// a dial completes as connected and a hang-up disconnects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

namespace DotRas
{
    public enum RasPhoneBookType { User, AllUsers }
    public enum RasConnectionState { Connected, Disconnected }
    public enum RasNetworkProtocols { None = 0, IP = 1 }
    public enum RasEncryptionType { None, Require, RequireMax, Optional }
    public enum RasFramingProtocol { None, Ppp }

    [Flags]
    public enum RasEntryOptions { None = 0, IPHeaderCompression = 1, RemoteDefaultGateway = 2, ModemLights = 4, SoftwareCompression = 8 }

    [Flags]
    public enum RasEntryExtendedOptions { None = 0, SecureFileAndPrint = 1, SecureClientForMSNet = 2, DoNotNegotiateMultilink = 4, Internet = 8, DisableNbtOverIP = 16 }

    public class RasDevice
    {
        public string Name { get; private set; }
        public string DeviceType { get; private set; }

        /// <summary>
        /// Builds a device for any name without looking it up, unlike DotRas, which searches the
        /// devices installed.
        /// </summary>
        public static RasDevice GetDeviceByName(string name, string deviceType)
        {
            return new RasDevice { Name = name, DeviceType = deviceType };
        }
    }

    public class RasEntry
    {
        public string Name { get; private set; }
        public string PhoneNumber { get; private set; }
        public RasDevice Device { get; private set; }
        public RasNetworkProtocols NetworkProtocols { get; set; }
        public RasEncryptionType EncryptionType { get; set; }
        public RasFramingProtocol FramingProtocol { get; set; }
        public int IdleDisconnectSeconds { get; set; }
        public RasEntryOptions Options { get; set; }
        public RasEntryExtendedOptions ExtendedOptions { get; set; }
        public int RedialCount { get; set; }
        public int RedialPause { get; set; }

        public static RasEntry CreateDialUpEntry(string name, string phoneNumber, RasDevice device)
        {
            return new RasEntry { Name = name, PhoneNumber = phoneNumber, Device = device };
        }
    }

    public class RasEntryCollection
    {
        private readonly Dictionary<string, RasEntry> _entries;

        internal RasEntryCollection(Dictionary<string, RasEntry> entries)
        {
            _entries = entries;
        }

        public bool Contains(string name) { lock (_entries) return _entries.ContainsKey(name); }
        public bool Remove(string name) { lock (_entries) return _entries.Remove(name); }
        public void Add(RasEntry entry) { lock (_entries) _entries.Add(entry.Name, entry); }
    }

    public class RasPhoneBook : IDisposable
    {
        /// <summary>
        /// One static store serves every phone book instance, so User and AllUsers share entries,
        /// unlike DotRas, where each is its own file.
        /// </summary>
        private static readonly Dictionary<string, RasEntry> AllEntries = new Dictionary<string, RasEntry>();

        public RasEntryCollection Entries { get; private set; }

        public void Open()
        {
            Entries = new RasEntryCollection(AllEntries);
        }

        public static string GetPhoneBookPath(RasPhoneBookType type)
        {
            // A fixed file name, where DotRas gives the full path of the phone book on disk.
            return type == RasPhoneBookType.AllUsers ? "AllUsers.pbk" : "User.pbk";
        }

        public void Dispose()
        {
        }
    }

    public class RasHandle
    {
        public bool IsInvalid { get; internal set; }
        public bool IsClosed { get; internal set; }
    }

    public class RasConnectionStatus
    {
        public RasConnectionState ConnectionState { get; internal set; }
    }

    public class RasLinkStatistics
    {
        public long BytesTransmitted { get; internal set; }
        public long BytesReceived { get; internal set; }
        public long FramesTransmitted { get; internal set; }
        public long FramesReceived { get; internal set; }
        public long AlignmentError { get; internal set; }
        public long BufferOverrunError { get; internal set; }
        public long CrcError { get; internal set; }
        public long FramingError { get; internal set; }
        public long HardwareOverrunError { get; internal set; }
        public long TimeoutError { get; internal set; }
    }

    public class RasConnection
    {
        private static readonly List<RasConnection> Active = new List<RasConnection>();
        private readonly RasConnectionStatus _status = new RasConnectionStatus { ConnectionState = RasConnectionState.Connected };

        public string EntryName { get; private set; }
        public string PhoneBookPath { get; private set; }
        public RasHandle Handle { get; } = new RasHandle();

        internal static void Open(string entryName, string phoneBookPath)
        {
            lock (Active) Active.Add(new RasConnection { EntryName = entryName, PhoneBookPath = phoneBookPath });
        }

        public static IList<RasConnection> GetActiveConnections()
        {
            lock (Active) return Active.ToList();
        }

        public RasConnectionStatus GetConnectionStatus()
        {
            return _status;
        }

        public RasLinkStatistics GetConnectionStatistics()
        {
            // Every counter stays zero here; DotRas reports the link's actual traffic and errors.
            return new RasLinkStatistics();
        }

        public void HangUp()
        {
            _status.ConnectionState = RasConnectionState.Disconnected;
            Handle.IsClosed = true;
            lock (Active) Active.Remove(this);
        }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public string State { get; internal set; }
        public int ErrorCode { get; internal set; }
        public string ErrorMessage { get; internal set; }
    }

    public class DialCompletedEventArgs : EventArgs
    {
        public bool Cancelled { get; internal set; }
        public bool TimedOut { get; internal set; }
        public Exception Error { get; internal set; }
        public bool Connected { get; internal set; }
    }

    public class RasDialer : IDisposable
    {
        private volatile bool _cancelled;

        public string PhoneBookPath { get; set; }
        public string EntryName { get; set; }
        public NetworkCredential Credentials { get; set; }
        public string PhoneNumber { get; set; }

        public event EventHandler<StateChangedEventArgs> StateChanged;
        public event EventHandler<DialCompletedEventArgs> DialCompleted;

        /// <summary>
        /// Completes on another thread as connected, unless cancelled first.
        /// </summary>
        public void DialAsync()
        {
            _cancelled = false;
            ThreadPool.QueueUserWorkItem(state =>
            {
                // Raised once, with "Connected", even for a cancelled dial; DotRas reports each
                // stage of the dial.
                StateChanged?.Invoke(this, new StateChangedEventArgs { State = "Connected" });
                if (!_cancelled)
                {
                    RasConnection.Open(EntryName, PhoneBookPath);
                }
                // TimedOut and Error are never set, so a dial here cannot fail.
                DialCompleted?.Invoke(this, new DialCompletedEventArgs { Cancelled = _cancelled, Connected = !_cancelled });
            });
        }

        public void DialAsyncCancel()
        {
            _cancelled = true;
        }

        public void Dispose()
        {
        }
    }
}
