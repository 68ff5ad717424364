using Velvivio.Toolkit.Command;

namespace Velvivio.ViewModel.Register
{
	/// <summary>
	/// Account registration screen; RegisterCommand sends the form once it is valid.
	/// </summary>
	public interface IRegisterViewModel
	{
		IAsyncCommand RegisterCommand { get; }
	}
}
