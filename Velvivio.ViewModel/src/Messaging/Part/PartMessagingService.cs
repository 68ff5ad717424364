using System;
using Velvivio.Toolkit.Messaging;
using Velvivio.ViewModel.Part.Search;

namespace Velvivio.ViewModel.Messaging.Part
{
    /// <summary>
    /// Defines the messaging service for the part project.
    /// </summary>
    public class PartMessagingService : IPartMessagingService
    {
        /// <summary>
        /// Defines the unique subscriber used to bind and unbind the messages.
        /// </summary>
        private static readonly object UniqueSubscriber = new object();

        
        /// <summary>
        /// Defines the <see cref="IMessagingService"/> used by the sending / receiving messaging methods.
        /// </summary>
        private readonly IMessagingService _messagingService;


        /// <summary>
        /// Instantiates a new instance of the <see cref="PartMessagingService"/> class with its required dependencies.
        /// </summary>
        /// <param name="messagingService">Defines the <see cref="IMessagingService"/> used by the sending / receiving messaging methods.</param>
        public PartMessagingService(IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }


        /// <summary>
        /// Binds the given delegate to the "part manufacturer selected" event.
        /// </summary>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindPartManufacturerSelected(Action<IPartSearchFilterByManufacturerViewModel, string> callback)
        {
            // Replaces any earlier binding held by the shared static subscriber, so only the
            // latest callback is kept.
            UnbindPartManufacturerSelected();
            // Type arguments must stay identical to those in Send and Unsubscribe, or messages and
            // unbinds miss this subscription.
            _messagingService.Subscribe<IPartSearchFilterByManufacturerViewModel, string>(
                UniqueSubscriber,
                "PART_MANUFACTURER",
                (sender, arg) =>
                {
                    // One-shot: the binding is removed before the callback runs, so a second
                    // selection is ignored until bound again.
                    UnbindPartManufacturerSelected();
                    callback?.Invoke(sender, arg);
                });
        }


        /// <summary>
        /// Publishes a "part manufacturer selected" event.
        /// </summary>
        /// <param name="sender">Defines the instance that initiated the publication.</param>
        /// <param name="manufacturer">Defines the selected manufacturer.</param>
        public void OnPartManufacturerSelected(IPartSearchFilterByManufacturerViewModel sender, string manufacturer)
        {
            // A null manufacturer string is passed through unchanged to the bound callback.
            _messagingService.Send(sender, "PART_MANUFACTURER", manufacturer);
        }


        /// <summary>
        /// Unbinds the delegate bound to the "part manufacturer selected" channel.
        /// </summary>
        private void UnbindPartManufacturerSelected()
        {
            _messagingService.Unsubscribe<IPartSearchFilterByManufacturerViewModel, string>(
                UniqueSubscriber,
                "PART_MANUFACTURER");
        }
    }
}
