/*
 * Page for reordering intervention report items that binds to its view model and passes the report
 * id, the item list and the connected user straight to it.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.User;
using Velvivio.Model.View;
using Velvivio.ViewModel.InterventionReport.Item;
using Xamarin.Forms;

namespace Velvivio.View.InterventionReport.Item
{
    public partial class InterventionReportReorderItemsView : ContentPage, IInterventionReportReorderItemsView
    {
        #region Fields

        private readonly IInterventionReportReorderItemsViewModel _viewModel;

        #endregion
        
        #region Constructors

        public InterventionReportReorderItemsView(IInterventionReportReorderItemsViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;
            BindingContext = _viewModel;
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Returns as soon as the view model's Initialize returns; nothing is awaited here.
        /// </summary>
        public void Initialize(Guid interventionReportId, IList<IInterventionReportItem> items, IUser connectedUser)
        {
            _viewModel.Initialize(interventionReportId, items, connectedUser);
        }

        #endregion
    }
}
