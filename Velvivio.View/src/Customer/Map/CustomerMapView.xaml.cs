/*
 * Shows a Mapsui map with a tile layer and attribution widgets, and holds at most one pin for the
 * customer's position. The view model raises MapLoading with a pin, and the page then moves or
 * creates that pin and zooms to it. A single tap places or moves the pin, unless the configuration
 * is read-only, and marks the view model as able to save and possibly undo. OnAppearing asks the
 * view model to load the map only while no pin exists yet.
 */
using System.Collections.Generic;
using System.Linq;
using Velvivio.Model.Customer;
using Velvivio.Model.Geocoding;
using Velvivio.Model.View;
using Velvivio.Toolkit.Map;
using Velvivio.ViewModel.Customer.Event;
using Velvivio.ViewModel.Customer.Map;
using Velvivio.ViewModel;
using Mapsui;
using Mapsui.UI.Forms;
using Mapsui.UI.Objects;
using Mapsui.Widgets;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Customer.Map
{
    public partial class CustomerMapView : ContentPage, ICustomerMapView
    {
        private readonly ICustomerMapViewModel _customerMapViewModel;

        public CustomerMapView(ICustomerMapViewModel customerMapViewModel)
        {
            InitializeComponent();

            _customerMapViewModel = customerMapViewModel;
            BindingContext = _customerMapViewModel;
            // These handlers are attached once, in the constructor. The view model's MapLoading
            // event and the map's click and viewport events all act on the same CustomerMap.
            _customerMapViewModel.MapLoading += MapLoading;
            CustomerMap.MapClicked += MapClicked;
            CustomerMap.Map.ViewportInitialized += ViewportInitialized;

            // Add watermark
            foreach (var attributionWidget in MapboxProvider.AttributionWidgets)
                CustomerMap.Map.Widgets.Enqueue(attributionWidget);

            //Add tiling layer
            CustomerMap.Map.Layers.Add(MapboxProvider.TileLayer);

            // The map's home action zooms to the box built by FranceBox from four fixed positions.
            CustomerMap.Map.Home = (n) => n.ZoomToBox(FranceBox);
        }

        public void Initialize(ICustomerInfo customerInfo)
        {
            _customerMapViewModel.Initialize(customerInfo);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // If a pin is already present, returning to the page skips reloading, so a position
            // set by tapping is not replaced.
            if (!CustomerMap.Pins.Any())
            {
                _customerMapViewModel.LoadMap();
            }
        }

        /// <summary>
        /// Once the viewport is ready, the control's location layer is removed from the map's
        /// layers if it exists.
        /// </summary>
        private void ViewportInitialized(object sender, System.EventArgs e)
        {
            var myLocationLayer = CustomerMap.MyLocationLayer;
            if (myLocationLayer != null)
                CustomerMap.Map.Layers.Remove(myLocationLayer);
        }

        private void MapLoading(object sender, EventMapArgs eventArgs)
        {
            // Only the first pin is used. It is created on the first load, and on later loads its
            // position is moved rather than a second pin being added.
            var currentPin = CustomerMap.Pins.FirstOrDefault();

            if (currentPin == null)
            {
                CustomerMap.Pins.Add(eventArgs.Pin.ToPin(CustomerMap));
            }
            else
            {
                currentPin.Position = eventArgs.Pin.Position;
            }

            // When the navigator has resolutions, the map centers on the pin at the last
            // resolution in the list. When the list is empty, it zooms to the pin point's
            // rectangle instead.
            var resolutionsCount = CustomerMap.Map.Navigator.Resolutions.Count;
            if (resolutionsCount > 0)
            {
                CustomerMap.Map.Navigator.CenterOnAndZoomTo(eventArgs.Pin.Position.ToMapsui(), CustomerMap.Map.Navigator.Resolutions[resolutionsCount - 1]);
            }
            else
            {
                CustomerMap.Map.Navigator.ZoomToBox(eventArgs.Pin.Position.ToMapsui().MRect);
            }
        }

        private void MapClicked(object sender, MapClickedEventArgs e)
        {
            // Read-only mode and multi-tap clicks leave the pin and the view model unchanged.
            if (Resource.Configuration.IsReadonly || e.NumOfTaps != 1)
            {
                return;
            }

            var currentPin = new PinCurrentPosition(e.Point);

            var curPin = CustomerMap.Pins.FirstOrDefault();
            if (curPin == null)
            {
                CustomerMap.Pins.Add(currentPin.ToPin(CustomerMap));
            }
            else
            {
                curPin.Position = e.Point;
            }

            // The tapped point becomes the view model's current pin, and saving is enabled. Undo
            // is enabled only when an original pin exists to return to.
            _customerMapViewModel.CurrentPin = currentPin;
            _customerMapViewModel.CanSave = true;

            if (_customerMapViewModel.OriginalPin != null)
                _customerMapViewModel.CanUndo = true;
        }

        /// <summary>
        /// Recomputed on each access, it combines the rectangles of four positions, commented as
        /// the top, left, bottom and right points, into one rectangle covering them all.
        /// </summary>
        private MRect FranceBox =>
            new MRect(new List<MRect>
            {
                new Position(51.076871, 2.543169).ToMapsui().MRect, // Top Position
                new Position(48.336860, -4.769774).ToMapsui().MRect, // Left Position
                new Position(42.444768, 3.156301).ToMapsui().MRect, // Bottom Position
                new Position(44.073757, 7.706418).ToMapsui().MRect // Right Position
            });
    }
}
