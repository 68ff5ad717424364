/*
 * Converts attachment display types between the enum and the wire strings thumbnail and fill_page,
 * in both directions. AsString and ToEnum undo each other for these two values; any other enum
 * value gives an empty string, and any other string gives Unknown. Index lookup and the list of
 * names both go through one shared EnumHelper, which is given a predicate that matches only
 * Unknown.
 */
using Velvivio.Toolkit.Enum;
using System.Collections.Generic;

namespace Velvivio.Model.Document.Attachment
{
    public static class AttachmentDisplayTypeHelper
    {
        private const string Thumbnail = "thumbnail";
        private const string FillPage = "fill_page";
        private static readonly EnumHelper<AttachmentDisplayTypeEnum> EnumHelper = new EnumHelper<AttachmentDisplayTypeEnum>(x => x == AttachmentDisplayTypeEnum.Unknown);

        public static string AsString(this AttachmentDisplayTypeEnum displayType) =>
            displayType switch
            {
                AttachmentDisplayTypeEnum.Thumbnail => Thumbnail,
                AttachmentDisplayTypeEnum.FillPage => FillPage,
                _ => string.Empty
            };

        /// <summary>
        /// Matching is exact and case-sensitive, so "Thumbnail" yields Unknown. A null input also
        /// falls through to Unknown.
        /// </summary>
        public static AttachmentDisplayTypeEnum ToEnum(string displayType) =>
            displayType switch
            {
                Thumbnail => AttachmentDisplayTypeEnum.Thumbnail,
                FillPage => AttachmentDisplayTypeEnum.FillPage,
                _ => AttachmentDisplayTypeEnum.Unknown
            };
        public static AttachmentDisplayTypeEnum ConvertIndexToEnum(int index) => EnumHelper.ConvertIndexToEnum(index);

        public static IList<string> DisplayTypes => EnumHelper.ToList();
    }
}
