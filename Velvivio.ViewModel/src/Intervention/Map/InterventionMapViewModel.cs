/*
 * Loads active interventions and turns them into map pins, which the map view receives through the
 * MapLoading event. LoadMap fetches the interventions and builds one pin per distinct location,
 * geocoding contacts that have no stored location. It warns when some positions are approximate,
 * adds the device position when it can be read, and raises MapLoading once with the full list.
 * Failures before any intervention pin exists show an alert and return to the home page. A failure
 * to read the current position only shows a snackbar. IsActionRunning stays true for the whole
 * load and is reset in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Resource;
using Velvivio.Service;
using Velvivio.Service.Geocoding;
using Velvivio.Service.Intervention;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Messaging.Intervention;
using Velvivio.Toolkit.Planning;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Geocoding;
using Velvivio.Model.Intervention;
using Velvivio.Toolkit;
using Velvivio.Model.ScheduledTask;
using Velvivio.Model.Appointment.Raw;
using Velvivio.ViewModel.Intervention.Event;
using Velvivio.ViewModel.Navigation;
using Xamarin.Essentials;

namespace Velvivio.ViewModel.Intervention.Map
{
    public class InterventionMapViewModel : ViewModelBase, IInterventionMapViewModel
    {
        private readonly INavigationManager _navigationManager;
        private readonly IInterventionService _interventionService;
        private readonly IGeocodingService _geocodingService;
        private readonly IUserMessageManager _userMessageManager;

        private bool _isActionRunning;

        /// <summary>
        /// Raised at most once per LoadMap call, and only when at least one intervention pin was
        /// built.
        /// </summary>
        public event MapLoadingDelegate MapLoading;

        public InterventionMapViewModel(
            INavigationManager navigationManager,
            IInterventionService interventionService,
            IGeocodingService geocodingService,
            IUserMessageManager userMessageManager)
        {
            _navigationManager = navigationManager;
            _interventionService = interventionService;
            _geocodingService = geocodingService;
            _userMessageManager = userMessageManager;
        }

        /// <summary>
        /// Gets or sets a value to know if the view model is running any action
        /// </summary>
        public bool IsActionRunning 
        { 
            get => _isActionRunning; 
            set
            { 
                _isActionRunning = value;
                this.RaisePropertyChanged(nameof(IsActionRunning));
            }
        }

        public async Task LoadMap()
        {
            // This is set before the try, so the finally clears it on every exit, including
            // exceptions. The early returns also clear it before navigating home, so the busy
            // state is gone before the home page shows.
            IsActionRunning = true;
            try
            {
                var result = await _interventionService.GetActiveInterventions().RunOnThread();
                if (result.IsLeft)
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionMapViewTitle, AppResources.UnableDisplayInterventionsMap, AppResources.Ok);
                    IsActionRunning = false;
                    await _navigationManager.ShowHome(true);
                    return;
                }

                // Only the second part of the right value is used. The emptiness check counts
                // every item, but BuildPins keeps only IIntervention items. A non-empty list with
                // no intervention items therefore ends at the UnableLocateAllInterventions alert.
                var (_, interventionTasks) = result.R;
                if (!interventionTasks.Any())
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionMapViewTitle, AppResources.NoInterventionAvailable, AppResources.Ok);
                    IsActionRunning = false;
                    await _navigationManager.ShowHome(true);
                    return;
                }

                var pinsExtended = await BuildPins(interventionTasks.OfType<IIntervention>());
                if (!pinsExtended.Any())
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionMapViewTitle, AppResources.UnableLocateAllInterventions, AppResources.Ok);
                    IsActionRunning = false;
                    await _navigationManager.ShowHome(true);
                    return;
                }

                // Approximate pins are still shown. The warning appears once, whatever the number
                // of approximate pins.
                if (pinsExtended.Any(x => x.IsApproximate))
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionMapViewTitle, AppResources.SomeInterventionsHaveApproximateLocation, AppResources.Ok);
                }

                // The position is requested with medium accuracy and a 30-second timeout. Any
                // failure here is reported but does not stop the map from loading.
                var currentPositionResult = await _geocodingService.GetCurrentLocation(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(30)).RunOnThread();
                if (currentPositionResult.IsRight)
                {
                    // The current-position pin is added after the emptiness check, so it can never
                    // keep the map open by itself.
                    pinsExtended.Add(new PinCurrentPosition(currentPositionResult.R.Location));
                }
                else
                {
                    switch (currentPositionResult.L)
                    {
                        case LocationErrorEnum.NotGranted:
                            _userMessageManager.Notifier.ShowSnackbar(AppResources.GetCurrentPositionNotGranted);
                            break;

                        case LocationErrorEnum.NotSupported:
                            _userMessageManager.Notifier.ShowSnackbar(AppResources.GetCurrentPositionNotSupported);
                            break;

                        default:
                            _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableGetCurrentPosition);
                            break;
                    }
                }

                MapLoading?.Invoke(this, new EventMapArgs(pinsExtended));
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Only active interventions with both a customer and a contact get a pin. A stored contact
        /// location is wrapped as not approximate. Otherwise the address is geocoded, one
        /// intervention at a time in sequence.
        /// </summary>
        private async Task<IList<IPinExtended>> BuildPins(IEnumerable<IIntervention> interventions)
        {
            var pins = new List<IPinExtended>();
            foreach (var intervention in interventions)
            {
                if (intervention.Status.IsActive() && intervention.Customer != null && intervention.Contact != null)
                {
                    var locationExtended = intervention.Contact.Location == null
                        ? await _geocodingService.GetLocation(intervention.Contact.Address).RunOnThread()
                        : new LocationExtended(intervention.Contact.Location, false);
                    // A pin is skipped if its location is empty or equals a Location rebuilt from
                    // an existing pin's position. Two interventions at the same point therefore
                    // give only the first one a pin.
                    if (!locationExtended.IsEmpty && pins.All(p => !locationExtended.Location.Equals(new Model.Global.Location(p.Position.Longitude, p.Position.Latitude))))
                    {
                        // The callback captures this iteration's intervention, so each pin opens
                        // the detail popup for its own intervention.
                        pins.Add(new PinIntervention(intervention, locationExtended, () => _navigationManager.ShowInterventionMapDetailPopup(intervention)));
                    }
                }
            }

            return pins;
        }
    }
}
