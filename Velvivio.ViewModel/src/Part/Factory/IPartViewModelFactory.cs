/*
 * Builds part view models from a part plus an invoice-rights flag.
 */
using Velvivio.Model.Part;

namespace Velvivio.ViewModel.Part.Factory
{
    public interface IPartViewModelFactory
    {
        IPartViewModel Create(IPart part, bool userHasInvoiceRights);
    }
}
