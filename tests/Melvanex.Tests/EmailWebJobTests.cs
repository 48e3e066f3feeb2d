using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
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
        private const string PickupFolder = "/tmp/melvanex-mail";

        [Fact]
        public void QueuedMessagesAreLoggedAndDeliveredToThePickupFolder()
        {
            var run = Guid.NewGuid().ToString("N");
            var queue = new EmailQueueService();
            queue.EnsureQueuesCreated();
            using (var webJob = StartWebJob())
            {
                queue.EnqueueEmail(new EmailQueueMessage { To = "first@example.test", Subject = "First " + run, Body = "Hello " + run, IsHtml = false });
                queue.EnqueueEmail(new EmailQueueMessage { To = "second@example.test", Subject = "Second " + run, Body = "<p>Hi " + run + "</p>", IsHtml = true });

                var first = WaitForMail("Subject: First " + run);
                var second = WaitForMail("Subject: Second " + run);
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

        private static Process StartWebJob()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Melvanex.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            var exe = Path.Combine(root, "001_MelvanexWebJobEmail", "bin", "Debug", "net48", "Melvanex.WebJob.Email.exe");
            return Process.Start(new ProcessStartInfo("mono", $"\"{exe}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(exe)
            });
        }

        private static string WaitForMail(string subjectLine)
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < deadline)
            {
                var mail = Directory.Exists(PickupFolder)
                    ? Directory.GetFiles(PickupFolder, "*.eml").Select(File.ReadAllText).FirstOrDefault(m => m.Contains(subjectLine))
                    : null;
                if (mail != null)
                {
                    return mail;
                }
                Thread.Sleep(500);
            }
            throw new TimeoutException($"No mail with '{subjectLine}' in {PickupFolder}");
        }
    }
}
