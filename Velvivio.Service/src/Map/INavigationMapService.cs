/*
 * Launches navigation toward either an address or a named Xamarin.Essentials location.
 */
using System.Threading.Tasks;
using Velvivio.Model.Global;
using Xamarin.Essentials;

namespace Velvivio.Service.Map
{
  public interface INavigationMapService 
  {
    Task Launch(IAddress address);

    Task Launch(ILocation location, string name);
  }
}
