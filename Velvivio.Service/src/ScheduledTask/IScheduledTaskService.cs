/*
 * Reads to-do and done scheduled tasks for the connected user on a date, one range of items at a
 * time. Each result carries hasMore alongside the tasks.
 */
using Velvivio.Model.ScheduledTask;
using Velvivio.Model.User;
using Velvivio.Toolkit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velvivio.Service.ScheduledTask
{
  public interface IScheduledTaskService
  {
    Task<IEither<string, (bool hasMore, IList<IScheduledTask> scheduledTasks)>> GetToDoScheduledTasks(IUser connectedUser, DateTime date, IRight<Tuple<int, int>> range);

    Task<IEither<string, (bool hasMore, IList<IScheduledTask> scheduledTasks)>> GetDoneScheduledTasks(IUser connectedUser, DateTime date, IRight<Tuple<int, int>> range);
  }
}
