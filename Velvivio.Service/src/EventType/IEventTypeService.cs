/*
 * One asynchronous call that lists IEventType items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.EventType;

namespace Velvivio.Service.EventType
{
	public interface IEventTypeService
	{
		Task<IList<IEventType>> GetAll();
	}
}
