/*
 * How an attachment is shown. Each value has a Localized key of the same name, and zero is
 * Unknown.
 */
using Velvivio.Toolkit.Attributes;

namespace Velvivio.Model.Document.Attachment
{
    public enum AttachmentDisplayTypeEnum
    {
        [Localized("Unknown")] Unknown = 0,
        [Localized("Thumbnail")] Thumbnail = 1,
        [Localized("FillPage")] FillPage = 2
    }
}
