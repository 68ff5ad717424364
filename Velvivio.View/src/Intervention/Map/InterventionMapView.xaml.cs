/*
 * Shows interventions as pins on a Mapsui map over a Mapbox tile layer. The view model raises
 * MapLoading with pin data, and the view rebuilds its pins and zooms to fit them. Tapping a pin
 * toggles its callout and remembers that pin's intervention. Intervention update messages swap the
 * matching pin's tag for the new data. Cache update messages reload the map; that subscription is
 * bound on appearing and unbound on disappearing only when the navigation check passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvivio.Model.Geocoding;
using Velvivio.Model.Intervention;
using Velvivio.Model.View;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Service.Messaging.Intervention;
using Velvivio.Toolkit.Map;
using Velvivio.ViewModel.Intervention.Event;
using Velvivio.ViewModel.Intervention.Map;
using Velvivio.ViewModel.Navigation;
using Mapsui;
using Mapsui.UI.Forms;
using Mapsui.UI.Objects;
using Mapsui.Widgets;

namespace Velvivio.View.Intervention.Map
{
    public partial class InterventionMapView : IInterventionMapView
    {
        /// <summary>
        /// Box enclosing four fixed positions, used as the map's home view. It is rebuilt on every
        /// read.
        /// </summary>
        private MRect FranceBox => new MRect(new List<MRect>
        {
            new Position(51.076871, 2.543169).ToMapsui().MRect,
            new Position(48.33686, -4.769774).ToMapsui().MRect,
            new Position(42.444768, 3.156301).ToMapsui().MRect,
            new Position(44.073757, 7.706418).ToMapsui().MRect
        });

        private readonly IInterventionMapViewModel _interventionMapViewModel;
        private readonly ICacheMessagingService _cacheMessagingService;
        private readonly INavigationManager _navigationManager;

        /// <summary>
        /// Static, so every instance of this view subscribes to messages under the same key.
        /// </summary>
        private static readonly object Subscriber = new object();

        /// <summary>
        /// Intervention of the pin whose callout is open, or null once it is closed. OnAppearing
        /// reads it to reopen the detail popup.
        /// </summary>
        private IIntervention _intervention;

        public InterventionMapView(
            IInterventionMapViewModel interventionMapViewModel,
            ICacheMessagingService cacheMessagingService,
            INavigationManager navigationManager,
            IInterventionMessagingService interventionMessagingService
        )
        {
            InitializeComponent();

            _interventionMapViewModel = interventionMapViewModel;
            _cacheMessagingService = cacheMessagingService;
            _navigationManager = navigationManager;
            BindingContext = _interventionMapViewModel;
            _interventionMapViewModel.MapLoading += MapLoading;
            InterventionsMap.Map.ViewportInitialized += ViewportInitialized;
            InterventionsMap.MapClicked += MapClicked;
            InterventionsMap.PinClicked += PinClicked;

            foreach (var widget in MapboxProvider.AttributionWidgets)
                InterventionsMap.Map.Widgets.Enqueue(widget);
            InterventionsMap.Map.Layers.Add(MapboxProvider.TileLayer);
            // The home action zooms the viewport to the four-point box.
            InterventionsMap.Map.Home = n => n.ZoomToBox(FranceBox);
            interventionMessagingService.BindUpdateIntervention(Subscriber, (_, arg) => { PinUpdating(arg); });
        }

        private void ViewportInitialized(object sender, EventArgs e)
        {
            // Takes the location layer off the map once the viewport exists, so no
            // current-position marker is drawn.
            var myLocationLayer = InterventionsMap.MyLocationLayer;
            if (myLocationLayer != null)
                InterventionsMap.Map.Layers.Remove(myLocationLayer);
        }

        private void MapClicked(object sender, MapClickedEventArgs e)
        {
            // Only single taps close the open callout; the event stays unhandled so the map keeps
            // its default handling.
            if (e.NumOfTaps != 1)
                return;

            InterventionsMap.SelectedPin?.HideCallout();
            e.Handled = false;
        }

        private void PinClicked(object sender, PinClickedEventArgs e)
        {
            // A single tap toggles the callout. Opening it records the pin's intervention and
            // centres the map on the tap point; closing it clears the record.
            if (e.Pin != null && e.NumOfTaps == 1)
            {
                if (e.Pin.Callout.IsVisible)
                {
                    _intervention = null;
                    e.Pin.HideCallout();
                }
                else
                {
                    _intervention = e.Pin.Tag as IIntervention;
                    InterventionsMap.Map.Navigator.CenterOn(e.Point.ToMapsui());
                    e.Pin.ShowCallout();
                }

                e.Handled = true;
            }
            else
                e.Handled = false;
        }

        private void PinUpdating(IIntervention interventionUpdated)
        {
            if (InterventionsMap.Pins == null && !InterventionsMap.Pins.Any())
                return;

            // Matches by Id, so the pin keeps its place and only its tag takes the updated
            // intervention for later taps.
            var pin = InterventionsMap.Pins.FirstOrDefault(p =>
                    p.Tag is IIntervention intervention &&
                    interventionUpdated.Id == intervention.Id
            );

            if (pin != null)
                pin.Tag = interventionUpdated;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loads only when there are no pins, so coming back to the view does not reload an
            // existing map.
            if (!InterventionsMap.Pins.Any())
                _interventionMapViewModel.LoadMap();
            if (_navigationManager.IsInterventionMapDetailPopupDisplayed && _intervention != null)
                _navigationManager.ShowInterventionMapDetailPopup(_intervention);

            // Each cache update reloads all pins through LoadMap.
            _cacheMessagingService.BindUpdateCache(
                Subscriber,
                sender => { _interventionMapViewModel.LoadMap(); }
            );
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unbinds only when IsLast holds for these two view types; otherwise the cache binding
            // stays active while the view is hidden.
            if (_navigationManager.IsLast<IInterventionMapView, IPlanningView>())
                _cacheMessagingService.UnbindUpdateCache(Subscriber);
        }

        private void MapLoading(object sender, EventMapArgs eventArgs)
        {
            // Pins are rebuilt from scratch on each load, so removed interventions disappear.
            InterventionsMap.Pins.Clear();
            foreach (var pinExtended in eventArgs.Pins)
                InterventionsMap.Pins.Add(pinExtended.ToPin(InterventionsMap));

            if (eventArgs.Pins.Any())
            {
                // Multiplying the resolution by 1.15 zooms out slightly; a resolution of 10
                // becomes 11.5.
                var resolution = InterventionsMap.Map.Navigator.Viewport.Resolution * 1.15;
                if (eventArgs.Pins.Count == 1)
                    InterventionsMap.Map.Navigator.CenterOnAndZoomTo(eventArgs.Pins[0].Position.ToMapsui(), resolution);
                else
                {
                    // With several pins, the map fits a box around them all, then zooms out by the
                    // same 15% so edge pins are not at the border.
                    var mRectList = eventArgs.Pins.Select(x => x.Position.ToMapsui().MRect);
                    InterventionsMap.Map.Navigator.ZoomToBox(new MRect(mRectList));
                    InterventionsMap.Map.Navigator.ZoomTo(InterventionsMap.Map.Navigator.Viewport.Resolution * 1.15);
                }
            }
        }
    }
}
