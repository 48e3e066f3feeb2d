// Stand-in for Microsoft.Azure.WebJobs 2.x JobHost: finds the public static methods with a
// [QueueTrigger] parameter in the entry assembly, polls their queues on the AzureWebJobsStorage
// account, binds each JSON message to the parameter, hands a TextWriter log and deletes the message
// once the method has run.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Queue;
using Newtonsoft.Json;

namespace Microsoft.Azure.WebJobs
{
    public class JobHost
    {
        private static readonly TimeSpan MinPollingInterval = TimeSpan.FromMilliseconds(200);
        private readonly JobHostConfiguration _config;
        private readonly Assembly _assembly;

        public JobHost()
            : this(new JobHostConfiguration())
        {
        }

        public JobHost(JobHostConfiguration config)
        {
            _config = config;
            _assembly = Assembly.GetEntryAssembly();
        }

        private TextWriter Log { get; } = Console.Out;

        public void RunAndBlock()
        {
            var account = CloudStorageAccount.Parse(ConfigurationManager.ConnectionStrings["AzureWebJobsStorage"].ConnectionString);
            var client = account.CreateCloudQueueClient();
            var functions = FindFunctions().Select(f => new Listener(f.Method, f.Parameter, client.GetQueueReference(f.QueueName))).ToList();
            foreach (var function in functions)
            {
                function.Queue.CreateIfNotExists();
                Log.WriteLine($"Found the following functions: {function.Method.DeclaringType.FullName}.{function.Method.Name} on queue {function.Queue.Name}");
            }
            Log.WriteLine("Job host started");

            var interval = MinPollingInterval;
            while (true)
            {
                bool handled = false;
                foreach (var function in functions)
                {
                    // Each round takes at most one message per function and runs it on this
                    // thread, while the SDK fetches messages in batches and runs several at once.
                    handled |= ProcessNext(function);
                }
                interval = handled ? MinPollingInterval : TimeSpan.FromTicks(Math.Min(interval.Ticks * 2, _config.Queues.MaxPollingInterval.Ticks));
                if (!handled)
                {
                    Thread.Sleep(interval);
                }
            }
        }

        private bool ProcessNext(Listener function)
        {
            var message = function.Queue.GetMessage();
            if (message == null)
            {
                return false;
            }
            Log.WriteLine($"Executing '{function.Method.DeclaringType.Name}.{function.Method.Name}' (Reason='New queue message detected on '{function.Queue.Name}'.', Id={message.Id})");
            try
            {
                // Any other parameter is passed null, where the SDK refuses to index a function
                // with a parameter it cannot bind.
                var args = function.Method.GetParameters().Select(p =>
                    p == function.Parameter ? Bind(message.AsString, p.ParameterType)
                    : p.ParameterType == typeof(TextWriter) ? (object)Log
                    : null).ToArray();
                var context = new FunctionContext();
                var result = context.Invoke(() => function.Method.Invoke(null, args)) as Task;
                result?.GetAwaiter().GetResult();
                if (context.Error != null)
                {
                    throw context.Error;
                }
                function.Queue.DeleteMessage(message);
                Log.WriteLine($"Executed '{function.Method.DeclaringType.Name}.{function.Method.Name}' (Succeeded, Id={message.Id})");
            }
            catch (Exception ex)
            {
                // A failed message stays on the queue and comes back after its visibility timeout,
                // with no limit; the SDK moves it to a poison queue after five dequeues.
                Log.WriteLine($"Executed '{function.Method.DeclaringType.Name}.{function.Method.Name}' (Failed, Id={message.Id}): {(ex.InnerException ?? ex).Message}");
            }
            return true;
        }

        private static object Bind(string text, Type type)
        {
            return type == typeof(string) ? text : JsonConvert.DeserializeObject(text, type);
        }

        private IEnumerable<(MethodInfo Method, ParameterInfo Parameter, string QueueName)> FindFunctions()
        {
            return from type in _assembly.GetExportedTypes()
                   from method in type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                   from parameter in method.GetParameters()
                   let trigger = parameter.GetCustomAttribute<QueueTriggerAttribute>()
                   where trigger != null
                   select (method, parameter, trigger.QueueName);
        }

        private class Listener
        {
            public Listener(MethodInfo method, ParameterInfo parameter, CloudQueue queue)
            {
                Method = method;
                Parameter = parameter;
                Queue = queue;
            }

            public MethodInfo Method { get; }
            public ParameterInfo Parameter { get; }
            public CloudQueue Queue { get; }
        }
    }
}
