using System;
using System.IO;
using Velvivio.Toolkit.Messaging;
using Velvivio.ViewModel.Signature;

namespace Velvivio.ViewModel.Messaging.Signature
{
    /// <summary>
    /// Defines the messaging service for the signature project.
    /// </summary>
    public class SignatureMessagingService : ISignatureMessagingService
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
        /// Instantiates a new instance of the <see cref="SignatureMessagingService"/> class with its required dependencies.
        /// </summary>
        /// <param name="messagingService">Defines the <see cref="IMessagingService"/> used by the sending / receiving messaging methods.</param>
        public SignatureMessagingService(IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }


        /// <summary>
        /// Binds the given delegate to the "validate signature" event.
        /// </summary>
        /// <param name="callback">Defines the callback to invoke when the event is triggered.</param>
        public void BindValidateSignature(Action<ISignatureViewModel, (Stream image, string signedBy)> callback)
        {
            // Clears any earlier binding first, so at most one delegate per channel is kept for
            // the shared subscriber and a new bind replaces the previous one.
            UnbindValidateSignature();
            
            // The subscription types must match those used by Send and Unsubscribe exactly, here
            // the tuple (Stream, string); a different type pair is a different channel.
            _messagingService.Subscribe<ISignatureViewModel, (Stream, string)>(
                UniqueSubscriber,
                "VALIDATE_SIGNATURE",
                (sender, arg) =>
                {
                    // Unbinds before invoking, so the callback runs for one message only and the
                    // next one needs a new bind.
                    UnbindValidateSignature();
                    // A null callback still consumes the one-shot binding without doing anything.
                    callback?.Invoke(sender, arg);
                });
        }


        /// <summary>
        /// Publishes a "validate signature" event.
        /// </summary>
        /// <param name="sender">Defines the instance that initiated the publication.</param>
        /// <param name="image">Defines the signature image to validate.</param>
        /// <param name="signedBy">Defines the name of the person that signed the signature.</param>
        public void OnValidateSignature(ISignatureViewModel sender, Stream image, string signedBy)
        {
            // The stream travels by reference in the tuple; its position and lifetime are whatever
            // the sender and receiver make of them.
            _messagingService.Send(sender, "VALIDATE_SIGNATURE", (image, signedBy));
        }


        /// <summary>
        /// Unbinds the delegate bound to the "validate signature" channel.
        /// </summary>
        private void UnbindValidateSignature()
        {
            // The subscriber object is static, so every instance of this service shares the same
            // binding on this channel.
            _messagingService.Unsubscribe<ISignatureViewModel, (Stream, string)>(
                UniqueSubscriber,
                "VALIDATE_SIGNATURE");
        }
    }
}
