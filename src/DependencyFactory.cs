/*
 * Registers the adapter's configuration objects, REST and SNMP clients, database context,
 * repositories and background tasks with the dependency container, then adds the alarm manager
 * client. The alarm cache is registered explicitly as a singleton, so every consumer resolves the
 * same queue of pending alarms. The extension class resolves an SNMP client bound to a
 * configuration supplied by the caller, not one taken from the container.
 */
using System.Runtime.CompilerServices;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Lextm.SharpSnmpLib.SnmpClient;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.AlarmManagerClient;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Abstractions.Data;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Rest;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.WorkerCache;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter
{
	public class DependencyFactory : DependencyFactoryBase<DependencyFactory>
	{
		protected override void OnInitialize()
		{
			RegisterConfig<ICircuitBreakerConfiguration, CircuitBreakerConfiguration>();
			RegisterConfig<IOmniaServerRestClientConfig, OmniaServerRestClientConfig>();
			RegisterType<IOmniaServerRestClient, OmniaServerRestClient>();
			RegisterType<ISnmpLextmClientNtcip, SnmpClientNtcip>();
			RegisterType<NtcipM64AdapterDbContext>();
			
			// A singleton is required here because AlarmTask flushes this cache: with a fresh
			// instance per resolve, alarms queued elsewhere would sit in a different queue and
			// never be sent.
			RegisterTypeAsSingleton<IAlarmCache, AlarmCache>();
			RegisterConfig<IAssetsAlignmentTaskConfig, AssetsAlignmentTaskConfig>();
			RegisterConfig<ICollectDataFromTssTaskConfig, CollectDataFromTssTaskConfig>();
			RegisterConfig<IDiagnosticTaskConfig, DiagnosticTaskConfig>();
			RegisterConfig<ICommandTaskConfig, CommandTaskConfig>();
			RegisterConfig<IConfiguratorTaskConfig, ConfiguratorTaskConfig>();
			RegisterConfig<IConnectionConfig, ConnectionConfig>();
			RegisterConfig<IAlarmTaskConfig, AlarmTaskConfig>();

			RegisterType<IRepository<MeasurementDb>, MeasurementDbRepository>();
			RegisterType<IRepository<DetectorDb>, DetectorDbRepository>();
			RegisterType<IRepository<AssetDb>, AssetDbRepository>();
			RegisterType<IRepository<CommandResponseDb>, CommandResponseDbRepository>();
			RegisterType<IRepository<SensorStatus>, SensorStatusRepository>();
			RegisterType<IRepository<AlarmDb>, AlarmStatusRepository>();
			RegisterType<IRepository<CurrentAlarmDb>, CurrentAlarmStatusRepository>();
			RegisterType<IRepository<DiagnosticStatusDb>, DiagnosticStatusRepository>();
			RegisterType<IRepository<MeasurementClassificationDataDb>, MeasurementClassificationDbRepository>();
			// Each class registered with RegisterService runs as a hosted background service;
			// AlarmTask, for example, only starts its timer when its configuration is enabled.
			RegisterService<DiagnosticTask>();
			RegisterService<AlarmTask>();
			RegisterService<CollectDataFromTssTask>();
			RegisterService<AssetsAlignmentTask>();
			RegisterService<ConfiguratorTask>();
			RegisterService<CommandTask>();
			// AlarmCache's constructor takes an IAlarmManagerClient, so this call is what it
			// relies on when that singleton is first built.
			UseAlarmManagerClient();
		}
	}

	internal static class DependencyFactoryExtensions
	{
		/// <summary>
		/// Lets callers get one SNMP client per device configuration, since the configuration is
		/// supplied at resolve time instead of being registered once.
		/// </summary>
		public static ISnmpLextmClientNtcip ResolveSnmpClientNtcip(this IDependencyResolver dependencyResolver,
			ISnmpClientLextmConfiguration clientConfig)
		{
			// The tuple passes the configuration as a constructor argument of type
			// ISnmpClientLextmConfiguration, with a null name; the result is cast back to the
			// interface.
			return (ISnmpLextmClientNtcip)dependencyResolver.Resolve<ISnmpLextmClientNtcip>(
				(typeof(ISnmpClientLextmConfiguration), (string)null, clientConfig));
		}
	}
}
