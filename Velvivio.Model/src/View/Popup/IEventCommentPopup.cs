/*
 * An event comment popup set up with the connected user and an event; @ allows the keyword event
 * as a name.
 */
using Velvivio.Model.Event;
using Velvivio.Model.User;

namespace Velvivio.Model.View.Popup
{
    public interface IEventCommentPopup : IPopup
    {
        void Initialize(IUser connectedUser, IEvent @event);
    }
}
