// Stand-in for Microsoft.Azure.WebJobs 2.x: the host settings the WebJob sets.
using System;

namespace Microsoft.Azure.WebJobs
{
    public class JobHostConfiguration
    {
        public JobHostQueuesConfiguration Queues { get; } = new JobHostQueuesConfiguration();
    }

    public class JobHostQueuesConfiguration
    {
        public TimeSpan MaxPollingInterval { get; set; } = TimeSpan.FromMinutes(1);
    }
}
