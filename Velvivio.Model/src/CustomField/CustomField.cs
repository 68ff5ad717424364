/*
 * Immutable domain form of a custom field. The constructor stores its eight arguments as get-only
 * properties, so no value can change after construction. It carries a Guid id and typed enums,
 * where the JSON and raw forms keep plain strings.
 */
using System;
using Velvivio.Model.CustomField.Assignment;
using Velvivio.Model.CustomField.FieldType;

namespace Velvivio.Model.CustomField
{
    public class CustomField : ICustomField
    {
        public CustomField(Guid id, string internalName, string name, CustomFieldTypeEnum fieldType, CustomFieldAssignmentEnum assignment, bool isHighlighted, bool isDisplayedOnMobile, int? maximumLength)
        {
            Id = id;
            InternalName = internalName;
            Name = name;
            FieldType = fieldType;
            Assignment = assignment;
            IsHighlighted = isHighlighted;
            IsDisplayedOnMobile = isDisplayedOnMobile;
            MaximumLength = maximumLength;
        }

        public Guid Id { get; }

        public string InternalName { get; }

        public string Name { get; }

        public CustomFieldTypeEnum FieldType { get; }

        public CustomFieldAssignmentEnum Assignment { get; }

        public bool IsHighlighted { get; }

        public bool IsDisplayedOnMobile { get; }

        /// <summary>
        /// Null means no maximum length was given. The constructor stores the value as passed, with
        /// no range check.
        /// </summary>
        public int? MaximumLength { get; }
    }
}
