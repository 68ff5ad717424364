/*
 * One custom field's value on an intervention, where only Value is settable. Clone returns another
 * instance, and ToJson yields an InterventionCustomFieldJson, not a string.
 */
using Velvivio.Model.Intervention.CustomField.Json;
using System;

namespace Velvivio.Model.Intervention.CustomField
{
    public interface IInterventionCustomField
    {
        Guid InterventionId { get; }

        string InternalName { get; }

        string Name { get; }

        string Value { get; set; }

        bool IsDisplayedOnMobile { get; }

        IInterventionCustomField Clone();

        InterventionCustomFieldJson ToJson();
    }
}
