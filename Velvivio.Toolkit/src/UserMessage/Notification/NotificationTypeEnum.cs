namespace Velvivio.Toolkit.UserMessage.Notification

{
    /// <summary>
    /// Starts at 1, so a default zero matches no defined member.
    /// </summary>
    public enum NotificationTypeEnum : int
    {
        InterventionsUpdated = 1,

        /// <summary>
        /// The same notification as InterventionsUpdated: the one shown while the app is in the
        /// background, and dismissed when it comes back.
        /// </summary>
        Default = InterventionsUpdated,
        Notification = InterventionsUpdated
    }
}
