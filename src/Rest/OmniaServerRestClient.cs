/*
 * Serializes an asset's alarms to JSON with Newtonsoft and posts them to the endpoint from the
 * injected config, over one HttpClient shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Rest.Model;
using Newtonsoft.Json;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Rest
{
    public class OmniaServerRestClient : IOmniaServerRestClient
    {
        /// <summary>
        /// Static, so every instance reuses one client and its connections instead of opening new
        /// sockets for each post.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();
        private readonly IOmniaServerRestClientConfig config;

        public OmniaServerRestClient(IOmniaServerRestClientConfig config)
        {
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        /// <summary>Posts the alarms of an asset as JSON to OmniaRestEndpoint; throws when the server refuses them.</summary>
        public async Task PostAlarmAsync(string asset, AssetType type, List<Alarm> alarms)
        {
            var body = JsonConvert.SerializeObject(new AlarmPost { Asset = asset, Type = type, Alarms = alarms });
            using var content = new StringContent(body, Encoding.UTF8, "application/json");
            // The static client has no BaseAddress, so OmniaRestEndpoint must be an absolute URI;
            // a relative or null endpoint makes PostAsync throw.
            using var response = await HttpClient.PostAsync(config.OmniaRestEndpoint, content);
            // Turns any status outside 2xx into an HttpRequestException once the request has
            // completed. The using declarations dispose the content and the response either way.
            response.EnsureSuccessStatusCode();
        }
    }
}
