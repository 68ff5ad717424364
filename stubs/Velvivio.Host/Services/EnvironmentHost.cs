// Stand-in for 001's EnvironmentDroid (the app's external files folder): both folders are the data folder's files/.
using Velvivio.Host.Platform;
using Velvivio.Toolkit.Environment;

namespace Velvivio.Host.Services
{
    public class EnvironmentHost : IEnvironment
    {
        public string PersonalFolder => HostFolders.Folder("files");

        /// <summary>The same folder as PersonalFolder, as on the phone.</summary>
        public string DocumentsFolder => HostFolders.Folder("files");
    }
}
