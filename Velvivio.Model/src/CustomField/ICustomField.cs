/*
 * Read-only definition of a custom field. It has display and internal names, a value kind and a
 * target from the two enums, a highlight flag, a mobile display flag and a nullable length limit.
 */
using Velvivio.Model.CustomField.Assignment;
using Velvivio.Model.CustomField.FieldType;

using System;

namespace Velvivio.Model.CustomField
{
    public interface ICustomField
    {
        Guid Id { get; }

        string Name { get; }

        string InternalName { get; }

        CustomFieldTypeEnum FieldType { get; }

        CustomFieldAssignmentEnum Assignment { get; }

        bool IsHighlighted { get; }

        bool IsDisplayedOnMobile { get; }

        int? MaximumLength { get; }
    }
}
