/*
 * Login contract: LoginCommand is the toolkit's async command, Load prepares the view
 * asynchronously, and ShowUpdate takes an update type.
 */
using System.Threading.Tasks;
using Velvivio.Model.Version;
using Velvivio.Toolkit.Command;

namespace Velvivio.ViewModel.Login
{
	public interface ILoginViewModel
	{
		Toolkit.Command.IAsyncCommand LoginCommand { get; }

		Task Load();

		Task ShowUpdate(UpdateTypeEnum type);
	}
}
