using System.Windows.Input;
using Velvivio.Toolkit.ViewModel;

namespace Velvivio.ViewModel.TravelPackage
{
    /// <summary>
    /// The view model of travel package list 
    /// </summary>
    public partial interface ITravelPackageListViewModel : IViewModel, IInitializable<bool, bool>
    {
        /// <summary>
        /// Command executed when the user choice a travel package in the list
        /// </summary>
        ICommand AddTravelPackageCommand { get; }

        /// <summary>
        /// Command executed when the user choice another description in the list
        /// </summary>
        public ICommand AddCustomDescriptionCommand { get; }
    }
}
