/*
 * One cache update that starts from a given date and returns a bool.
 */
using System;
using System.Threading.Tasks;

namespace Velvivio.Service.Cache
{
	public interface ICacheService
	{
		Task<bool> Update(DateTime fromDate);
	}
}
