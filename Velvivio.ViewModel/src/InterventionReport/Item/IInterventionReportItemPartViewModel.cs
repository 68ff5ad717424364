namespace Velvivio.ViewModel.InterventionReport.Item
{
	/// <summary>
	/// Editor of a part line of an intervention report.
	/// </summary>
	public interface IInterventionReportItemPartViewModel : IInterventionReportItemDetailViewModel
	{
	}
}
