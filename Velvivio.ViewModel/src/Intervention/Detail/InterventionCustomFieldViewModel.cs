/*
 * Presents one intervention custom field with an action sheet for changing or clearing its value.
 * The buttons depend on the read-only configuration, CanUpdateValue and whether a value is
 * present; when none applies, no sheet is shown. Update prompts for text limited to MaximumLength
 * on Text fields, and Delete asks for confirmation and then stores an empty string. Both paths go
 * through UpdateValue, which signals an action in progress and saves a copy with the new value. It
 * then either broadcasts the updated field or clears the in-progress signal and shows an error.
 */
using Velvivio.Model.CustomField.FieldType;
using Velvivio.Model.Intervention.CustomField;
using Velvivio.Resource;
using Velvivio.Service.Intervention.CustomField;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Intervention.CustomField;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Velvivio.ViewModel.Intervention.Detail
{
    public class InterventionCustomFieldViewModel : IInterventionCustomFieldViewModel
    {
        private readonly IInterventionCustomFieldService _customFieldService;
        private readonly IInterventionCustomFieldMessagingService _customFieldMessagingService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IUserMessageManager _userMessageManager;

        public InterventionCustomFieldViewModel(
            IInterventionCustomFieldService customFieldService,
            IInterventionCustomFieldMessagingService customFieldMessagingService,
            IActionInProgressMessagingService actionInProgressMessagingService,
            IUserMessageManager userMessageManager,
            IInterventionCustomField customField,
            CustomFieldTypeEnum fieldType,
            int? maximumLength,
            bool canUpdateValue
        )
        {
            _customFieldService               = customFieldService;
            _customFieldMessagingService      = customFieldMessagingService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _userMessageManager               = userMessageManager;

            FieldType      = fieldType;
            MaximumLength  = maximumLength;
            CanUpdateValue = canUpdateValue;
            CustomField    = customField;
        }

        public IInterventionCustomField CustomField { get; }

        public CustomFieldTypeEnum FieldType { get; }

        public int? MaximumLength { get; }

        public bool CanUpdateValue { get; }

        public string Name => CustomField.Name;

        public string Value => CustomField.Value;

        public async Task DisplayAction()
        {
            var buttons = CreateButtonsAction();
            // An empty button array, as in read-only mode, means the tap does nothing and no sheet
            // appears.
            if (buttons.Length != 0)
            {
                var choice = await _userMessageManager.Dialog.DisplayActionSheet(
                    CustomField.Name,
                    AppResources.ActionNothing,
                    null,
                    buttons
                );
                var actionSheetEnum = ActionSheetHelper.Convert(choice);

                switch (actionSheetEnum)
                {
                    case ActionSheetEnum.Update:
                        // Only Text fields can be edited here. For other types the Update choice
                        // does nothing.
                        if (FieldType == CustomFieldTypeEnum.Text)
                        {
                            // The prompt needs a length limit. A Text field without
                            // MaximumLength is reported as not updatable instead of being prompted
                            // without a limit.
                            if (MaximumLength != null)
                            {
                                var customValue = await _userMessageManager.Dialog.DisplayPrompt(
                                    CustomField.Name,
                                    AppResources.EnterValue + " :",
                                    AppResources.Ok,
                                    AppResources.Cancel,
                                    initialValue: Value,
                                    maxLength: (int)MaximumLength,
                                    keyboard: Keyboard.Text
                                );
                                // A null result means the prompt was cancelled. Entered text goes
                                // through TryTrim before it is saved.
                                if (customValue != null)
                                {
                                    await UpdateValue(customValue.TryTrim());
                                }
                            }
                            else
                            {
                                _userMessageManager.Notifier.ShowSnackbar(
                                    AppResources.UnableUpdateCustomFieldValue
                                );
                            }
                        }

                        break;
                    case ActionSheetEnum.Delete:
                        if (await _userMessageManager.Dialog.DisplayAlert(
                                CustomField.Name,
                                AppResources.ConfirmDeleteCustomFieldValue,
                                AppResources.Ok,
                                AppResources.Cancel
                            )
                        )
                        {
                            // Clearing stores an empty string rather than null. An empty string
                            // also hides the Delete button on the next tap, because
                            // CreateButtonsAction checks string.IsNullOrEmpty.
                            await UpdateValue(string.Empty);
                        }

                        break;
                    // Dismissing the sheet or picking the ActionNothing label closes it silently.
                    case ActionSheetEnum.Nothing:
                    case ActionSheetEnum.Cancel:
                        break;
                    default:
                        // Any other recognised choice shows its own label as the title of a
                        // not-yet-implemented alert.
                        await _userMessageManager.Dialog.DisplayAlert(
                            choice,
                            AppResources.FeatureNotYetImplemented,
                            AppResources.Ok
                        );
                        break;
                }
            }
        }

        /// <summary>
        /// Update needs a writable configuration and CanUpdateValue. Delete needs a writable
        /// configuration and a non-empty Value. For example, an updatable field whose Value is ""
        /// yields only the Update label, while a read-only configuration yields an empty array.
        /// </summary>
        private string[] CreateButtonsAction()
        {
            return new List<string>()
                  .AppendIf(
                       !Configuration.IsReadonly && CanUpdateValue,
                       AppResources.ActionUpdateCustomFieldValue
                   )
                  .AppendIf(
                       !Configuration.IsReadonly && string.IsNullOrEmpty(Value) == false,
                       AppResources.ActionDeleteCustomFieldValue
                   )
                  .ToArray();
        }

        private async Task UpdateValue(string value)
        {
            // The true signal is sent before the service call. Only the failure branch sends
            // false; on success the in-progress state is not cleared here.
            _actionInProgressMessagingService.OnAction(this, true);

            // The new value is set on the object returned by Clone, not on CustomField, and that
            // object is what gets saved and broadcast.
            var customField = CustomField.Clone();
            customField.Value = value;
            if (await _customFieldService.Update(customField)
                                         .RunOnThread())
            {
                // This view model is passed as the sender, along with the saved field carrying the
                // new value.
                _customFieldMessagingService.OnCustomFieldUpdated(this, customField);
            }
            else
            {
                _actionInProgressMessagingService.OnAction(this, false);
                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableUpdateCustomFieldValue);
            }
        }
    }
}
