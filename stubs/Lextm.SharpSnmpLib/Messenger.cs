// Stand-in written for this project, replacing the Lextm.SharpSnmpLib library that no registry here serves.
// One SNMP request over UDP, one answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>The agent answered with a non-zero error status.</summary>
    public sealed class ErrorException : Exception
    {
        private static readonly string[] Names = { "noError", "tooBig", "noSuchName", "badValue", "readOnly", "genErr" };

        public ErrorException(int errorStatus, int errorIndex, IList<Variable> variables)
            : base($"agent answered error status {(errorStatus >= 0 && errorStatus < Names.Length ? Names[errorStatus] : "unknown")} ({errorStatus}), error index {errorIndex}")
        {
            ErrorStatus = errorStatus;
            ErrorIndex = errorIndex;
            Variables = variables;
        }

        public int ErrorStatus { get; }
        public int ErrorIndex { get; }
        public IList<Variable> Variables { get; }
    }

    public static class Messenger
    {
        public static IList<Variable> Get(VersionCode version, IPEndPoint endpoint, OctetString community, IList<Variable> variables, int timeout)
            => Send(PduType.GetRequest, version, endpoint, community, variables, timeout);

        public static IList<Variable> GetNext(VersionCode version, IPEndPoint endpoint, OctetString community, IList<Variable> variables, int timeout)
            => Send(PduType.GetNextRequest, version, endpoint, community, variables, timeout);

        public static IList<Variable> Set(VersionCode version, IPEndPoint endpoint, OctetString community, IList<Variable> variables, int timeout)
            => Send(PduType.SetRequest, version, endpoint, community, variables, timeout);

        /// <summary>
        /// Sends one request and waits up to <paramref name="timeout"/> ms for the answer with the same request id.
        /// Returns its variables, null when none comes (or the endpoint refuses); throws <see cref="ErrorException"/> on an error status.
        /// </summary>
        private static IList<Variable> Send(PduType type, VersionCode version, IPEndPoint endpoint, OctetString community, IList<Variable> variables, int timeout)
        {
            var request = new SnmpMessage
            {
                Version = version, Community = community, Type = type,
                RequestId = Random.Shared.Next(1, int.MaxValue), Variables = variables,
            };
            var deadline = Environment.TickCount64 + timeout;
            var buffer = new byte[65536];
            using var socket = new Socket(endpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                socket.Connect(endpoint);
                socket.Send(request.ToBytes());
                while (true)
                {
                    var left = deadline - Environment.TickCount64;
                    if (left <= 0) return null;
                    socket.ReceiveTimeout = (int)left;
                    var length = socket.Receive(buffer);
                    SnmpMessage response;
                    try { response = SnmpMessage.Parse(buffer, length); }
                    catch (InvalidDataException) { continue; }
                    if (response.Type != PduType.GetResponse || response.RequestId != request.RequestId) continue;
                    if (response.ErrorStatus != 0) throw new ErrorException(response.ErrorStatus, response.ErrorIndex, response.Variables);
                    return response.Variables;
                }
            }
            catch (SocketException)
            {
                return null; // timed out, or refused (ICMP port unreachable)
            }
        }
    }
}
