namespace BellaTro.Infrastructure.Notifications
{
    /// <summary>
    /// The kinds of notification the application publishes.
    /// </summary>
    public enum NotificationEventType
    {
        WorkbookProcessed
    }
}
