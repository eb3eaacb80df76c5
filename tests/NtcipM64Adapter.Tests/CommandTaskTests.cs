/*
 * Runs the service with the command task enabled and drives it through command files. It covers a
 * mixed batch answered command by command from the device, a response kept in the database while
 * its queue can't be written and later sent by the recovery timer, and an image build that waits
 * on the device's build status. It also checks the rule NewResponse uses to choose a status. Unit,
 * Command and Commands are shared with the configurator tests through a static using.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Abstractions.Data;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks;
using Lextm.SharpSnmpLib;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tests
{
    public class CommandTaskTests
    {
        /// <summary>
        /// The asset every command built by Command is addressed to. A command for any other asset
        /// gets no response.
        /// </summary>
        internal const string Unit = "7d0c4f52-5a1e-4c1b-9a55-0f1e2d3c4b01";
        private const string ArmingInputs = "1.3.6.1.4.1.1206.4.2.4.1.11.0";

        internal static Command Command(string uid, CommandType type, params (string key, object value)[] parameters)
            => new Command { UId = uid, AssociatedAsset = Unit, Type = type, Parameters = parameters.Select(p => new Parameter(p.key, p.value)).ToList() };

        internal static CommandCollection Commands(params Command[] commands) => new CommandCollection { Items = commands.ToList() };

        [Fact]
        public void CommandFilesAreAnsweredFromTheDeviceCommandByCommand()
        {
            using var service = new ServiceHarness("--CommandTaskConfig:Enabled=true").Start();
            // The device is given a known value here so the arming response can be compared byte
            // for byte.
            service.Device[ArmingInputs] = new OctetString(new byte[] { 1, 0xFF });
            // This command is addressed to an asset the service does not know, so it is expected
            // to be left out of the response.
            var unknownAsset = Command("elsewhere", CommandType.TssGetImageQuality);
            unknownAsset.AssociatedAsset = "no-such-asset";
            service.Drop("CommandQueue", Commands(unknownAsset,
                Command("set", CommandType.TssSetImageQuality, ("imageQuality", 55)),
                Command("missing", CommandType.TssSetDisableDetection, ("cameraNumber", 1)),
                Command("get", CommandType.TssGetImageQuality),
                Command("configurator's", (CommandType)46),
                Command("arming", CommandType.TssGetExternalArmingInputs),
                Command("resync", CommandType.TssResynchronizeSamplingPeriod),
                Command("set date", CommandType.TssSetDateAndTime, ("globalTime", 1766000000), ("controllerStandardTimeZone", 7200), ("controllerLocalTime", 2000)),
                Command("date", CommandType.TssGetDateAndTime),
                Command("daylight saving", CommandType.TssGetDaylightSavingTimeMode),
                Command("label", CommandType.TssSetCameraNameLabel, ("cameraNumber", 1), ("cameraNameLabel", "North"))));

            service.WaitFor<CommandResponseCollection>("CommandResponseQueue", m => m.Count > 0);
            // Also waits until the command file has left the input folder before reading the
            // response queue.
            Assert.True(ServiceHarness.Until(() => Directory.GetFiles(Path.Combine(service.Queues, "CommandQueue")).Length == 0));
            var responses = service.Read<CommandResponseCollection>("CommandResponseQueue").Single().Items;

            // Three of the eleven commands get no response: "elsewhere", "missing" and
            // "configurator's". The rest keep the order they had in the file.
            Assert.Equal(new[] { "set", "get", "arming", "resync", "set date", "date", "daylight saving", "label" }, responses.Select(r => r.UId));
            Assert.All(responses, r => Assert.Equal(ResponseStatusType.Executed, r.Status));
            // "get" returns the 55 that "set" wrote just before it in the same file, so the
            // commands ran in file order.
            Assert.Equal(55, responses[1].Parameters.Single().Value);
            Assert.Equal(new byte[] { 1, 0xFF }, responses[2].Parameters.Single().Value);
            Assert.Equal(true, responses[3].Parameters.Single().Value);
            // The date comes back as one dictionary parameter holding the three values "set date"
            // wrote, keyed by their names.
            Assert.Equal(new Dictionary<string, int> { ["globalTime"] = 1766000000, ["controllerStandardTimeZone"] = 7200, ["controllerLocalTime"] = 2000 },
                responses[5].Parameters.Single().Value);
            Assert.Equal(1, responses[6].Parameters.Single().Value);
            Assert.Equal("North", service.Device["1.3.6.1.4.1.1206.4.2.4.5.2.1.2.1"].ToString());
            Assert.Equal(55, ((Integer32)service.Device["1.3.6.1.4.1.1206.4.2.4.5.7.0"]).ToInt32());
        }

        [Fact]
        public void UnsentResponsesAreStoredAndTheRecoveryTimerSendsThemOnceThenDeletesThem()
        {
            using var service = new ServiceHarness("--CommandTaskConfig:Enabled=true").Start();
            // Resolved from the host's container, so the test reads the same database the command
            // task stores unsent responses in.
            var stored = service.Host.Services.GetRequiredService<IRepository<CommandResponseDb>>();
            var outgoing = Path.Combine(service.Queues, "CommandResponseQueue");
            Directory.CreateDirectory(service.Queues);
            // A file where the response queue's folder would go stops the response from being
            // written, so it is stored instead.
            File.WriteAllText(outgoing, "a file where the queue's folder should be");
            service.Device[ArmingInputs] = new OctetString(new byte[] { 7 });
            service.Drop("CommandQueue", Commands(Command("arming", CommandType.TssGetExternalArmingInputs)));

            Assert.True(ServiceHarness.Until(() => stored.GetAll().Count() == 1), "the response was not stored");
            // Removing the blocking file lets the next recovery tick send the stored response.
            File.Delete(outgoing);
            var sent = service.WaitFor<CommandResponseCollection>("CommandResponseQueue", m => m.Count > 0);
            System.Threading.Thread.Sleep(3000); // three more recovery and store ticks

            // After several more ticks there is still just one response file and the store is
            // empty, so the recovery sent the response once and then deleted it.
            Assert.Single(service.Read<CommandResponseCollection>("CommandResponseQueue"));
            Assert.Equal(new byte[] { 7 }, sent.Single().Items.Single().Parameters.Single().Value);
            Assert.Empty(stored.GetAll());
        }

        [Fact]
        public void AnImageBuildIsStartedWithItsParametersAndWaitedForUntilTheImageIsReady()
        {
            const string BuildCommand = "1.3.6.1.4.1.1206.4.2.4.5.8.0", BuildStatus = "1.3.6.1.4.1.1206.4.2.4.5.9.0";
            using var service = new ServiceHarness("--CommandTaskConfig:Enabled=true").Start();
            service.Device[BuildStatus] = new Integer32(2); // in progress
            service.Drop("CommandQueue", Commands(Command("image", CommandType.TssSetBuildImageParameter, ("sensorZoneNumber", 2),
                ("values", new ImageData { ImageZoneNumber = 2, ImageType = 1, ImageOverlayType = 1, ImageFormat = 1, ImageQuality = 60 }))));

            // The build counts as started once the build command OID holds 1.
            Assert.True(ServiceHarness.Until(() => ((Integer32)service.Device[BuildCommand]).ToInt32() == 1), "the build was not started");
            System.Threading.Thread.Sleep(1000); // the build goes on for a while
            // Status 3 ends the wait, and that 3 is returned as the response's single parameter.
            service.Device[BuildStatus] = new Integer32(3);
            var response = service.WaitFor<CommandResponseCollection>("CommandResponseQueue", m => m.Count > 0).Single().Items.Single();

            Assert.Equal((ResponseStatusType.Executed, (object)3), (response.Status, response.Parameters.Single().Value));
            // After the build the device holds 1 at the build command OID, and 2 and 60 from the
            // command's parameters at the two other OIDs.
            Assert.Equal(new[] { 1, 2, 60 }, new[] { BuildCommand, "1.3.6.1.4.1.1206.4.2.4.5.3.0", "1.3.6.1.4.1.1206.4.2.4.5.7.0" }
                .Select(oid => ((Integer32)service.Device[oid]).ToInt32()));
        }

        [Theory]
        [InlineData(null, ResponseStatusType.NotExecutable, false)]
        [InlineData(false, ResponseStatusType.NotExecutable, false)]
        [InlineData(true, ResponseStatusType.Executed, true)]
        [InlineData(0, ResponseStatusType.Executed, true)]
        public void NewResponseAnswersNullAndFalseAsNotExecutableAndAnyOtherValueAsExecutedWithIt(object value, ResponseStatusType status, bool withValue)
        {
            // NewResponse is a non-public static method of CommandResponseTaskBase, so it is
            // reached through reflection and called with a key and a value.
            var newResponse = typeof(CommandResponseTaskBase).GetMethod("NewResponse", BindingFlags.NonPublic | BindingFlags.Static);

            var (answer, parameter) = ((ResponseStatusType, Parameter))newResponse.Invoke(null, new[] { "key", value });

            Assert.Equal(status, answer);
            // Zero counts as a value: only null and false yield a null Parameter.
            Assert.Equal(withValue ? ("key", value) : (null, null), (parameter?.Key, parameter?.Value));
        }
    }
}
