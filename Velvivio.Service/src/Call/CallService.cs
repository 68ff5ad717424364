/*
 * Dials a customer phone number through the Xamarin.Essentials dialer, choosing among several
 * numbers by label. Entries without a number are dropped first. If none are left, an
 * unknown-number snackbar is shown; if one is left, it is dialed directly; if two or more are
 * left, an action sheet opens and the picked label selects the number to dial. Dialer failures are
 * caught inside, so the returned task does not throw for them.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Phone;
using Velvivio.Resource;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Xamarin.Essentials;

namespace Velvivio.Service.Call
{
    public class CallService : ICallService
    {
        private readonly IUserMessageManager _userMessageManager;
        
        public CallService(IUserMessageManager userMessageManager)
        {
            _userMessageManager = userMessageManager;
        }
        
        public async Task Dial(IEnumerable<IPhoneNumber> phoneNumbers)
        {
            //exclude all with empty phone number
            var numbersFiltered = phoneNumbers
                .Where(x => !x.PhoneNumber.IsNullOrEmpty())
                .ToList();
            if (!numbersFiltered.Any())
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnknownPhoneNumber);
                return;
            }

            // Only FeatureNotSupportedException gives the user feedback; ArgumentNullException and
            // every other exception end the call silently.
            try
            {
                // Labels keep the order of the filtered list and become the sheet buttons. Their
                // count, not the number of distinct labels, decides whether the user is asked.
                var labels = numbersFiltered.Select(x => x.Label).ToArray();

                if (labels.Length == 1)
                {
                    var phoneNumber = numbersFiltered.Select(x => x.PhoneNumber).First();
                    if (phoneNumber.IsNullOrEmpty())
                    {
                        _userMessageManager.Notifier.ShowSnackbar(AppResources.UnknownPhoneNumber);
                        return;
                    }
                    
                    PhoneDialer.Open(phoneNumber!);
                }
                else
                {
                    // The sheet is titled CallCustomer, uses ActionNothing as its cancel text and
                    // shows one button per label. Awaiting it keeps the method suspended until the
                    // user picks a button or dismisses the sheet.
                    var action = await _userMessageManager.Dialog.DisplayActionSheet(
                        AppResources.CallCustomer,
                        AppResources.ActionNothing, null,
                        labels);

                    var actionHandled = ActionSheetHelper.Convert(action);
                    switch (actionHandled)
                    {
                        // Dismissing the sheet, by its cancel text (Nothing) or back (Null),
                        // dials nothing and shows no message.
                        case ActionSheetEnum.Nothing:
                        case ActionSheetEnum.Null:
                            break;
                        default:
                            //find phone number
                            var phoneNumber = numbersFiltered.FirstOrDefault(x => x.Label == action);
                            if (phoneNumber == null || phoneNumber.PhoneNumber.IsNullOrEmpty())
                            {
                                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnknownPhoneNumber);
                                return;
                            }

                            PhoneDialer.Open(phoneNumber.PhoneNumber!);
                            break;
                    }
                }
            }
            catch (ArgumentNullException)
            {
            }
            catch (FeatureNotSupportedException)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.PhoneDialerNotSupported);
            }
            catch (Exception)
            {
                // Other error has occurred.
            }
        }
    }
}
