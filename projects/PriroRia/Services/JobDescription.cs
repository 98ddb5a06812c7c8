/*
 * Holds a job's workflow definition; the dynamic activity must convert to string for WorkflowData,
 * and Name always returns fixed text.
 */
using System;
using PriroRia.Data;

namespace PriroRia.Services
{
    internal class JobDescription : IJobDescription
    {
        private Guid _guid;

        public JobDescription(Guid guid, dynamic activity)
        {
            _guid = guid;
            WorkflowData = activity;
        }

        public string Name
        {
            get
            {
                return "Not implemented";
            }
        }

        public string WorkflowData { get; }
    }
}
