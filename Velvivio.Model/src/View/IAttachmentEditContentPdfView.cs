/*
 * A view that can show as a popup and is set up from PDF content given as a Stream.
 */
using System.IO;
using Velvivio.Model.View.Popup;

namespace Velvivio.Model.View
{
    /// <summary>
    /// ICleanupView and ICleanupPopup both declare void Cleanup(), so one public method satisfies
    /// both.
    /// </summary>
    public interface IAttachmentEditContentPdfView : IView, IPopup, ICleanupView, ICleanupPopup
    {
        CustomInitialization Initialization(Stream content, 
                                            bool showAsPopup);
    }
}
