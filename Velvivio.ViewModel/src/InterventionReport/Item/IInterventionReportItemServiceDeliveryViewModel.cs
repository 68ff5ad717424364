namespace Velvivio.ViewModel.InterventionReport.Item
{
	/// <summary>
	/// Editor of a service delivery line of an intervention report.
	/// </summary>
	public interface IInterventionReportItemServiceDeliveryViewModel : IInterventionReportItemDetailViewModel
	{
	}
}
