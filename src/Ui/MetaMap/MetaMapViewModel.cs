/*
 * Announces the map's opening and closing through the injected signals and asks the view to close
 * as soon as the location service starts loading a location. OnPostInject subscribes and
 * OnBeforeViewClosed unsubscribes, and map element clicks are tracked by the stats service.
 */
using System;
using Services.Location;
using Services.Stats;
using Ui.Base;
using Zenject;

namespace Ui.MetaMap {
    public sealed class MetaMapViewModel : AViewModel {
        [Inject]
        private MetaMapOpenedSignal _metaMapOpenedSignal;

        [Inject]
        private LocationService _locationService;

        [Inject]
        private MetaMapClosedSignal _metaMapClosedSignal;

        [Inject]
        private LocationButtonViewModel.Factory _locationButtonViewModelFactory;

        [Inject]
        private StatService _statService;

        /// <summary>
        /// Starts with an empty handler so CloseRequired() can be invoked before any view has
        /// subscribed.
        /// </summary>
        public event Action CloseRequired = () => { };

        protected override void OnPostInject() {
            _locationService.LocationStartedLoading += OnLocationStartedLoading;
            _metaMapOpenedSignal.Fire();
        }

        protected override void OnBeforeViewClosed() {
            _locationService.LocationStartedLoading -= OnLocationStartedLoading;
            _metaMapClosedSignal.Fire();
        }

        private void OnLocationStartedLoading() {
            CloseRequired();
        }

        public void MapElementClicked(MapElement mapElement) {
            _statService.TrackMapElementClick(mapElement);
        }

        public LocationButtonViewModel GetLocationButtonViewModel(string locationType) {
            return _locationButtonViewModelFactory.Create(locationType);
        }
    }
}
