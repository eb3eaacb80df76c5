/*
 * Entry point that passes the DependencyFactory singleton and the command-line arguments to the
 * microservice chassis, which builds and runs the registered services.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.MicroserviceChassis;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter
{
	public static class Program
	{
		public static async Task Main(string[] args)
		{
			await ServiceProgram.Main(DependencyFactory.Instance, args);
		}
	}
}
