/*
 * Maps file extensions to file type values, then maps file types to icon CSS class names and to
 * whether a file may be added to an appendix.
 */
namespace Velvivio.Model.Document.Attachment
{
    public static class FileTypeHelper
    {
        /// <summary>
        /// Word-processing types share one icon, and so do spreadsheet types, whatever their
        /// format. Unknown and any unlisted value get the generic file icon.
        /// </summary>
        public static string AsIcon(this FileTypeEnum fileType) =>
            fileType switch
            {
                FileTypeEnum.Pdf => "fa-file-pdf-o",
                FileTypeEnum.Picture => "fa-file-image-o",
                FileTypeEnum.Document or FileTypeEnum.OpenDocument => "fa-file-word-o",
                FileTypeEnum.Spreadsheet or FileTypeEnum.OpenSpreadsheet => "fa-file-excel-o",
                FileTypeEnum.Text => "fa-file-text-o",
                _ => "fa-file-o"
            };

        /// <summary>
        /// The extension must include its leading dot and be lowercase: ".PDF" and "pdf" both give
        /// Unknown. Null and unlisted extensions give Unknown too.
        /// </summary>
        public static FileTypeEnum ToEnum(string fileExtension) =>
            fileExtension switch
            {
                ".jpg" or ".png" or ".jpeg" => FileTypeEnum.Picture,
                ".xls" or ".xlsx" => FileTypeEnum.Spreadsheet,
                ".doc" or ".docx" => FileTypeEnum.Document,
                ".rtf" or ".txt" => FileTypeEnum.Text,
                ".ods" => FileTypeEnum.OpenSpreadsheet,
                ".odt" => FileTypeEnum.OpenDocument,
                ".pdf" => FileTypeEnum.Pdf,
                _ => FileTypeEnum.Unknown
            };
        /// <summary>
        /// Only Pdf, Document, Picture and Text return true. OpenDocument and the spreadsheet types
        /// return false even though they have icons.
        /// </summary>
        public static bool CanAddedInAppendix(this FileTypeEnum fileType) =>
            fileType switch
            {
                FileTypeEnum.Pdf => true,
                FileTypeEnum.Document => true,
                FileTypeEnum.Picture => true,
                FileTypeEnum.Text => true,
                _ => false
            };
    }
}
