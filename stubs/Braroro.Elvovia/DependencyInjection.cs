// Stand-in for the maker's framework (Braroro.Elvovia.Libs.DependencyInjection), which no registry serves:
// the dependency factory and resolver, written from their callers over Microsoft.Extensions.DependencyInjection.
using System;
using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Json.Newtonsoft;
using Braroro.Elvovia.TC.Libs.Messaging;
using Braroro.Elvovia.TC.Libs.StatusMap;
using Braroro.Elvovia.TC.Libs.StatusMap.Memory;
using Braroro.Elvovia.TC.Omnia.AlarmManagerClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Braroro.Elvovia.Libs.DependencyInjection
{
    public interface IDependencyResolver
    {
        /// <summary>Builds the class registered for T, taking the given constructor values and the container's services for the rest.</summary>
        T Resolve<T>(params (Type type, string name, object value)[] parameters);
    }

    public abstract class DependencyFactoryBase
    {
        private readonly object sync = new object();
        private IServiceCollection services;
        private IConfiguration configuration;
        private Dictionary<Type, Type> implementations;

        protected abstract void OnInitialize();

        /// <summary>Adds the factory's registrations, with the settings of <paramref name="configuration"/>, to a host's services.</summary>
        public void Populate(IServiceCollection services, IConfiguration configuration)
        {
            lock (sync)
            {
                this.services = services;
                this.configuration = configuration;
                implementations = new Dictionary<Type, Type>();
                services.AddSingleton<IStatusMap, MemoryStatusMap>();
                services.AddTransient<IMessageBroker, FolderMessageBroker>();
                services.AddSingleton<IJsonSerializer, NewtonsoftJsonSerializer>();
                OnInitialize();
                var registered = implementations;
                services.AddSingleton<IDependencyResolver>(provider => new DependencyResolver(provider, registered));
            }
        }

        protected void RegisterConfig<TInterface, TConfig>() where TConfig : class, TInterface, new()
        {
            var config = configuration.GetSection(typeof(TConfig).Name).Get<TConfig>() ?? new TConfig();
            services.AddSingleton(typeof(TInterface), config);
        }

        protected void RegisterType<TInterface, TImplementation>() => Register(typeof(TInterface), typeof(TImplementation), ServiceLifetime.Transient);

        protected void RegisterType<TImplementation>() => Register(typeof(TImplementation), typeof(TImplementation), ServiceLifetime.Transient);

        protected void RegisterTypeAsSingleton<TInterface, TImplementation>() => Register(typeof(TInterface), typeof(TImplementation), ServiceLifetime.Singleton);

        protected void RegisterService<TService>() where TService : class, IHostedService => services.AddHostedService<TService>();

        protected void UseAlarmManagerClient() => RegisterTypeAsSingleton<IAlarmManagerClient, AlarmManagerClient>();

        private void Register(Type service, Type implementation, ServiceLifetime lifetime)
        {
            implementations[service] = implementation;
            services.Add(new ServiceDescriptor(service, implementation, lifetime));
        }
    }

    public abstract class DependencyFactoryBase<T> : DependencyFactoryBase where T : DependencyFactoryBase<T>, new()
    {
        public static T Instance { get; } = new T();
    }

    internal sealed class DependencyResolver : IDependencyResolver
    {
        private readonly IServiceProvider provider;
        private readonly IReadOnlyDictionary<Type, Type> implementations;

        public DependencyResolver(IServiceProvider provider, IReadOnlyDictionary<Type, Type> implementations)
        {
            this.provider = provider;
            this.implementations = implementations;
        }

        public T Resolve<T>(params (Type type, string name, object value)[] parameters)
        {
            var type = implementations.TryGetValue(typeof(T), out var implementation) ? implementation : typeof(T);
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(p =>
            {
                var given = parameters.FirstOrDefault(v => v.name != null ? v.name == p.Name : v.type == p.ParameterType);
                return given.type != null ? given.value : provider.GetRequiredService(p.ParameterType);
            }).ToArray();
            return (T)constructor.Invoke(arguments);
        }
    }
}
