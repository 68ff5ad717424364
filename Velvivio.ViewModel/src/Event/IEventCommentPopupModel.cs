/*
 * Comment popup for an event, initialized with the connected user and the event; @event escapes
 * the C# keyword.
 */
using Velvivio.Model.Event;
using Velvivio.Model.User;

namespace Velvivio.ViewModel.Event
{
    public interface IEventCommentPopupModel
    {
        void Initialize(IUser connectedUser, IEvent @event);
    }
}
