/*
 * Wires this service's message broker consumers into the dependency container and the RabbitMQ
 * bus. ConfigureContainer registers fourteen request consumers, plus request clients for two
 * outgoing request types. ConfigureEndpoints then attaches the same fourteen consumers to one
 * receive endpoint, resolving them through the container context. It also adds the domain message
 * filter to the bus configurator. ConfigureConsumer relies on the registrations made in
 * ConfigureContainer, so a consumer added to one list belongs in the other as well.
 */
using MassTransit;
using MassTransit.AutofacIntegration;
using MassTransit.RabbitMqTransport;

namespace Ixdalin.Access.Api.Configuration
{
    using Ixdalin.Access.Api.Consumers;
    using Ixdalin.MessageBroker.Integration;
    using Ixdalin.MessageBroker.Integration.Configuration;
    using global::Autofac;
    using MassTransit.MultiBus;
    using Ixdalin.MessageBroker.Contracts.RequestResponse.Commands;
    using Ixdalin.MessageBroker.Contracts.RequestResponse.MessageState;
    using Ixdalin.MessageBroker.Contracts.RequestResponse.States;
    using static Ixdalin.MessageBroker.Integration.MessageFilterConfigurationExtensions;
    using static MassTransit.AutofacRegistrationExtensions;
    using Ixdalin.Ace.Services.Utils;

    internal class MessageBrokerConfiguration : IMessageBrokerConfiguration
    {
        public void ConfigureContainer(IContainerBuilderConfigurator config)
        {
            config.AddConsumer<EventTypesRequestConsumer>();
            config.AddConsumer<DevicesRequestConsumer>();
            config.AddConsumer<DeviceTypesRequestConsumer>();
            config.AddConsumer<AreasRequestConsumer>();
            config.AddConsumer<AreaTypesRequestConsumer>();
            config.AddConsumer<CommandTypesRequestConsumer>();
            config.AddConsumer<ContextualCommandsRequestConsumer>();
            config.AddConsumer<CredentialHolderImageRequestConsumer>();
            config.AddConsumer<ThreatLevelsRequestConsumer>();
            config.AddConsumer<CredentialHolderRequestConsumer>();
            config.AddConsumer<CredentialRequestConsumer>();
            config.AddConsumer<DevicesRedundantMacRequestConsumer>();
            config.AddConsumer<OssSoCardsRequestConsumer>();
			config.AddConsumer<VersionConsumer>();

            // Request clients let this service send these two request types and await their
            // responses. No consumer for either type is registered here.
            config.AddRequestClient<ICommandExecutionRequest>();
            config.AddRequestClient<IStatesRequest>();
        }

        public void ConfigureEndpoints(IComponentContext context, IRabbitMqBusFactoryConfigurator config)
        {
            // All consumers share this one endpoint and so read from a single queue. The
            // endpoint's name is not set here.
            config.ReceiveEndpoint(ec =>
            {
                ec.ConfigureConsumer<EventTypesRequestConsumer>(context);
                ec.ConfigureConsumer<AreasRequestConsumer>(context);
                ec.ConfigureConsumer<AreaTypesRequestConsumer>(context);
                ec.ConfigureConsumer<DevicesRequestConsumer>(context);
                ec.ConfigureConsumer<DeviceTypesRequestConsumer>(context);
                ec.ConfigureConsumer<CommandTypesRequestConsumer>(context);
                ec.ConfigureConsumer<ContextualCommandsRequestConsumer>(context);
                ec.ConfigureConsumer<CredentialHolderImageRequestConsumer>(context);
                ec.ConfigureConsumer<ThreatLevelsRequestConsumer>(context);
                ec.ConfigureConsumer<CredentialHolderRequestConsumer>(context);
                ec.ConfigureConsumer<CredentialRequestConsumer>(context);
                ec.ConfigureConsumer<DevicesRedundantMacRequestConsumer>(context);
                ec.ConfigureConsumer<OssSoCardsRequestConsumer>(context);
				ec.ConfigureConsumer<VersionConsumer>(context);
            });

            // Configured on the bus as a whole rather than on the endpoint above, and the argument
            // is passed as given.
            config.UseDomainMessageFilter("ACE");
        }
    }
}
