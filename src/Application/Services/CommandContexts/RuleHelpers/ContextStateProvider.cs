/*
 * Answers state questions about devices and areas by asking a states service through a MassTransit
 * request client and caching the answers per instance in a dictionary keyed by entity id. Each
 * public method validates its arguments, then calls the private GetStatesAsync, which runs
 * LoadDeviceStatesAsync to fill the cache for that id and then filters the cached list by state
 * type. Once a source's cached list is non-empty, it is never requested again for the life of the
 * instance, so later calls see the states from the first response that returned any.
 */
using Ixdalin.Access.Api.Application.Services.CommandContexts.Constants;
using Ixdalin.Access.Api.Models.ContextualCommands;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.MessageState;
using Ixdalin.MessageBroker.Contracts.RequestResponse.States;
using MassTransit;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixdalin.Access.Api.Application.Services.CommandContexts.RuleHelpers
{
    /// <summary>
    /// Provides states for devices
    /// </summary>
    public class ContextStateProvider : IContextStateProvider
    {
        private readonly ILogger<ContextStateProvider> _logger;
        private readonly IRequestClient<IStatesRequest> _statesClient;
        /// <summary>
        /// Holds one list per requested entity id. LoadDeviceStatesAsync appends to these lists,
        /// and callers only receive copies; no list is replaced or expired.
        /// </summary>
        private readonly IDictionary<string, IList<State>> _cache;

        /// <summary>
        /// Ctor
        /// </summary>
        public ContextStateProvider(ILogger<ContextStateProvider> logger, IRequestClient<IStatesRequest> statesClient)
        {
            _statesClient = statesClient ?? throw new ArgumentNullException(nameof(statesClient));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _cache = new Dictionary<string, IList<State>>();
        }

        /// <summary>
        /// Check if device is offline
        /// </summary>
        public async Task<bool> IsOfflineAsync(string deviceId, UserContext userContext)
        {
            if (userContext is null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            if (string.IsNullOrEmpty(deviceId))
            {
                throw new ArgumentNullException(nameof(deviceId));
            }

            var connectionStates = await GetStatesAsync(userContext, deviceId, StateTypeIds.TypeConnection);
            // An empty connection list counts as online. The null test does not fire here, because
            // the private GetStatesAsync always returns a list.
            if (connectionStates != null && connectionStates.Count == 0)
            {
                return false;
            }

            var connectionState = connectionStates?.FirstOrDefault();
            // Otherwise the first connection state alone decides. Any value other than ONLINE,
            // such as SLAVE or OFFLINE, reports the device as offline, and so does a null first
            // state.
            return connectionState == null || connectionState.Value == StateValues.ValueOffline || connectionState.Value != StateValues.ValueOnline;
        }

        /// <summary>
        /// Check if area is armed
        /// </summary>
        public async Task<bool> IsArmed(string areaId, UserContext userContext)
        {
            if (userContext is null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            if (string.IsNullOrEmpty(areaId))
            {
                throw new ArgumentNullException(nameof(areaId));
            }

            // A null type id skips the type filter, so every cached state of the area is returned.
            var states = await GetStatesAsync(userContext, areaId, null);

            if (states == null || !states.Any())
            {
                return false;
            }

            var relevantStates = states.Where(e => e.TypeId == StateTypeIds.TypeAreaIds || e.TypeId == StateTypeIds.TypeReaderIds).ToList();
            foreach (var state in relevantStates)
            {
                // A reader-id or area-id state with the value ARMED makes the area armed. The
                // first match ends the loop, and no match returns false.
                if (state.TypeId == StateTypeIds.TypeAreaIds && state.Value == StateValues.ValueArmed ||
                    state.TypeId == StateTypeIds.TypeReaderIds && state.Value == StateValues.ValueArmed)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get device states
        /// </summary>
        public Task<IReadOnlyCollection<State>> GetStatesAsync(string deviceId, UserContext userContext)
        {
            if (userContext is null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            if (string.IsNullOrEmpty(deviceId))
            {
                throw new ArgumentNullException(nameof(deviceId));
            }

            // The arguments are in the reverse order of this method's own signature, so this call
            // binds to the private overload with typeId left null and returns all states of the
            // device.
            return GetStatesAsync(userContext, deviceId);
        }

        private async Task LoadDeviceStatesAsync(UserContext userContext, string sourceId)
        {
            // An empty cached list does not count as loaded, so that source is requested again on
            // the next call.
            if (_cache.TryGetValue(sourceId, out var cachedStates) && cachedStates.Count > 0)
            {
                return;
            }

            var statesRequest = new StatesRequest
            {
                EntityIds = !string.IsNullOrEmpty(sourceId) ? new[] { sourceId } : null,
                UserContext = userContext
            };

            var response = await _statesClient.GetResponse<IStatesResponse>(statesRequest);
            var states = response?.Message?.States;

            // The key is created before the states are read, so a response with no States leaves
            // an empty list cached.
            if (!_cache.ContainsKey(sourceId))
            {
                _cache[sourceId] = new List<State>();
            }

            foreach (var state in states ?? Enumerable.Empty<EntityState>())
            {
                // Each returned state is stored under the requested id, while its SourceId comes
                // from the entity the response names.
                _cache[sourceId].Add(new State
                {
                    SourceId = state.Entity.EntityId,
                    TypeId = state.StateValue.TypeId,
                    Value = state.StateValue.Value,
                    LastUpdated = state.StateValue.LastUpdated
                });
            }
        }

        private async Task<IReadOnlyCollection<State>> GetStatesAsync(UserContext userContext, string sourceId, string typeId = null)
        {
            await LoadDeviceStatesAsync(userContext, sourceId);

            // This indexer cannot miss, because the load above either found the key or created it.
            var result = _cache[sourceId].AsQueryable();

            if (!string.IsNullOrEmpty(typeId))
            {
                result = result.Where(x => x.TypeId == typeId);
            }

            // ToList copies the matching states, so callers cannot change the cached list through
            // the result.
            return result.ToList().AsReadOnly();
        }
    }
}
