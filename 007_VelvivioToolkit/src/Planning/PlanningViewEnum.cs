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
        /// Kept last so that the real views keep their numbers 0 to 3.
        /// </summary>
        Unset
    }
}
