namespace BellaTro.Infrastructure.Notifications
{
    /// <summary>
    /// A notification: its type and the data it carries.
    /// </summary>
    public class BaseEvent
    {
        public NotificationEventType Type { get; set; }

        public object Payload { get; set; }
    }
}
