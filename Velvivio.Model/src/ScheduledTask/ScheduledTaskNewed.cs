/*
 * Immutable pairing of a scheduled task id with a flag telling whether that task is new.
 */
using System;

namespace Velvivio.Model.ScheduledTask
{
    public class ScheduledTaskNewed : IScheduledTaskNewed
    {
        public ScheduledTaskNewed(Guid id, bool isNew)
        {
            Id = id;
            IsNew = isNew;
        }

        public Guid Id { get; }
        public bool IsNew { get; }
    }
}
