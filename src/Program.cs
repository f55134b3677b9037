using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using AutoMapper;
using Ixdalin.Access.Api.Application.Services.CommandContexts;
using Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers;
using Ixdalin.Access.Api.Application.Services.CommandContexts.Rules;
using Ixdalin.Access.Api.Configuration;
using Ixdalin.Access.Api.Mapping;
using Ixdalin.Ace.Services;
using Ixdalin.Ace.Services.Utils;
using Ixdalin.MessageBroker.Integration;
using MassTransit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Access.Api
{
    /// <summary>
    /// Starts the service: builds the container, starts the bus and answers requests until Ctrl+C
    /// or SIGTERM.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The rules in the order they run: configuration, then states, and the claims last, so
        /// that no later rule allows again a command the user has no permission for.
        /// </summary>
        private static readonly Type[] RuleTypes =
        {
            typeof(DoorConfigRule), typeof(ReaderConfigRule), typeof(MacConfigRule), typeof(DoorStateRule),
            typeof(DopStateRule), typeof(LacStateRule), typeof(MacStateRule), typeof(ReaderStateRule),
            typeof(ThreatLevelRule), typeof(ClaimsRule)
        };

        public static async Task Main()
        {
            var rabbitMqHost = Environment.GetEnvironmentVariable("RABBITMQ_HOST") ?? "localhost";
            var dataFile = Environment.GetEnvironmentVariable("ACE_DATA_FILE") ?? Path.Combine(AppContext.BaseDirectory, "ace-data.json");

            await using var container = BuildContainer(rabbitMqHost, dataFile);
            var logger = container.Resolve<ILoggerFactory>().CreateLogger("Ixdalin.Access.Api");
            var bus = container.Resolve<IBusControl>();

            var stopped = new TaskCompletionSource();
            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Stop);
            using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Stop);

            await bus.StartAsync();
            logger.LogInformation("Listening on RabbitMQ at {host}", rabbitMqHost);
            await stopped.Task;
            await bus.StopAsync();

            void Stop(PosixSignalContext context)
            {
                context.Cancel = true;
                stopped.TrySetResult();
            }
        }

        /// <summary>
        /// The container with the engine services on the data file, the mapper, the command rules
        /// and their providers, logging, and the bus on the RabbitMQ host.
        /// </summary>
        public static IContainer BuildContainer(string rabbitMqHost, string dataFile)
        {
            var services = new ServiceCollection();
            services.AddLogging(logging => logging.AddConsole());
            services.AddMessageBroker(new MessageBrokerConfiguration(), rabbitMqHost);

            var builder = new ContainerBuilder();
            builder.Populate(services);
            builder.RegisterInstance(AceData.Load(dataFile));
            builder.RegisterType<AceDataServices>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterInstance(new MapperConfiguration(c => c.AddProfile<AccessApiProfile>()).CreateMapper()).As<IMapper>();

            builder.RegisterType<DeviceCommandContextService>().As<IDeviceCommandContextService>();
            // The states are cached for one message: one provider per consumer scope.
            builder.RegisterType<ContextStateProvider>().As<IContextStateProvider>().InstancePerLifetimeScope();
            builder.RegisterType<ContextDeviceProvider>().As<IContextDeviceProvider>();
            builder.RegisterType<ContextAreaProvider>().As<IContextAreaProvider>();
            builder.RegisterType<ContextClaimsProvider>().As<IContextClaimsProvider>();
            foreach (var ruleType in RuleTypes)
            {
                builder.RegisterType(ruleType).As<ICommandRule>();
            }

            return builder.Build();
        }
    }
}
