using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BellaTro.Infrastructure.Notifications
{
    /// <summary>
    /// Hands published notifications to the handlers subscribed for their type.
    /// </summary>
    public class NotificationUtil
    {
        private readonly Dictionary<NotificationEventType, List<Action<BaseEvent>>> _handlers = new Dictionary<NotificationEventType, List<Action<BaseEvent>>>();

        public static NotificationUtil Instance { get; } = new NotificationUtil();

        public void Subscribe(NotificationEventType type, Action<BaseEvent> handler)
        {
            lock (_handlers)
            {
                if (!_handlers.ContainsKey(type))
                    _handlers[type] = new List<Action<BaseEvent>>();
                _handlers[type].Add(handler);
            }
        }

        /// <summary>
        /// Calls the handlers of the event's type on a pool thread; the task ends when all have run.
        /// </summary>
        public Task PublishAsync(BaseEvent notification)
        {
            List<Action<BaseEvent>> handlers;
            lock (_handlers)
            {
                handlers = _handlers.ContainsKey(notification.Type) ? _handlers[notification.Type].ToList() : new List<Action<BaseEvent>>();
            }
            return Task.Run(() => handlers.ForEach(handler => handler(notification)));
        }
    }
}
