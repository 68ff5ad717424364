namespace Velvivio.Toolkit.Planning
{
    /// <summary>
    /// Values follow declaration order starting at zero; inserting a member in the middle shifts
    /// every stored value after it.
    /// </summary>
    public enum PlanningViewEnum : int
    {
        ToSchedule,
        Todo,
        Wip,
        Done,

        /// <summary>
        /// Other screens and modes that messages and navigation name; they follow the four
        /// planning views.
        /// </summary>
        Activity,
        Calendar,
        CustomerInformation,
        Default,
        List,
        Month,
        NotPlanned,
        Replanification,
        ScheduleAppointment,
        Witness,


        /// <summary>
        /// Kept last so that the real views keep their numbers 0 to 3.
        /// </summary>
        Unset,

        /// <summary>
        /// Other names of the four planning views and of Unset, the same values.
        /// </summary>
        ScheduledTasksToPlan = ToSchedule,
        ScheduledTasksToDo = Todo,
        ScheduledTasksInProgress = Wip,
        ScheduledTasksDone = Done,
        PLANNING_TODO = Todo,
        Undefined = Unset
    }
}
