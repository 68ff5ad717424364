namespace Velvivio.ViewModel.InterventionReport.Item
{
	/// <summary>
	/// Editor of a labour price line of an intervention report.
	/// </summary>
	public interface IInterventionReportItemLaborPriceViewModel : IInterventionReportItemDetailViewModel
	{
	}
}
