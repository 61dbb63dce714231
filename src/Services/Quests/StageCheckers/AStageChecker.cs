/*
 * Base for stage checkers, which watch one kind of client event and report it to the server
 * through ActionPerformed. Subclasses get their stage targets and location type in the
 * constructor, subscribe in OnPostInject, which runs after injection, and unsubscribe in Clean.
 */
using System.Collections.Generic;
using Services.Network;
using Services.Location;
using Zenject;

namespace Services.Quests.StageCheckers
{
    public abstract class AStageChecker
    {
        protected const string AnyLocationType = "any";
        
        /// <summary>
        /// Set by Stage; while false, ActionPerformed sends nothing.
        /// </summary>
        public bool Active;
        
        protected string LocationType { get; private set; }
        protected List<string> Data;

        [Inject] private NetworkService _networkService;
        [Inject] private LocationService _locationService;

        protected AStageChecker(List<string> data, string locationType)
        {
            LocationType = locationType;
            Data = data;
        }

        [Inject]
        private void AfterInjected()
        {
            OnPostInject();
        }

        protected virtual void OnPostInject()
        {
            
        }

        protected void ActionPerformed(NetworkService.ClientActions action, string data)
        {
            // Reports only when active and when the location type is "any" or equals the current
            // location's type; a stage bound to one location type stays silent elsewhere.
            if (!Active || (LocationType != AnyLocationType && LocationType != _locationService.CurrentLocationSpecifier.Type))
                return;

            _networkService.ActionPerformed(action, data);
        }

        public virtual void Clean()
        {
            
        }
    }
}
