// Stand-in for the maker's bus integration library: the broker configuration contract, the domain
// message filter and building the bus on RabbitMQ from a configuration.
using System.Threading.Tasks;
using Autofac;
using GreenPipes;
using Ixdalin.MessageBroker.Contracts.RequestResponse;
using MassTransit;
using MassTransit.AutofacIntegration;
using MassTransit.RabbitMqTransport;
using Microsoft.Extensions.DependencyInjection;

namespace Ixdalin.MessageBroker.Integration.Configuration
{
    /// <summary>What a service registers in the container and binds to its endpoints.</summary>
    public interface IMessageBrokerConfiguration
    {
        void ConfigureContainer(IContainerBuilderConfigurator config);

        void ConfigureEndpoints(IComponentContext context, IRabbitMqBusFactoryConfigurator config);
    }
}

namespace Ixdalin.MessageBroker.Integration
{
    using Ixdalin.MessageBroker.Integration.Configuration;

    public static class MessageFilterConfigurationExtensions
    {
        /// <summary>Lets through only messages of the given domain, and messages that name no domain.</summary>
        public static void UseDomainMessageFilter(this IConsumePipeConfigurator configurator, string domainId)
        {
            configurator.UseFilter(new DomainMessageFilter(domainId));
        }

        private class DomainMessageFilter : IFilter<ConsumeContext>
        {
            private readonly string _domainId;

            public DomainMessageFilter(string domainId)
            {
                _domainId = domainId;
            }

            public Task Send(ConsumeContext context, IPipe<ConsumeContext> next)
            {
                if (context.TryGetMessage<IDomainMessage>(out var message) && message.Message.DomainId != _domainId)
                {
                    return Task.CompletedTask;
                }

                return next.Send(context);
            }

            public void Probe(ProbeContext context)
            {
                context.CreateFilterScope("domainMessageFilter").Add("domainId", _domainId);
            }
        }
    }

    public static class MessageBrokerServiceCollectionExtensions
    {
        /// <summary>Registers the bus on the RabbitMQ host with what the configuration adds and binds.</summary>
        public static void AddMessageBroker(this IServiceCollection services, IMessageBrokerConfiguration configuration, string rabbitMqHost)
        {
            services.AddMassTransit(x =>
            {
                configuration.ConfigureContainer(new ContainerBuilderConfigurator(x));
                x.UsingRabbitMq((context, cfg) =>
                {
                    cfg.Host(rabbitMqHost);
                    configuration.ConfigureEndpoints(context.GetRequiredService<IComponentContext>(), cfg);
                });
            });
        }
    }
}
