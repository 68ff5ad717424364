/*
 * Code-behind for a Xamarin.Forms page listing intervention equipment, bound to its injected view
 * model, with a badge text set from a count.
 */
using Velvivio.Model.View;
using Velvivio.ViewModel.Intervention.Detail;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Intervention.Detail
{
    public partial class InterventionDetailEquipmentsPopup : ContentPage
    {
        public InterventionDetailEquipmentsPopup(IInterventionDetailEquipmentsViewModel equipmentsViewModel)
        {
            InitializeComponent();
            ViewModel = equipmentsViewModel;
            BindingContext = ViewModel;
        }
		
		public IInterventionDetailEquipmentsViewModel ViewModel { get; }
		/// <summary>
		/// A count of 3 sets the text "3", while zero or a negative count sets an empty string.
		/// </summary>
		public void SetBadge(int count) 
			=> this.ViewModel.CountEquipments = count > 0 ? count.ToString() : string.Empty;
    }
}
