/*
 * Labor price list, initialized with a select-mode flag and searchable by term.
 */
namespace Velvivio.ViewModel.LaborPrice
{
	public interface ILaborPriceListViewModel
	{
		string Search { get; }

		void Initialize(bool isSelectMode);

		void ExecuteSearch(string search);
	}
}
