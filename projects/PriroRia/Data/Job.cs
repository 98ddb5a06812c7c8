/*
 * Represents one job: its identity, description and parameters are fixed at construction, while
 * its outcome (status, error message, execution date) is updated by callers afterwards.
 */
using System;
using System.Runtime.Serialization;

namespace PriroRia.Data
{
    public class Job : IJob
    {
        private Guid _id;

        public Job(Guid id, IJobDescription desc, string parameters, bool isLocal = false)
        {
            _id = id;
            IsLocal = isLocal;
            Description = desc;
            Parameters = parameters;
        }

        public IJobDescription Description { get; }

        [DataMember]
        public Guid ID { get { return _id; } }

        /// <summary>
        /// Derived from StatusID as decimal text, so StatusID 3 gives "3"; it has no setter of its
        /// own.
        /// </summary>
        [DataMember]
        public string Status { get { return StatusID.ToString(); } }

        [DataMember]
        public string ErrorMessage { get; set; }

        public int StatusID { get; set; }

        public string Parameters { get; }

        [DataMember]
        public DateTime ExecutionDate { get; set; }

        public bool IsLocal { get; }
    }
}
