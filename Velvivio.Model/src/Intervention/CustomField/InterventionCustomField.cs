/*
 * Represents one custom field value attached to an intervention, with a round trip to and from its
 * JSON shape. Only Value can change after construction; the identity and label members are fixed.
 * Clone copies every member into a separate instance, so the copy's Value can be edited without
 * touching the original.
 */
using System;
using Velvivio.Model.Intervention.CustomField.Json;

namespace Velvivio.Model.Intervention.CustomField
{
    public class InterventionCustomField : IInterventionCustomField
    {
        /// <summary>
        /// Rebinds an existing field to the given intervention id and takes every other member from
        /// the source, ignoring the source's own InterventionId; a null source throws
        /// NullReferenceException.
        /// </summary>
        public InterventionCustomField(Guid interventionId, IInterventionCustomField customField) : this(interventionId, customField.InternalName, customField.Name, customField.IsDisplayedOnMobile, customField.Value)
        {
        }

        public InterventionCustomField(Guid interventionId, string internalName, string name, bool isDisplayedOnMobile, string value)
        {
            InterventionId = interventionId;
            InternalName = internalName;
            Name = name;
            Value = value;
            IsDisplayedOnMobile = isDisplayedOnMobile;
        }

        public Guid InterventionId { get; }
        public string InternalName { get; }
        public string Name { get; }
        public bool IsDisplayedOnMobile { get; }
        public string Value { get; set; }

        public IInterventionCustomField Clone()
        {
            return new InterventionCustomField(InterventionId, InternalName, Name, IsDisplayedOnMobile, Value);
        }

        public InterventionCustomFieldJson ToJson()
        {
            return new InterventionCustomFieldJson
            {
                InternalName = InternalName,
                Name = Name,
                Value = Value,
                IsDisplayedOnMobile = IsDisplayedOnMobile
            };
        }

        /// <summary>
        /// The JSON shape has no intervention id, and ToJson leaves it out as well, so the caller
        /// must supply the id here when reading it back.
        /// </summary>
        public static IInterventionCustomField FromJson(Guid interventionId, InterventionCustomFieldJson json)
        {
            return new InterventionCustomField(interventionId, json.InternalName, json.Name, json.IsDisplayedOnMobile, json.Value);
        }
    }
}
