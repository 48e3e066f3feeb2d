/*
 * Runs the email WebJob end to end against the local development storage account. A queue client
 * enqueues one plain-text message and one HTML message. The test then waits for both mails to
 * reach the pickup folder, kills the job and reads its console log. Each subject and body carries
 * a fresh run id, so only this run's mails and log line can match.
 */
using System;
using Melvanex.Infrastructure.Queues;
using Xunit;

namespace Melvanex.Tests
{
    /// <summary>
    /// The email WebJob as it runs: started under Mono, reading the email queue in Azurite and
    /// writing each mail to the pickup folder its App.config names.
    /// </summary>
    public class EmailWebJobTests
    {
        [Fact]
        public void QueuedMessagesAreLoggedAndDeliveredToThePickupFolder()
        {
            // Run id without dashes, appended to every subject and body so mails left by earlier
            // runs cannot satisfy the waits or the assertions.
            var run = Guid.NewGuid().ToString("N");
            var queue = new EmailQueueService("UseDevelopmentStorage=true");
            queue.EnsureQueuesCreated();
            using (var webJob = Support.StartWebJob())
            {
                queue.EnqueueEmail(new EmailQueueMessage { To = "first@example.test", Subject = "First " + run, Body = "Hello " + run, IsHtml = false });
                queue.EnqueueEmail(new EmailQueueMessage { To = "second@example.test", Subject = "Second " + run, Body = "<p>Hi " + run + "</p>", IsHtml = true });

                var first = Support.WaitForMail("Subject: First " + run);
                var second = Support.WaitForMail("Subject: Second " + run);
                // The job is killed before its output is read, because ReadToEnd only returns once
                // the process closes the stream.
                webJob.Kill();
                var log = webJob.StandardOutput.ReadToEnd();

                Assert.Contains("To: first@example.test", first);
                Assert.Contains("Content-Type: text/plain", first);
                Assert.Contains("Hello " + run, first);
                Assert.Contains("To: second@example.test", second);
                Assert.Contains("Content-Type: text/html", second);
                Assert.Contains("<p>Hi " + run + "</p>", second);
                Assert.Contains($"To: first@example.test Subject: First {run} Body: Hello {run}", log);
            }
        }
    }
}
