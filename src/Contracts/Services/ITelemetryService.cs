/*
 * Declares telemetry that records exceptions or named content, tells whether any records are held,
 * and sends them asynchronously.
 */
using CommonLibrary.Exceptions;
using System;
using System.Threading.Tasks;

namespace GroundSchool.Core.Contracts.Services
{
    public interface ITelemetryService
    {
        bool HasRecords { get; }
        void Track(Exception exception);
        void Track(string name, string content);
        Task<Result> SendAsync();
    }
}
