/*
 * Contract for a PDF content editor that can be shown as a popup and exposes loading, busy and
 * edited flags.
 */
namespace Velvivio.ViewModel.Attachment
{
    public interface IAttachmentEditContentPdfViewModel
    {
        void Initialize(bool showAsPopup);

        bool IsLoading { get; set; }

        bool IsActionRunning { get; set; }

        bool IsEdited { get; set; }
    }
}
