/*
 * Part of a travel package list contract. Unlike the service delivery list, its Initialize returns
 * a Task and takes a second flag.
 */
using Velvivio.Toolkit.ViewModel;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.TravelPackage
{
    public partial interface ITravelPackageListViewModel
    {
        string Search { get; }

        Task Initialize(bool isSelectMode, bool showCalcuatedPackage);
        void ExecuteSearch(string search);
    }
}
