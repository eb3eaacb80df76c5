/*
 * Wraps the SNMP base client so that Get and GetNext repeat the underlying call while it returns
 * null, up to a retry limit. The limit comes from the circuit breaker configuration, and the
 * connection configuration is passed to the base class.
 */
namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp
{
    using System;
    using System.Collections.Generic;
    using Braroro.Elvovia.TC.Libs.Abstractions.Lextm.SharpSnmpLib.SnmpClient;
    using global::SnmpClient.Lextm.SharpSnmpNet;
    using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config;

    public class SnmpClientNtcip : SnmpClientLextm, ISnmpLextmClientNtcip, ISnmpClientLextm
    {
        private readonly ICircuitBreakerConfiguration circuitConfig;

        public SnmpClientNtcip(
            ICircuitBreakerConfiguration circuitConfig,
            ISnmpClientLextmConfiguration clientConfig) : base(clientConfig)
        {
            this.circuitConfig = circuitConfig
                                 ?? throw new ArgumentNullException(nameof(circuitConfig));
        }

        public override Dictionary<string, object> Get()
        {
            var attempts = 0;
            Dictionary<string, object> val;
            do
            {
                // The loop always calls the base at least once, so a MaxNumberOfTries of 0 or 1
                // gives one attempt; with 3 and three null results, null is returned after the
                // third call. Exceptions from the base call are not caught here and end the loop.
                val = base.Get();
                attempts++;
            } while (val == null && attempts < this.circuitConfig.MaxNumberOfTries);

            return val;
        }

        public override Dictionary<string, object> GetNext()
        {
            var attempts = 0;
            Dictionary<string, object> val;
            do
            {
                // Uses the same retry rule as Get.
                val = base.GetNext();
                attempts++;
            } while (val == null && attempts < this.circuitConfig.MaxNumberOfTries);

            return val;
        }
    }
}
