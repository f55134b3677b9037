// Stand-in for the system's state service, another service of the system: answers IStatesRequest
// on the bus with the states of the requested entities, read from the access engine stand-in's
// data file.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Ixdalin.Ace.Services.Utils;
using Ixdalin.MessageBroker.Contracts.RequestResponse.MessageState;
using Ixdalin.MessageBroker.Contracts.RequestResponse.States;
using MassTransit;

namespace Ixdalin.StateService
{
    public class StatesRequestConsumer : IConsumer<IStatesRequest>
    {
        private readonly AceData _data;

        public StatesRequestConsumer(AceData data)
        {
            _data = data;
        }

        public Task Consume(ConsumeContext<IStatesRequest> context)
        {
            var states = (context.Message.EntityIds ?? _data.States.Keys.ToList())
                .Where(id => _data.States.ContainsKey(id))
                .SelectMany(id => _data.States[id].Select(value => new EntityState { Entity = new EntityReference { EntityId = id }, StateValue = value }))
                .ToList();
            return context.RespondAsync<IStatesResponse>(new { States = states });
        }
    }

    public static class Program
    {
        public static IBusControl CreateBus(string rabbitMqHost, AceData data) =>
            Bus.Factory.CreateUsingRabbitMq(cfg =>
            {
                cfg.Host(rabbitMqHost);
                cfg.ReceiveEndpoint(ec => ec.Consumer(() => new StatesRequestConsumer(data)));
            });

        public static async Task Main()
        {
            var rabbitMqHost = Environment.GetEnvironmentVariable("RABBITMQ_HOST") ?? "localhost";
            var dataFile = Environment.GetEnvironmentVariable("ACE_DATA_FILE") ?? Path.Combine(AppContext.BaseDirectory, "ace-data.json");
            var bus = CreateBus(rabbitMqHost, AceData.Load(dataFile));

            var stopped = new TaskCompletionSource();
            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Stop);
            using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Stop);

            await bus.StartAsync();
            Console.WriteLine($"State service stand-in listening on RabbitMQ at {rabbitMqHost}");
            await stopped.Task;
            await bus.StopAsync();

            void Stop(PosixSignalContext context)
            {
                context.Cancel = true;
                stopped.TrySetResult();
            }
        }
    }
}
