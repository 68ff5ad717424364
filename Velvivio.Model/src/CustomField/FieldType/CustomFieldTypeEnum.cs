/*
 * The kind of value a custom field holds: zero is Unknown, and Text is the only other kind.
 */
namespace Velvivio.Model.CustomField.FieldType
{
    public enum CustomFieldTypeEnum
    {
        Unknown = 0,
        Text = 1
    }
}
