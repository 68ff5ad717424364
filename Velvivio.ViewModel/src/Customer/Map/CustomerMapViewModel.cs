using Velvivio.Model.Customer;
using Velvivio.Model.Geocoding;
using Velvivio.Resource;
using Velvivio.Service.Customer;
using Velvivio.Service.Geocoding;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Customer.Event;
using Velvivio.ViewModel.Messaging.Customer;
using Velvivio.ViewModel.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Customer.Map
{
  /// <summary>
  /// Places a customer's intervention site on the map. The pin comes from the saved point, the
  /// geocoded address or the device, and the user can undo or save it.
  /// </summary>
  public class CustomerMapViewModel : ViewModelBase, ICustomerMapViewModel
  {
    #region Fields

    private readonly ICustomerService _customerService;
    private readonly ICustomerMessagingService _customerMessagingService;
    private readonly IGeocodingService _geocodingService;
    private readonly INavigationManager _navigationManager;
    private readonly IUserMessageManager _userMessageManager;

    private ICustomerInfo _customerInfo;

    private bool _isActionRunning;
    private bool _canUndo;
    private bool _canSave;

    #endregion Fields

    #region Events

    public event MapLoadingDelegate MapLoading;

    #endregion Events

    #region Constructor

    public CustomerMapViewModel(ICustomerService customerService,
                                ICustomerMessagingService customerMessagingService,
                                IGeocodingService geocodingService,
                                INavigationManager navigationManager,
                                IUserMessageManager userMessageManager)
    {
      _customerService = customerService;
      _customerMessagingService = customerMessagingService;
      _geocodingService = geocodingService;
      _navigationManager = navigationManager;
      _userMessageManager = userMessageManager;

      // Save is blocked in read-only configuration and while the map is loading. The other
      // commands have no such guard.
      SaveCommand = new AsyncCommand(Save, () => !Configuration.IsReadonly && !IsActionRunning);
      GeolocateDeviceCommand = new AsyncCommand(GeolocateDevice);
      GeolocateAddressCommand = new AsyncCommand(GeolocateAddress);
      UndoCommand = new Command(Undo);
    }

    #endregion Constructor

    #region Properties

    #region IsActionRunning

    public bool IsActionRunning
    {
      get => _isActionRunning;
      set
      {
        _isActionRunning = value;
        RaisePropertyChanged();
        SaveCommand?.ChangeCanExecute();
      }
    }

    #endregion IsActionRunning

    #region CanSave

    public bool CanSave
    {
      get => _canSave;
      set
      {
        _canSave = value;
        RaisePropertyChanged();
      }
    }

    #endregion CanSave

    #region CanUndo

    public bool CanUndo
    {
      get => _canUndo;
      set
      {
        _canUndo = value;
        RaisePropertyChanged();
      }
    }

    #endregion CanUndo

    #region OriginalPin

    public IPinExtended OriginalPin { get; private set; }

    #endregion OriginalPin

    #region CurrentPin

    public IPinExtended CurrentPin { get; set; }

    #endregion CurrentPin

    #region SaveCommand

    public IAsyncCommand SaveCommand { get; }

    #endregion SaveCommand

    #region GeolocateDeviceCommand

    public IAsyncCommand GeolocateDeviceCommand { get; }

    #endregion GeolocateDeviceCommand

    #region GeolocateAddressCommand

    public IAsyncCommand GeolocateAddressCommand { get; }

    #endregion GeolocateAddressCommand

    #region UndoCommand

    public ICommand UndoCommand { get; }

    #endregion UndoCommand

    #endregion Properties

    #region Public Method

    /// <summary>
    /// Called by the view right before loadding the map
    /// </summary>
    /// <param name="customerInfo">The customerInfo from which the map is to be loaded</param>
    public void Initialize(ICustomerInfo customerInfo)
    {
      _customerInfo = customerInfo;
    }

    /// <summary>
    /// Called by the view at the end of its the initiation to load the map.
    /// </summary>
    public async Task LoadMap()
    {
      //To put a progression bar on the screen
      IsActionRunning = true;

      try
      {
        // With no customer the map cannot be built, so the user is told and sent back.
        if (_customerInfo is null)
        {
          await _userMessageManager.Dialog.DisplayAlert(AppResources.CustomerMapViewTitle, AppResources.UnableDisplayCustomerMap, AppResources.Ok);
          await _navigationManager.ShowPrevious();
          return;
        }
        // Check if the user has already saved a point for this customer.
        if (_customerInfo.InterventionPlaceLocation is not null)
        {
          // A saved point is already stored, so saving is off until the pin moves. OriginalPin is
          // set only on this path, so Undo does something only here.
          CurrentPin = new PinCurrentPosition(_customerInfo.InterventionPlaceLocation);
          CanSave = false;
          OriginalPin = CurrentPin;
        }
        // Look up for the intervention address of this customer
        else
        {
          var location = await _geocodingService.GetLocation(_customerInfo.InterventionAddress).RunOnThread();

          if (!location.IsEmpty)
          {
            // A geocoded pin is not stored yet, so it can be saved straight away.
            CurrentPin = new PinCurrentPosition(location.Location);
            CanSave = true;
          }
          else
          {
            await _userMessageManager.Dialog.DisplayAlert(AppResources.CustomerMapViewTitle, AppResources.UnableGetInterventionAddressLocation, AppResources.Ok);
            CanSave = false;
          }
        }

        // Call the view to load the map
        if (CurrentPin is not null)
        {
          // The map is drawn only when a pin exists. If geocoding fails, the view receives
          // nothing.
          MapLoading?.Invoke(this, new EventMapArgs(CurrentPin));
        }
      }
      finally
      {
        IsActionRunning = false;
      }
    }

    #endregion Public Method

    #region Private Method

    #region Cammands

    /// <summary>
    /// Update the intervention location saved for this customer (with <see cref="CurrentPin"/> argument).
    /// Send a notification to every view about the modification and return to the previous view
    /// </summary>
    private async Task Save()
    {
      // Check if the pin activated is not null
      if (CurrentPin is null)
      {
        _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
        return;
      }

      // The new location is written into _customerInfo before the update call.
      _customerInfo.InterventionPlaceLocation = CurrentPin.ToLocation();
      if (await _customerService.UpdateInterventionPlaceLocation(_customerInfo).RunOnThread())
      {
        // Notification to every view
        _customerMessagingService.OnCustomerUpdate(this, _customerInfo);

        _userMessageManager.Notifier.ShowSnackbar(AppResources.ChangesSaved);

        await _navigationManager.ShowPrevious();
      }
      else
      {
        _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
      }
    }

    /// <summary>
    /// Get the location of the device, Send a notification to the view to update the map
    /// </summary>
    private async Task GeolocateDevice()
    {
      // Requests high accuracy and gives up after 30 seconds. IsRight marks a successful result.
      var location = await _geocodingService.GetCurrentLocation(
        GeolocationAccuracy.High,
        System.TimeSpan.FromSeconds(30)
      ).RunOnThread();

      // Check if an error has occured during geolocating operation
      if (location.IsRight)
      {
        CurrentPin = new PinCurrentPosition(location.R.Location);

        // Change manualy the Position because the event does't trigger itself due to distance parameters in View
        CanSave = true;
        // Setting these flags directly lets save and undo be enabled at once, without waiting for
        // the view's position event.
        CanUndo = true;

        // The event redraws the map at the new pin.
        MapLoading?.Invoke(this, new EventMapArgs(CurrentPin));
      }
      else
      {
        _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableGetDeviceLocation);
      }
    }

    /// <summary>
    /// Get the location of the intervention customer address, Send a notification to the view to update the map
    /// </summary>
    private async Task GeolocateAddress()
    {
      var location = await _geocodingService.GetLocation(_customerInfo.InterventionAddress).RunOnThread();

      // Check if an error has occured in geolocating function
      if (!location.IsEmpty)
      {
        CurrentPin = new PinCurrentPosition(location.Location);

        // Change manualy the Position because the event does't trigger itself due to distance parameters in View
        CanSave = true;
        CanUndo = true;

        MapLoading?.Invoke(this, new EventMapArgs(CurrentPin));
      }
      else
      {
        _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableGetInterventionAddressLocation);
      }
    }

    /// <summary>
    /// Change back the <see cref="CurrentPin"/> to <see cref="OriginalPin"/>
    /// And send a notification to the View to update the map
    /// </summary>
    private void Undo()
    {
      // Without a saved point there is nothing to return to, so Undo does nothing. CurrentPin is
      // not changed here; only the view is told to show OriginalPin.
      if (OriginalPin is not null)
      {
        CanSave = false;
        CanUndo = false;

        MapLoading?.Invoke(this, new EventMapArgs(OriginalPin));
      }
    }
    #endregion

    #endregion Private Method
  }
}
