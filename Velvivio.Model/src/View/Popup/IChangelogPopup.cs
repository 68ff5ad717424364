/*
 * A changelog popup set up with the update urgency and a startup flag.
 */
using Velvivio.Model.Version;

namespace Velvivio.Model.View.Popup
{
    public interface IChangelogPopup : IPopup
    {
        void Initialize(UpdateTypeEnum type, bool isStartup);
    }    
}
