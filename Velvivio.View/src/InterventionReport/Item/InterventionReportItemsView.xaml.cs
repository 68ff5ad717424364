/*
 * List page of intervention report items that forwards the report id and view source to its view
 * model and asks the view model for an action on the tapped line.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Document;
using Velvivio.Model.View;
using Velvivio.ViewModel.InterventionReport.Item;
using Xamarin.Forms;

namespace Velvivio.View.InterventionReport.Item
{
    public partial class InterventionReportItemsView : ContentPage, IInterventionReportItemsView
    {
        #region Fields

        private readonly IInterventionReportItemsViewModel _itemsViewModel;

        #endregion
        
        #region Constructors

        public InterventionReportItemsView(IInterventionReportItemsViewModel itemsViewModel)
        {
            InitializeComponent();
            // Expander directions are set after InitializeComponent, which is when these named
            // controls exist.
            ExpanderLongMenu1.Direction = Xamarin.CommunityToolkit.UI.Views.ExpandDirection.Left;
            ExpanderLongMenu2.Direction = Xamarin.CommunityToolkit.UI.Views.ExpandDirection.Left;
            ExpanderShortMenu.Direction = Xamarin.CommunityToolkit.UI.Views.ExpandDirection.Left;
            
            _itemsViewModel = itemsViewModel;
            BindingContext = _itemsViewModel;
        }

        #endregion
        
        #region Methods

        public Task Initialize(Guid interventionReportId, ViewSourceEnum viewSource)
        {
            return _itemsViewModel.Initialize(interventionReportId, viewSource);
        }
        
        #endregion

        #region Events

        async void OnInterventionReportItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped item is cast directly to IInterventionReportItemSummaryViewModel, so
            // every row is expected to be one; the selection is cleared once the line action
            // finishes.
            await _itemsViewModel.DisplayActionForLine((IInterventionReportItemSummaryViewModel) e.Item);
            InterventionReportList.SelectedItem = null;
        }

        #endregion
    }
}
