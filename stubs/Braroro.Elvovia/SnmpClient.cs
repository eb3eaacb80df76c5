// Stand-in for the maker's framework (Braroro.Elvovia.TC.Libs.Abstractions.Lextm.SharpSnmpLib.SnmpClient and
// SnmpClient.Lextm.SharpSnmpNet), which no registry serves: a request builder over the SNMP library's Messenger.
using System;
using System.Collections.Generic;
using System.Net;
using Braroro.Elvovia.TC.Libs.Abstractions.Lextm.SharpSnmpLib.SnmpClient;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Lextm.SharpSnmpLib.SnmpClient
{
    public enum PduTypesLextm
    {
        Get,
        Set,
        GetNext,
        GET = Get,
        SET = Set,
    }

    public interface ISnmpClientLextmConfiguration
    {
        string Host { get; }

        int Port { get; }

        string Community { get; }

        global::Lextm.SharpSnmpLib.VersionCode Version { get; }

        /// <summary>Requests sent again when no answer comes.</summary>
        int Retry { get; }

        /// <summary>Milliseconds to wait for an answer.</summary>
        int Timeout { get; }

        int MaxRepetitions { get; }
    }

    public class SnmpClientLextmConfiguration : ISnmpClientLextmConfiguration
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public string Community { get; set; }

        public global::Lextm.SharpSnmpLib.VersionCode Version { get; set; }

        public int Retry { get; set; }

        public int Timeout { get; set; }

        public int MaxRepetitions { get; set; }
    }

    /// <summary>Builds one request (CreateRequest/CreatePdu start it, AddVariable adds to it) and sends it.</summary>
    public interface ISnmpClientLextm
    {
        ISnmpClientLextm CreateRequest();

        ISnmpClientLextm CreatePdu(PduTypesLextm type);

        ISnmpClientLextm AddVariable(string oid);

        ISnmpClientLextm AddVariable(string oid, object value);

        /// <summary>The values under the OIDs asked for and under each OID less its last arc; null when no answer.</summary>
        Dictionary<string, dynamic> Get();

        Dictionary<string, dynamic> GetNext();

        /// <summary>True when the agent took the values, false when it answered an error, null when it did not answer.</summary>
        bool? Set();

        string GetHost();

        int GetPort();

        string GetCommunity();

        int GetTimeout();
    }
}

namespace SnmpClient.Lextm.SharpSnmpNet
{
    public class SnmpClientLextm : ISnmpClientLextm
    {
        private readonly ISnmpClientLextmConfiguration config;
        private readonly List<Variable> variables = new List<Variable>();

        public SnmpClientLextm(ISnmpClientLextmConfiguration config)
        {
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public ISnmpClientLextm CreateRequest()
        {
            variables.Clear();
            return this;
        }

        public ISnmpClientLextm CreatePdu(PduTypesLextm type) => CreateRequest();

        public ISnmpClientLextm AddVariable(string oid) => AddVariable(oid, null);

        public ISnmpClientLextm AddVariable(string oid, object value)
        {
            var id = new ObjectIdentifier(oid);
            variables.Add(value == null ? new Variable(id) : new Variable(id, ToData(value)));
            return this;
        }

        public virtual Dictionary<string, dynamic> Get() => Read(Messenger.Get);

        public virtual Dictionary<string, dynamic> GetNext() => Read(Messenger.GetNext);

        public virtual bool? Set()
        {
            try
            {
                return Send(Messenger.Set) == null ? null : true;
            }
            catch (ErrorException)
            {
                return false;
            }
        }

        public string GetHost() => config.Host;

        public int GetPort() => config.Port;

        public string GetCommunity() => config.Community;

        public int GetTimeout() => config.Timeout;

        private Dictionary<string, dynamic> Read(Func<VersionCode, IPEndPoint, OctetString, IList<Variable>, int, IList<Variable>> request)
        {
            IList<Variable> answer;
            try
            {
                answer = Send(request);
            }
            catch (ErrorException)
            {
                return null;
            }
            if (answer == null) return null;

            var values = new Dictionary<string, dynamic>();
            foreach (var variable in answer)
            {
                var oid = variable.Id.ToString();
                values[oid] = values[oid.Substring(0, Math.Max(0, oid.LastIndexOf('.')))] = FromData(variable.Data);
            }
            return values;
        }

        private IList<Variable> Send(Func<VersionCode, IPEndPoint, OctetString, IList<Variable>, int, IList<Variable>> request)
        {
            var endpoint = new IPEndPoint(IPAddress.Parse(config.Host), config.Port);
            IList<Variable> answer = null;
            for (var attempt = 0; answer == null && attempt <= config.Retry; attempt++)
            {
                answer = request(config.Version, endpoint, new OctetString(config.Community ?? string.Empty), variables, config.Timeout);
            }
            return answer;
        }

        private static ISnmpData ToData(object value) => value switch
        {
            int number => new Integer32(number),
            uint ticks => new TimeTicks(ticks),
            byte[] bytes => new OctetString(bytes),
            _ => new OctetString(value.ToString()),
        };

        private static object FromData(ISnmpData data) => data switch
        {
            Integer32 number => number.ToInt32(),
            OctetString text => text.ToString(),
            TimeTicks ticks => (int)ticks.ToUInt32(),
            _ => data?.ToString(),
        };
    }
}
