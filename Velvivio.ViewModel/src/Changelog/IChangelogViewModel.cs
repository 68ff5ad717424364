/*
 * Shows a changelog for one update type and is told whether it runs at startup.
 */
using System.Threading.Tasks;
using Velvivio.Model.Version;

namespace Velvivio.ViewModel.Changelog
{
    public interface IChangelogViewModel
    {
        Task Initialize(UpdateTypeEnum type, bool isStartup);
    }
}
