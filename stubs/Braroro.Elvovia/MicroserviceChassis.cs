// Stand-in for the maker's framework (Braroro.Elvovia.TC.Libs.MicroserviceChassis), which no registry serves:
// builds the service's host on Microsoft.Extensions.Hosting, with the settings of appsettings.json beside the program.
using System;
using System.Threading.Tasks;
using Braroro.Elvovia.Libs.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Braroro.Elvovia.TC.Libs.MicroserviceChassis
{
    public static class ServiceProgram
    {
        public static Task Main(DependencyFactoryBase factory, string[] args) => CreateHost(factory, args).RunAsync();

        /// <summary>The host that Main runs: settings from appsettings.json, environment and command line; the factory's registrations.</summary>
        public static IHost CreateHost(DependencyFactoryBase factory, string[] args) =>
            Host.CreateDefaultBuilder(args)
                .UseContentRoot(AppContext.BaseDirectory)
                .UseDefaultServiceProvider(options => options.ValidateOnBuild = options.ValidateScopes = false)
                .ConfigureServices((context, services) => factory.Populate(services, context.Configuration))
                .Build();
    }
}
