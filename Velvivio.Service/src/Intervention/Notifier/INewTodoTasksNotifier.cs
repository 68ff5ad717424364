/*
 * A single asynchronous Notify call that takes no arguments.
 */
using System.Threading.Tasks;

namespace Velvivio.Service.Intervention.Notifier
{
	public interface INewTodoTasksNotifier
	{
		Task Notify();
	}
}
