/*
 * Lets the user pick files, with the accepted file types given per Xamarin.Essentials device
 * platform.
 */
using Velvivio.Toolkit;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Velvivio.Service.Media
{
  public interface IFilePickerService
  {
    Task<IRight<IList<FileResult>>> PickFiles(Dictionary<DevicePlatform, IEnumerable<string>> supportedFiles);
  }
}
