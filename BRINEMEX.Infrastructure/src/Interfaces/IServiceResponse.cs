/*
 * Record of one service call: the service name, transmit time, success flag and response text.
 */
using System;

namespace BRINEMEX.Infrastructure.Interfaces
{
    public interface IServiceResponse
    {
        string ServiceName { get; }
        DateTime Transmitted { get; }
        bool Success { get; }
        string Response { get; }
    }
}
