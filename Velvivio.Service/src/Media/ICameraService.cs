using Velvivio.Toolkit;
using Plugin.Media.Abstractions;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Velvivio.Service.Media
{
  public interface ICameraService
  {
    /// <summary>
    /// Returns the stored picture as full path, folder and file extension, all inside IRight.
    /// </summary>
    Task<IRight<(string path, string folderPath, string newExtension)>> TakePicture(FileInfo fileInfo);

    /// <summary>
    /// Lets the user pick several pictures from the gallery.
    /// </summary>
    Task<IRight<IList<MediaFile>>> PickPictures();
  }
}
