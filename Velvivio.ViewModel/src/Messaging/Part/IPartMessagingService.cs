/*
 * Declares one Bind and On pair reporting a manufacturer string from the part search filter view
 * model.
 */
using Velvivio.ViewModel.Part;
using Velvivio.ViewModel.Part.Search;
using System;

namespace Velvivio.ViewModel.Messaging.Part
{
    public interface IPartMessagingService
    {
        void BindPartManufacturerSelected(Action<IPartSearchFilterByManufacturerViewModel, string> callback);

        void OnPartManufacturerSelected(IPartSearchFilterByManufacturerViewModel sender, string manufacturer);
    }
}
