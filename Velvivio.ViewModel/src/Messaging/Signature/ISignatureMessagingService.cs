/*
 * Declares one signature pair: On takes the image stream and signer separately, while Bind's
 * callback receives them as one named tuple.
 */
using Velvivio.ViewModel.Signature;
using System;
using System.IO;

namespace Velvivio.ViewModel.Messaging.Signature
{
    public interface ISignatureMessagingService
    {
        void BindValidateSignature(Action<ISignatureViewModel, (Stream image, string signedBy)> callback);

        void OnValidateSignature(ISignatureViewModel sender, Stream image, string signedBy);
    }
}
