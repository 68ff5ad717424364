/*
 * Where a custom field applies: zero is Unknown, and Intervention is the only other value.
 */
namespace Velvivio.Model.CustomField.Assignment
{
    public enum CustomFieldAssignmentEnum
    {
        Unknown = 0,
        Intervention = 1
    }
}
