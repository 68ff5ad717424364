namespace Velvivio.Toolkit.UserMessage.Notification

{
    /// <summary>
    /// Starts at 1, so a default zero matches no defined member.
    /// </summary>
    public enum NotificationTypeEnum : int
    {
        InterventionsUpdated = 1
    }
}
