namespace Velvivio.ViewModel.InterventionReport.Item
{
	/// <summary>
	/// Editor of a travel package line of an intervention report.
	/// </summary>
	public interface IInterventionReportItemTravelPackageViewModel : IInterventionReportItemDetailViewModel
	{
	}
}
