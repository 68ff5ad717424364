/*
 * View model for one equipment attachment. Beyond the shared Name it exposes the attachment model,
 * its path, an existence flag and a file-type icon, and DisplayAction runs asynchronously.
 */
using System.Threading.Tasks;
using Velvivio.Model.Customer.Equipment;
using Velvivio.ViewModel.Attachment;

namespace Velvivio.ViewModel.Customer.Equipment
{
	public interface ICustomerEquipmentAttachmentViewModel : IAttachmentViewModel
	{
		ICustomerEquipmentAttachmentInfo Attachment { get; }

		string Path { get; }

		bool IsAttachmentExists { get; }

		string FileTypeIcon { get; }

		Task DisplayAction();
	}
}
