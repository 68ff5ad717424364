/*
 * Maps a custom field's assignment text to its enum. Only the exact lowercase "intervention"
 * matches; any other value, null included, gives Unknown.
 */
namespace Velvivio.Model.CustomField.Assignment
{
    public static class CustomFieldAssignmentHelper
    {
        private const string Intervention = "intervention";

        public static CustomFieldAssignmentEnum ToEnum(string assignment)
        {
            return assignment switch
            {
                Intervention => CustomFieldAssignmentEnum.Intervention,
                _ => CustomFieldAssignmentEnum.Unknown
            };
        }
    }
}
