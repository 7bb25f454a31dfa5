/*
 * Notification event for a finished workbook, given the WorkbookProcessed type when constructed.
 */
using Fenravio.BellaTro.DataModel;
using BellaTro.Infrastructure.Notifications;
using System;

namespace Fenravio.BellaTro.SmellAnalyzer.DTO
{
    public class WorkbookProcessedEvent : BaseEvent
    {
        public WorkbookProcessedEvent() : base()
        {
            Type = NotificationEventType.WorkbookProcessed;
        }
    }
}
