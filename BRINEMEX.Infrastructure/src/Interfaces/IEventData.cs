/*
 * Read-only event record: a Guid ID, timestamp, event type and status, plus free-text name,
 * parameter, array, message and description fields.
 */
namespace BRINEMEX.Infrastructure.Interfaces {

    using System;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;

    public interface IEventData {
        System.Guid EventID { get; }
        System.DateTime DateStamp { get; }
        EventType Type { get; }
        EventStatus Status { get; }
        string Name { get; }
        string Param { get; }
        string Array { get; }
        string Message { get; }
        string Description { get; }
    }
}
