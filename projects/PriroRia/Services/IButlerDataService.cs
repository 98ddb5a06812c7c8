/*
 * Declares the ButlerState lifecycle values and the butler's data operations: fetching unexecuted
 * jobs, updating jobs and status, connecting and configuring.
 */
using PriroRia.Data;
using System;
using System.Collections.Generic;

namespace PriroRia.Services
{
    public enum ButlerState
    {
        Uninitialised,
        Starting,
        Initialized,
        ExecutingJob,
        Running,
        Error
    }

    public interface IButlerDataService
    {
        IEnumerable<IJob> GetNotExecutedJobs();

        void UpdateJob(IJob job);

        Guid? Connect();

        void UpdateButlerStatus(IButlerStatus status = null);

        void Configure();
    }
}
