/*
 * Shared base for the equipment, intervention, report and invoice attachment view models, giving
 * each one a Name.
 */
namespace Velvivio.ViewModel.Attachment
{
    public interface IAttachmentViewModel
	{
		string Name { get; }
	}
}
