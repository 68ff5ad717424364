/*
 * Implements a hidden tap counter that flips developer mode after repeated Toggle calls and shows
 * countdown toasts along the way. Toggle reads the stored flag and passes Notify the messages for
 * the opposite state. Notify counts calls in _currentStep, which is shared by both directions and
 * lasts only as long as this instance. Set saves the flag and, when disabling, also forces the
 * server type back to Prod.
 */
using Velvivio.Resource;
using Velvivio.Service.Settings;
using Velvivio.Toolkit.UserMessage;
using System.Threading.Tasks;
using Velvivio.Model.Settings;

namespace Velvivio.Service.Developer
{
    public class DeveloperModeManager : IDeveloperModeManager
    {
        private readonly IUserMessageManager _userMessageManager;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Counts the Toggle calls made so far; only a completed switch resets it to 0.
        /// </summary>
        private int _currentStep;

        private const int NUMBER_STEPS_FOR_DEVELOPER_MODE = 6;

        public DeveloperModeManager(IUserMessageManager userMessageManager, ISettingsService settingsService)
        {
            _userMessageManager = userMessageManager;
            _settingsService = settingsService;
        }

        public async Task Toggle()
        {
            if (await _settingsService.GetDeveloperMode()) {
                await Notify(AppResources.YouAreNotDeveloper, AppResources.ThereAreStillStepsToBeNotDeveloper, AppResources.ThereAreStillStepToBeNotDeveloper, true);
                return;
            }
            
            await Notify(AppResources.YouAreDeveloper, AppResources.ThereAreStillStepsToBeDeveloper, AppResources.ThereAreStillStepToBeDeveloper, false);
        }

        public async Task<bool> IsEnabled()
        {
            return await _settingsService.GetDeveloperMode();
        }

        public async Task Set(bool isEnabled)
        {
            await _settingsService.SetDeveloperMode(isEnabled);
            if (!isEnabled) {
                await _settingsService.SetServerType(ServerTypeEnum.Prod);
            }
        }

        private async Task Notify(string successMessage, string remainingStepsMessage, string remainingStepMessage, bool isDeveloperModeIsEnabled)
        {
            // Trace from 0: steps 0 and 1 show nothing, steps 2 to 4 show the plural message with
            // 4, 3 and 2, step 5 shows the singular message, and the seventh call (step 6)
            // performs the switch.
            if (_currentStep >= NUMBER_STEPS_FOR_DEVELOPER_MODE) {
                _userMessageManager.Notifier.ShowToast(successMessage);
                // The flag passed in is the current state, so negating it switches to the opposite
                // one.
                await Set(!isDeveloperModeIsEnabled);
                _currentStep = 0;
                return;
            }

            int nbSteps = NUMBER_STEPS_FOR_DEVELOPER_MODE - _currentStep;
            if (nbSteps > 1 && nbSteps <= NUMBER_STEPS_FOR_DEVELOPER_MODE - 2) {
                _userMessageManager.Notifier.ShowToast(string.Format(remainingStepsMessage, nbSteps));
            }
            else if (nbSteps == 1) {
                _userMessageManager.Notifier.ShowToast(remainingStepMessage);
            }

            _currentStep++;
        }
    }
}
