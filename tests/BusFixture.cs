/*
 * Starts three buses against a RabbitMQ broker on localhost: the access service from the container
 * that Program.BuildContainer builds, the state service from StateService.Program, and a plain
 * client bus. The service and the state service both load the same ace-data.json from the test
 * output folder. InitializeAsync starts the service, then the state service, then the client, and
 * DisposeAsync stops them in the reverse order before disposing the container. Tests send requests
 * through RequestAsync and build users with User. BusCollection makes xUnit share one fixture
 * across every class marked [Collection("bus")].
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Autofac;
using Ixdalin.Ace.Services.Utils;
using Ixdalin.MessageBroker.Contracts.Payloads;
using MassTransit;
using Xunit;

namespace Ixdalin.Access.Api.Tests
{
    /// <summary>
    /// The service as Program wires it, the state service stand-in and a client bus, all on the
    /// local RabbitMQ, with the data file in stubs/.
    /// </summary>
    public sealed class BusFixture : IAsyncLifetime
    {
        /// <summary>
        /// The service and the state service both load this file, so their answers come from one
        /// data set, and tests can read it too to get expected values.
        /// </summary>
        private static readonly string DataFile = Path.Combine(AppContext.BaseDirectory, "ace-data.json");

        private IContainer _service;
        private IBusControl _stateService;

        public IBusControl Client { get; } = Bus.Factory.CreateUsingRabbitMq(cfg => cfg.Host("localhost"));

        public async Task InitializeAsync()
        {
            _service = Program.BuildContainer("localhost", DataFile);
            _stateService = StateService.Program.CreateBus("localhost", AceData.Load(DataFile));
            await _service.Resolve<IBusControl>().StartAsync();
            await _stateService.StartAsync();
            await Client.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await Client.StopAsync();
            await _stateService.StopAsync();
            await _service.Resolve<IBusControl>().StopAsync();
            await _service.DisposeAsync();
        }

        /// <summary>
        /// Creates a new request client on each call. GetResponse throws RequestTimeoutException
        /// when no reply arrives within timeoutSeconds, and RequestFaultException when the consumer
        /// faults; the tests depend on both.
        /// </summary>
        public async Task<TResponse> RequestAsync<TRequest, TResponse>(object request, int timeoutSeconds = 10)
            where TRequest : class where TResponse : class
        {
            var client = Client.CreateRequestClient<TRequest>(RequestTimeout.After(s: timeoutSeconds));
            return (await client.GetResponse<TResponse>(request)).Message;
        }

        /// <summary>A user granted the given divisions, with every command claim "true".</summary>
        public static UserContext User(params string[] divisionIds)
        {
            var user = new UserContext();
            foreach (var divisionId in divisionIds)
            {
                // The value repeats the key; only the keys carry the granted division ids here.
                user.GrantedDivisions[divisionId] = divisionId;
            }

            // Adds six claims, one per kind, each with the value "true". For example, the kind
            // "door" gives the claim type ending in "canissuedoorcommands".
            foreach (var kind in new[] { "controller", "door", "reader", "specialdoor", "system", "dipdop" })
            {
                user.Claims.Add(new Claim { Type = $"http://claims.example/claims/canissue{kind}commands", Value = "true" });
            }

            return user;
        }
    }

    /// <summary>
    /// xUnit creates the fixture once for this collection and does not run its test classes in
    /// parallel, so they share one set of running buses.
    /// </summary>
    [CollectionDefinition("bus")]
    public class BusCollection : ICollectionFixture<BusFixture> { }
}
