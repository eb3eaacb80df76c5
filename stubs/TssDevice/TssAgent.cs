// Stands in for the NTCIP 1209 traffic sensor (detection unit): an SNMP v1 agent on 127.0.0.1
// answering Get / GetNext / Set from a JSON file of OID values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using Lextm.SharpSnmpLib;

namespace TssDevice
{
    public sealed class TssAgent : IDisposable
    {
        private const int NoSuchName = 2;
        private const int BadValue = 3;
        private readonly SortedDictionary<ObjectIdentifier, ISnmpData> _store = new SortedDictionary<ObjectIdentifier, ISnmpData>();
        private readonly Socket _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        private Thread _thread;
        private volatile bool _stopped;

        /// <summary>Loads the JSON file (OID -> number | string | {"TimeTicks": n}) and binds 127.0.0.1:port (0 = a free port).</summary>
        public TssAgent(int port, string jsonFile)
        {
            using (var json = JsonDocument.Parse(File.ReadAllText(jsonFile)))
            {
                foreach (var p in json.RootElement.EnumerateObject())
                {
                    _store[new ObjectIdentifier(p.Name)] = p.Value.ValueKind switch
                    {
                        JsonValueKind.Number => new Integer32(p.Value.GetInt32()),
                        JsonValueKind.String => new OctetString(p.Value.GetString()),
                        JsonValueKind.Object when p.Value.TryGetProperty("TimeTicks", out var t) => new TimeTicks(t.GetUInt32()),
                        _ => throw new InvalidDataException($"{jsonFile}: unsupported value for {p.Name}"),
                    };
                }
            }
            _socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
        }

        public int Port => ((IPEndPoint)_socket.LocalEndPoint).Port;

        public int Count { get { lock (_store) return _store.Count; } }

        /// <summary>The value held for an OID (null when none); setting adds or replaces it.</summary>
        public ISnmpData this[string oid]
        {
            get { lock (_store) return _store.TryGetValue(new ObjectIdentifier(oid), out var d) ? d : null; }
            set { lock (_store) _store[new ObjectIdentifier(oid)] = value; }
        }

        public void Start()
        {
            _thread = new Thread(Receive) { IsBackground = true, Name = "TssAgent" };
            _thread.Start();
        }

        public void Dispose()
        {
            _stopped = true;
            _socket.Dispose();
            _thread?.Join(1000);
        }

        private void Receive()
        {
            var buffer = new byte[65536];
            while (!_stopped)
            {
                try
                {
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    var length = _socket.ReceiveFrom(buffer, ref from);
                    SnmpMessage request;
                    try { request = SnmpMessage.Parse(buffer, length); }
                    catch (InvalidDataException) { continue; }
                    var response = Answer(request);
                    if (response != null) _socket.SendTo(response.ToBytes(), from);
                }
                catch (SocketException) when (!_stopped) { } // e.g. a peer that went away
                catch (Exception) when (_stopped) { }
            }
        }

        /// <summary>
        /// Here any community string is answered, and a Set writes any object the file holds,
        /// whatever its access; an SNMP v1 agent drops a message whose community it does not
        /// accept, and refuses a Set on an object that is read-only. A response here also never
        /// carries the tooBig error, which a real agent returns when its answer would not fit in
        /// one message.
        /// </summary>
        private SnmpMessage Answer(SnmpMessage request)
        {
            var type = request.Type;
            if (type != PduType.GetRequest && type != PduType.GetNextRequest && type != PduType.SetRequest) return null;
            var answer = new List<Variable>();
            var index = 0;
            var error = NoSuchName;
            lock (_store)
            {
                foreach (var v in request.Variables)
                {
                    ISnmpData data = null;
                    var id = v.Id;
                    if (type == PduType.GetNextRequest)
                    {
                        id = _store.Keys.FirstOrDefault(k => k.CompareTo(v.Id) > 0);
                        data = id == null ? null : _store[id];
                    }
                    else if (_store.TryGetValue(id, out data) && type == PduType.SetRequest)
                    {
                        // an SNMP v1 agent refuses a value whose type is not the object's (RFC 1157, 4.1.5: badValue)
                        error = data.GetType() == v.Data?.GetType() ? error : BadValue;
                        data = error == BadValue ? null : v.Data;
                    }
                    if (data == null)
                    {
                        index = answer.Count + 1;
                        break;
                    }
                    answer.Add(new Variable(id, data));
                }
                if (index == 0 && type == PduType.SetRequest)
                {
                    foreach (var v in answer) _store[v.Id] = v.Data;
                }
            }
            Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {type} "
                + string.Join(", ", request.Variables.Select(v => type == PduType.SetRequest ? $"{v.Id}={Printable(v.Data)}" : v.Id.ToString()))
                + (index == 0 ? " -> noError" : $" -> {(error == BadValue ? "badValue" : "noSuchName")}, index {index}"));
            return new SnmpMessage
            {
                Version = request.Version, Community = request.Community, Type = PduType.GetResponse, RequestId = request.RequestId,
                ErrorStatus = index == 0 ? 0 : error, ErrorIndex = index, Variables = index == 0 ? answer : request.Variables,
            };
        }

        /// <summary>The value for the log line: control characters as \xNN so a request stays on one line.</summary>
        private static string Printable(ISnmpData data)
            => string.Concat(data.ToString().Select(c => char.IsControl(c) ? $"\\x{(int)c:X2}" : c.ToString()));
    }
}
