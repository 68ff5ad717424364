/*
 * A signature view set up with the customer's name.
 */
namespace Velvivio.Model.View
{
    public interface ISignatureView : IView
    {
        void Initialize(string customerName);
    }
}
