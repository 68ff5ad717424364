/*
 * Page that shows a single part. It binds to its injected view model and passes the part to that
 * view model through Initialization, returning the view model's result unchanged.
 */
using Velvivio.Model.Part;
using Velvivio.Model.View;
using Velvivio.ViewModel.Part;
using Xamarin.Forms;

namespace Velvivio.View.Catalog
{
	public partial class PartCardView : ContentPage, IPartCardView
	{
		private readonly IPartCardViewModel _partCardViewModel;

		public PartCardView(IPartCardViewModel partCardViewModel)
		{
			InitializeComponent();

			_partCardViewModel = partCardViewModel;
			BindingContext = _partCardViewModel;
		}

		public CustomInitialization Initialization(IPart part)
		{
			return _partCardViewModel.Initialization(part);
		}
	}
}
