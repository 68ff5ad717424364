/*
 * One asynchronous check that classifies an available update as an UpdateTypeEnum value.
 */
using System.Threading.Tasks;
using Velvivio.Model.Version;

namespace Velvivio.Service.Application
{
	public interface IApplicationUpdaterService
	{
		Task<UpdateTypeEnum> CheckIfNewVersionAvailable();
	}
}
