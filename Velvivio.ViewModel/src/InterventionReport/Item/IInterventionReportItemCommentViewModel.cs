namespace Velvivio.ViewModel.InterventionReport.Item
{
	/// <summary>
	/// Editor of a comment line of an intervention report.
	/// </summary>
	public interface IInterventionReportItemCommentViewModel : IInterventionReportItemDetailViewModel
	{
	}
}
