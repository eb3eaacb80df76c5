/*
 * Checks two things of a built host. The hosted services it registers must be the six task types
 * in one fixed order. The REST client's PostAlarmAsync must POST an asset's alarms as JSON to the
 * endpoint set in the settings, which here is an HttpListener on a free loopback port.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Rest;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tests
{
    public class ServiceStartTests
    {
        [Fact]
        public void TheHostStartsEveryTaskOfTheFactory()
        {
            using var service = new ServiceHarness().Start();

            // Resolves every registered IHostedService, so the assertion fixes their order as well
            // as their set.
            var tasks = service.Host.Services.GetServices<IHostedService>().Select(s => s.GetType()).ToList();

            Assert.Equal(new[] { typeof(DiagnosticTask), typeof(AlarmTask), typeof(CollectDataFromTssTask),
                typeof(AssetsAlignmentTask), typeof(ConfiguratorTask), typeof(CommandTask) }, tasks);
        }

        [Fact]
        public async Task PostAlarmAsyncPostsTheAlarmsOfTheAssetToTheConfiguredEndpoint()
        {
            using var listener = new HttpListener();
            // Binding a TcpListener to port 0 gets a free port from the system. It is stopped at
            // once so that HttpListener can take the port.
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/alarms/");
            listener.Start();
            // This host is never started: the client is resolved from the built host's container
            // and called directly.
            using var service = new ServiceHarness($"--OmniaServerRestClientConfig:OmniaRestEndpoint=http://127.0.0.1:{port}/alarms/");
            var client = service.Host.Services.GetRequiredService<IOmniaServerRestClient>();
            var alarm = new Alarm { Uid = "alarm-1", AssociatedAsset = "unit-1", Code = "DIAGNOSTIC" };

            var post = client.PostAlarmAsync("unit-1", AssetType.NTCIP1209DetectionUnit, new() { alarm });
            var context = await listener.GetContextAsync();
            var body = JObject.Parse(await new System.IO.StreamReader(context.Request.InputStream).ReadToEndAsync());
            // Closing the response lets the pending post complete. Awaiting it afterwards surfaces
            // any error it raised.
            context.Response.Close();
            await post;

            Assert.Equal("POST", context.Request.HttpMethod);
            Assert.Equal("unit-1", (string)body["Asset"]);
            Assert.Equal("alarm-1", (string)body["Alarms"][0]["Uid"]);
            Assert.Equal("DIAGNOSTIC", (string)body["Alarms"][0]["Code"]);
        }
    }
}
