/*
 * Event queries for a user and a date, split into to-do and done lists of IScheduledTask, each
 * answered as either a string or the list. The remaining calls act on a single IEvent. All of them
 * except UpdateCache report a bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Event;
using Velvivio.Model.ScheduledTask;
using Velvivio.Model.User;
using Velvivio.Toolkit;

namespace Velvivio.Service.Event
{
	public interface IEventService
	{
		Task<IEither<string, IList<IScheduledTask>>> GetToDoEvents(IUser connectedUser, DateTime date);
		Task<IEither<string, IList<IScheduledTask>>> GetDoneEvents(IUser connectedUser, DateTime date);

		Task<bool> BecomesEnded(IEvent @event);
		Task<bool> BecomesCancelled(IEvent @event);
		Task UpdateCache(IEvent @event);
		Task<bool> New(IEvent @event);
		Task<bool> UpdateComment(IEvent @event, string comment);
	}
}
