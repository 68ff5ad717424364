using Velvivio.Model.Part;

namespace Velvivio.ViewModel.Part.Factory
{
    public class PartViewModelFactory : IPartViewModelFactory
    {
        /// <summary>
        /// Wraps the given part in a new item view model per call; the invoice right decides
        /// whether its prices are shown.
        /// </summary>
        public IPartViewModel Create(IPart part, bool userHasInvoiceRights)
        {
            return new PartViewModel(part, userHasInvoiceRights);
        }
    }
}
