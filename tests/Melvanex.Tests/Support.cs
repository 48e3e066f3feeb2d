/*
 * Drives the example console program and the email web job as child processes under Mono, then
 * reads back what they produced: JSON from standard output, log text from standard error, mail
 * from the development-storage "email" queue or from .eml files in a pickup folder. Run is the
 * primitive every other helper builds on, and CreateConfirmedUser chains Run, TakeQueuedMail and
 * InvitationToken to take an account from admin creation to confirmed. Program finds the built
 * executables by walking up to the solution folder. Test parallelization is disabled for the
 * assembly, so tests take turns with the shared queue, database and pickup folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Melvanex.Infrastructure.Queues;
using Microsoft.WindowsAzure.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melvanex.Tests
{
    /// <summary>
    /// Runs the example as its users do, and reads what the program put on the email queue or in
    /// the pickup folder.
    /// </summary>
    public static class Support
    {
        /// <summary>
        /// These credentials are passed as Run's first two arguments for calls made as the
        /// administrator, while the tests pass "-" twice for calls made without signing in.
        /// </summary>
        public const string Admin = "admin@melvanex.local";
        public const string AdminPassword = "Admin#2026";
        public const string PickupFolder = "/tmp/melvanex-mail";

        /// <summary>
        /// Runs the example under Mono, as the README's example command does; Log is what it logged.
        /// </summary>
        public static (int Code, string Output, string Log) Run(params string[] args)
        {
            // Each argument is wrapped in double quotes with inner quotes backslash-escaped, so a
            // JSON argument such as {"Email":"x"} reaches the program as one argument.
            var start = new ProcessStartInfo("mono", $"\"{Program("Melvanex.Example", "Melvanex.Example.exe")}\" " + string.Join(" ", args.Select(a => "\"" + a.Replace("\"", "\\\"") + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = System.Diagnostics.Process.Start(start))
            {
                var log = new System.Text.StringBuilder();
                // Standard error is collected asynchronously while standard output is read
                // synchronously, because reading both synchronously could block once the other
                // pipe's buffer fills; the handler runs on another thread, hence the lock.
                process.ErrorDataReceived += (sender, e) => { lock (log) { log.AppendLine(e.Data); } };
                process.BeginErrorReadLine();
                var output = process.StandardOutput.ReadToEnd();
                // The parameterless WaitForExit also waits for the redirected error stream to
                // reach its end, so the log is complete before it is returned.
                process.WaitForExit();
                lock (log)
                {
                    return (process.ExitCode, output, log.ToString());
                }
            }
        }

        /// <summary>
        /// The JSON a single call printed after signing in.
        /// </summary>
        public static JToken Result((int Code, string Output, string Log) run)
        {
            // Single throws unless exactly one JSON value was printed.
            return Results(run).Single();
        }

        /// <summary>
        /// The JSON each call of a run printed, in order.
        /// </summary>
        public static JToken[] Results((int Code, string Output, string Log) run)
        {
            // A nonzero exit fails the test with the program's output as the message.
            Assert.True(run.Code == 0, run.Output);
            // The text between sign-in markers is parsed as JSON, one value per piece, so any
            // other printed text makes the parse throw.
            return run.Output.Split(new[] { "SignIn: Success" }, StringSplitOptions.RemoveEmptyEntries).Select(JToken.Parse).ToArray();
        }

        public static string Json(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static string NewEmail()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call yields an address
            // no earlier run has used.
            return $"user{Guid.NewGuid():N}@example.test";
        }

        /// <summary>
        /// Finds the queued mail to the address, hiding what it reads from the queue for a while.
        /// </summary>
        public static EmailQueueMessage TakeQueuedMail(string to)
        {
            var queue = CloudStorageAccount.Parse("UseDevelopmentStorage=true").CreateCloudQueueClient().GetQueueReference("email");
            // Messages read are hidden for one minute but not deleted, so they return to the queue
            // for later readers.
            var messages = queue.GetMessages(32, TimeSpan.FromMinutes(1)).ToList();
            // Earlier batches stay hidden, so each fetch returns messages not yet seen, and the
            // loop ends once no visible message remains.
            while (messages.Count > 0)
            {
                var mail = messages.Select(m => JsonConvert.DeserializeObject<EmailQueueMessage>(m.AsString)).FirstOrDefault(m => m.To == to);
                if (mail != null)
                {
                    return mail;
                }
                messages = queue.GetMessages(32, TimeSpan.FromMinutes(1)).ToList();
            }
            throw new InvalidOperationException($"No queued mail to {to}");
        }

        /// <summary>
        /// The admin creates a user, who confirms the invitation with the password.
        /// </summary>
        public static int CreateConfirmedUser(string email, string password, int roleId = 1, int? brokerId = null)
        {
            var created = Run(Admin, AdminPassword, "IUserService", "CreateUserAsync", Json(new { Email = email, DisplayName = "Test User", RoleId = roleId, BrokerId = brokerId, LocaleId = 1 }));
            Assert.Equal(0, created.Code);
            // The invitation is confirmed without signing in, using the token from the queued
            // mail's body.
            var confirmed = Run("-", "-", "IRegistrationService", "ConfirmInvitation", Json(new { Token = InvitationToken(TakeQueuedMail(email).Body), DisplayName = "Test User", Password = password }));
            Assert.Equal(0, confirmed.Code);
            // The created user's JSON starts at the first '{', after the sign-in text the program
            // prints first.
            return (int)JsonConvert.DeserializeAnonymousType(created.Output.Substring(created.Output.IndexOf('{')), new { Id = 0 }).Id;
        }

        public static string InvitationToken(string body)
        {
            // The token is the 32 uppercase hex characters after "/registration/"; with no match
            // the result is an empty string.
            return Regex.Match(body, "/registration/([0-9A-F]{32})").Groups[1].Value;
        }

        public static Process StartWebJob()
        {
            // The web job runs with its own bin folder as working directory, and the caller must
            // stop it, as the test does with Kill.
            var exe = Program("Melvanex.WebJob.Email", "Melvanex.WebJob.Email.exe");
            return System.Diagnostics.Process.Start(new ProcessStartInfo("mono", $"\"{exe}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(exe)
            });
        }

        private static string Program(string folder, string exe)
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output directory until it reaches the folder holding the
            // solution file.
            while (!File.Exists(Path.Combine(root, "Melvanex.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            return Path.Combine(root, folder, "bin", "Debug", "net48", exe);
        }

        public static string WaitForMail(string text)
        {
            // Polls every half second for up to 60 seconds; a missing folder counts as no mail
            // yet.
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < deadline)
            {
                var mail = Directory.Exists(PickupFolder)
                    ? Directory.GetFiles(PickupFolder, "*.eml").Select(File.ReadAllText).FirstOrDefault(m => m.Contains(text))
                    : null;
                if (mail != null)
                {
                    return mail;
                }
                Thread.Sleep(500);
            }
            throw new TimeoutException($"No mail with '{text}' in {PickupFolder}");
        }
    }
}
