/*
 * Declares setup by customer name and awaitable validation of an image with a blank flag.
 */
using System.IO;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Signature
{
    public interface ISignatureViewModel
    {
        void Initialize(string customerName);
        Task Validate(bool isBlank, Stream image);
    }
}
