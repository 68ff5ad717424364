/*
 * Hosts five tabs for one intervention (customer requests, internal notes, equipment, attachments
 * and custom fields) and keeps their view models and tab badges in step with the intervention
 * passed to Initialize. Initialize stores the intervention and hands it, with the connected user,
 * to three of the tab view models. On Android it fetches the badge values at once; on iOS the same
 * values are fetched in the first OnAppearing after Initialize. While the page is shown, switching
 * tabs reloads the equipment, attachments or custom fields tab from the stored intervention.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Intervention;
using Velvivio.Model.View.Popup;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Intervention.CustomField;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.Service.User;
using Velvivio.Toolkit.Extensions;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;

namespace Velvivio.View.Intervention.Detail
{
    public partial class InterventionDetailPopup : TabbedPage, IInterventionDetailPopup
    {
        private readonly IUserService _userService;
        private readonly IInterventionEquipmentService _equipmentService;
        private readonly IInterventionAttachmentService _attachmentService;
        private readonly IInterventionCustomFieldService _customFieldService;
        private readonly INavigationManager _navigationManager;
        private readonly InterventionDetailCustomerRequestsPopup _customerRequestsPopup;
        private readonly InterventionDetailInternalNotesPopup _internalNotesPopup;
        private readonly InterventionDetailAttachmentsPopup _attachmentsPopup;
        private readonly InterventionDetailEquipmentsPopup _equipmentsPopup;
        private readonly InterventionDetailCustomFieldsPopup _customFieldsPopup;
        /// <summary>
        /// Null until Initialize runs; RefreshView and the iOS badge path do nothing while it is
        /// null.
        /// </summary>
        private IIntervention _intervention;
        /// <summary>
        /// Set true by Initialize and cleared by every OnAppearing, so the iOS badge fetch runs
        /// once per Initialize rather than on every reappearance.
        /// </summary>
        private bool _isFirstAppearing = true;

        public InterventionDetailPopup(IUserService userService, IInterventionEquipmentService equipmentService, IInterventionAttachmentService attachmentService, IInterventionCustomFieldService customFieldService, INavigationManager navigationManager, InterventionDetailCustomerRequestsPopup customerRequestsPopup, InterventionDetailInternalNotesPopup internalNotesPopup, InterventionDetailAttachmentsPopup attachmentsPopup, InterventionDetailEquipmentsPopup equipmentsPopup, InterventionDetailCustomFieldsPopup customFieldsPopup)
        {
            InitializeComponent();
            _userService = userService;
            _equipmentService = equipmentService;
            _attachmentService = attachmentService;
            _customFieldService = customFieldService;
            _navigationManager = navigationManager;
            _customerRequestsPopup = customerRequestsPopup;
            _internalNotesPopup = internalNotesPopup;
            _attachmentsPopup = attachmentsPopup;
            _equipmentsPopup = equipmentsPopup;
            _customFieldsPopup = customFieldsPopup;
            // Tab order follows these Add calls: customer requests, internal notes, equipment,
            // attachments, custom fields.
            Children.Add(_customerRequestsPopup);
            Children.Add(_internalNotesPopup);
            Children.Add(_equipmentsPopup);
            Children.Add(_attachmentsPopup);
            Children.Add(_customFieldsPopup);

            // Selected here, before OnAppearing attaches OnCurrentPageChanged, so this initial
            // selection does not trigger RefreshView.
            CurrentPage = _customerRequestsPopup;
        }

        /// <summary>
        /// Can be called again on the same instance for another intervention; it replaces the
        /// stored intervention and rearms the iOS first-appearance fetch.
        /// </summary>
        public void Initialize(IIntervention intervention)
        {
            _isFirstAppearing = true;
            _intervention = intervention;
            // The user fetch runs asynchronously and Initialize returns before it completes; a
            // faulted task or a result whose IsRight is false leaves the three view models
            // untouched.
            _userService.GetConnectedUser().ContinueWith(e =>
            {
                if (e.IsCompletedSuccessfully && e.Result.IsRight)
                {
                    // The continuation may run off the UI thread, so the view-model updates are
                    // marshalled to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _customerRequestsPopup.ViewModel.Initialize(e.Result.R, intervention);
                        _internalNotesPopup.ViewModel.Initialize(e.Result.R, intervention);
                        _customFieldsPopup.ViewModel.Initialize(e.Result.R, intervention);
                    });
                }
            });
            if (Device.RuntimePlatform == Device.Android)
            {
                // The notes badge is a flag, true only when the notes still hold text after
                // EnsureValidHtml; the other three badges are counts.
                _internalNotesPopup.SetBadge(!intervention.InternalNotes.EnsureValidHtml().IsNullOrEmpty());
                // Each count request is independent, and a failed request leaves its badge as it
                // was, with no error shown.
                _equipmentService.Get(intervention.Id).ContinueWith(e =>
                {
                    if (e.IsCompletedSuccessfully)
                    {
                        Device.BeginInvokeOnMainThread(() => _equipmentsPopup.SetBadge(e.Result.Count));
                    }
                });
                _attachmentService.GetByInterventionId(intervention.Id).ContinueWith(a =>
                {
                    if (a.IsCompletedSuccessfully)
                    {
                        Device.BeginInvokeOnMainThread(() => _attachmentsPopup.SetBadge(a.Result.Count));
                    }
                });
                _customFieldService.GetByInterventionId(intervention.Id).ContinueWith(e =>
                {
                    if (e.IsCompletedSuccessfully)
                    {
                        // Only fields flagged IsDisplayedOnMobile are counted, e.g. five fields
                        // with two shown on mobile give a badge of 2.
                        Device.BeginInvokeOnMainThread(() => _customFieldsPopup.SetBadge(e.Result.Count(f => f.IsDisplayedOnMobile)));
                    }
                });
            }
        }

        protected override void OnAppearing()
        {
            // Paired with the removal in OnDisappearing, so repeated appearances do not stack
            // handlers.
            CurrentPageChanged += OnCurrentPageChanged;
            // Mirrors the Android badge loading in Initialize but reads the stored intervention;
            // it is skipped when Initialize has not been called.
            if (Device.RuntimePlatform == Device.iOS && _isFirstAppearing && _intervention != null)
            {
                _internalNotesPopup.SetBadge(!_intervention.InternalNotes.EnsureValidHtml().IsNullOrEmpty());
                _equipmentService.Get(_intervention.Id).ContinueWith(e =>
                {
                    if (e.IsCompletedSuccessfully)
                    {
                        Device.BeginInvokeOnMainThread(() => _equipmentsPopup.SetBadge(e.Result.Count));
                    }
                });
                _attachmentService.GetByInterventionId(_intervention.Id).ContinueWith(a =>
                {
                    if (a.IsCompletedSuccessfully)
                    {
                        Device.BeginInvokeOnMainThread(() => _attachmentsPopup.SetBadge(a.Result.Count));
                    }
                });
                _customFieldService.GetByInterventionId(_intervention.Id).ContinueWith(e =>
                {
                    if (e.IsCompletedSuccessfully)
                    {
                        Device.BeginInvokeOnMainThread(() => _customFieldsPopup.SetBadge(e.Result.Count(f => f.IsDisplayedOnMobile)));
                    }
                });
            }
            // Cleared on every platform, though only the iOS branch above reads it.
            _isFirstAppearing = false;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            CurrentPageChanged -= OnCurrentPageChanged;
            base.OnDisappearing();
        }

        /// <summary>
        /// Returning true marks the back press as handled, so if ClosePopup throws, the exception
        /// is dropped and the default back navigation does not run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                _navigationManager.ClosePopup();
                return base.OnBackButtonPressed();
            }
            catch (Exception)
            {
                // ignored
                return true;
            }
        }

        private async void OnCurrentPageChanged(object sender, EventArgs e)
        {
            await RefreshView();
        }

        /// <summary>
        /// Reloads only the selected tab; the customer requests and internal notes tabs get their
        /// data from Initialize and are not reloaded here.
        /// </summary>
        private async Task RefreshView()
        {
            if (_intervention == null)
            {
                return;
            }
            if (CurrentPage == _attachmentsPopup)
            {
                await _attachmentsPopup.ViewModel.LoadAttachments(_intervention);
            }
            else if (CurrentPage == _equipmentsPopup)
            {
                await _equipmentsPopup.ViewModel.LoadEquipments(_intervention);
            }
            else if (CurrentPage == _customFieldsPopup)
            {
                // Takes no intervention; the custom fields view model works from what it received
                // in its own Initialize call.
                await _customFieldsPopup.ViewModel.LoadCustomFields();
            }
        }
    }
}
