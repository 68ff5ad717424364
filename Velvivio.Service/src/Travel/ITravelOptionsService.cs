/*
 * Reads the travel options and the address of the starting point.
 */
using Velvivio.Model.Customer;
using Velvivio.Model.Global;
using Velvivio.Model.Travel;
using Velvivio.Toolkit;
using System.Threading.Tasks;

namespace Velvivio.Service.Travel
{
  public interface ITravelOptionsService
  {   
    Task<IEither<string, ITravelOptions>> Get();

    Task<IRight<IAddress>> GetAddressOfStartingPoint();
  }
}
