/*
 * Maps a custom field's type text to its enum. Only the exact lowercase "text" matches; anything
 * else, null included, gives Unknown.
 */
namespace Velvivio.Model.CustomField.FieldType
{
    public static class CustomFieldTypeHelper
    {
        private const string Text = "text";

        public static CustomFieldTypeEnum ToEnum(string fieldType)
        {
            return fieldType switch
            {
                Text => CustomFieldTypeEnum.Text,
                _ => CustomFieldTypeEnum.Unknown
            };
        }
    }
}
