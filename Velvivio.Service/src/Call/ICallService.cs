/*
 * Dial takes a sequence of phone numbers rather than a single number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Phone;

namespace Velvivio.Service.Call
{
	public interface ICallService
	{
		Task Dial(IEnumerable<IPhoneNumber> phoneNumbers);
	}
}
