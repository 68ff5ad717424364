/*
 * Attachment file kinds. Zero is Pdf and Unknown is the last value, 7, so a default FileTypeEnum
 * is Pdf, not Unknown.
 */
namespace Velvivio.Model.Document.Attachment
{
    public enum FileTypeEnum
    {
        Pdf = 0,
        Picture = 1,
        Document = 2,
        Spreadsheet = 3,
        OpenDocument = 4,
        OpenSpreadsheet = 5,
        Text = 6,
        Unknown = 7
    }
}
