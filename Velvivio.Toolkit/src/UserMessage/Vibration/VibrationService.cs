/*
 * Triggers one device vibration and catches every exception, including
 * FeatureNotSupportedException, so callers never see a failure.
 */
using System;
using Xamarin.Essentials;

namespace Velvivio.Toolkit.UserMessage.Vibration {
    public class VibrationService : IVibrationService {
        #region Public methods

        public void SendVibration() {
            try {
                Xamarin.Essentials.Vibration.Vibrate();
            } catch (FeatureNotSupportedException) {

            } catch (Exception) {
            }
        }
        #endregion
    }
}
