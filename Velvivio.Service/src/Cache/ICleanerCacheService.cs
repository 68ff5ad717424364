/*
 * One cleanup keyed on a starting date that returns a bool.
 */
using System;
using System.Threading.Tasks;

namespace Velvivio.Service.Cache
{
	public interface ICleanerCacheService
	{
		Task<bool> Cleanup(DateTime fromDate);
	}
}
