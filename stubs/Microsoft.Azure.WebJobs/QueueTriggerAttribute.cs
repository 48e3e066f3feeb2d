// Stand-in for Microsoft.Azure.WebJobs 2.x: marks the parameter that a queue message is bound to.
using System;

namespace Microsoft.Azure.WebJobs
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class QueueTriggerAttribute : Attribute
    {
        public QueueTriggerAttribute(string queueName)
        {
            QueueName = queueName;
        }

        public string QueueName { get; }
    }
}
