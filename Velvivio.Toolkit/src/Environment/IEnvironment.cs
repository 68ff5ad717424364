/*
 * Folder paths the platform exposes to shared code.
 */
namespace Velvivio.Toolkit.Environment
{
	public interface IEnvironment
	{
		string PersonalFolder { get; }
		string DocumentsFolder { get; }
	}
}
