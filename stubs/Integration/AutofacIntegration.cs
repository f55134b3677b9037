// Stand-in for MassTransit.Autofac, which is not served here: the members the service uses, handed
// on to MassTransit.Extensions.DependencyInjection (the container is populated into Autofac).
using Autofac;
using MassTransit.ExtensionsDependencyInjectionIntegration;

namespace MassTransit.AutofacIntegration
{
    /// <summary>Registers consumers and request clients in the container.</summary>
    public interface IContainerBuilderConfigurator
    {
        void AddConsumer<T>() where T : class, IConsumer;

        void AddRequestClient<T>() where T : class;
    }

    public class ContainerBuilderConfigurator : IContainerBuilderConfigurator
    {
        private readonly IServiceCollectionBusConfigurator _configurator;

        public ContainerBuilderConfigurator(IServiceCollectionBusConfigurator configurator)
        {
            _configurator = configurator;
        }

        public void AddConsumer<T>() where T : class, IConsumer => _configurator.AddConsumer<T>();

        public void AddRequestClient<T>() where T : class => _configurator.AddRequestClient<T>();
    }
}

namespace MassTransit
{
    public static class AutofacRegistrationExtensions
    {
        /// <summary>Configures a consumer registered in the container on the endpoint.</summary>
        public static void ConfigureConsumer<T>(this IReceiveEndpointConfigurator configurator, IComponentContext context)
            where T : class, IConsumer
        {
            configurator.ConfigureConsumer<T>(context.Resolve<IBusRegistrationContext>());
        }
    }
}
