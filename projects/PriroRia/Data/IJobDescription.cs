/*
 * Read-only name and workflow data text describing a job.
 */
namespace PriroRia.Data
{
    public interface IJobDescription
    {
        string Name { get; }

        string WorkflowData { get; }
    }
}
