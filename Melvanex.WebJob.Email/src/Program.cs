using System;
using Microsoft.Azure.WebJobs;

namespace Melvanex.WebJob.Email
{
    // To learn more about Microsoft Azure WebJobs SDK, please see https://go.microsoft.com/fwlink/?LinkID=320976
    class Program
    {
        // Please set the following connection strings in app.config for this WebJob to run:
        // AzureWebJobsDashboard and AzureWebJobsStorage
        static void Main()
        {
            // The host discovers the queue-triggered methods in Functions, and RunAndBlock keeps
            // this process alive to service them until the host is stopped.
            // The queue polling interval for the host is capped at one minute.
            JobHostConfiguration config = new JobHostConfiguration();

            // Update poll interval to 1 minute (by default the max interval is 1 minutes - you can
            // modify this via the JobHostConfiguration.Queues.MaxPollingInterval property
            config.Queues.MaxPollingInterval = TimeSpan.FromMinutes(1); 
            var host = new JobHost(config);

            // The following code ensures that the WebJob will be running continuously
            host.RunAndBlock();
        }
    }
}
