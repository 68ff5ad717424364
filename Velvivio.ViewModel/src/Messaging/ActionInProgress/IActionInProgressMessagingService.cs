/*
 * BindAction registers a subscriber's callback that takes a sender and a flag; OnAction takes a
 * sender and a flag that defaults to false.
 */
using System;

namespace Velvivio.ViewModel.Messaging.ActionInProgress
{
	public interface IActionInProgressMessagingService
	{
		void BindAction(object subscriber, Action<object, bool> callback);

		void OnAction(object sender, bool flag = false);
	}
}
