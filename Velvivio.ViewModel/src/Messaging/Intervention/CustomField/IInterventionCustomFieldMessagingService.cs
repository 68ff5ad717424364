/*
 * Declares one notification and registration pair for updates to an intervention custom field.
 */
using Velvivio.Model.Intervention.CustomField;
using Velvivio.ViewModel.Intervention.Detail;
using System;

namespace Velvivio.ViewModel.Messaging.Intervention.CustomField
{
    public interface IInterventionCustomFieldMessagingService
    {
        void OnCustomFieldUpdated(IInterventionCustomFieldViewModel sender, IInterventionCustomField customField);

        /// <summary>
        /// This registration method takes a subscriber object alongside the callback, which the
        /// other messaging interfaces' Bind methods do not.
        /// </summary>
        void BindCustomFieldUpdated(object subscriber, Action<IInterventionCustomFieldViewModel, IInterventionCustomField> callback);
    }
}
