/*
 * Command-line driver that signs in and calls application service methods by reflection, one call
 * or several separated by "+". RunAsync splits the arguments after email and password into calls
 * with Split, builds a new Composition for each call, optionally signs in on it, then lets
 * CallAsync pick the service type and a fitting method overload. CallAsync deserializes each JSON
 * argument to its parameter type, invokes the method and awaits any task. Streams go to a temp
 * file whose path is printed; other results print as indented JSON. Exceptions are unwrapped and
 * printed with exit code 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity.Owin;
using Melvanex.Application.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Melvanex.Example
{
    /// <summary>
    /// Signs in, calls one application service method by name and prints its result as JSON:
    /// Melvanex.Example &lt;email or -&gt; &lt;password&gt; &lt;IXxxService&gt; &lt;Method&gt; [&lt;JSON argument&gt; ...] [+ &lt;IXxxService&gt; &lt;Method&gt; ...]
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            return RunAsync(args, Console.Out).GetAwaiter().GetResult();
        }

        public static async Task<int> RunAsync(string[] args, TextWriter output)
        {
            // Four arguments are the minimum: email or "-", password, service and method; exit
            // code 2 marks a usage error, apart from 1 for failures.
            if (args.Length < 4)
            {
                output.WriteLine("usage: Melvanex.Example <email or -> <password> <IXxxService> <Method> [<JSON argument> ...] [+ <IXxxService> <Method> ...]");
                return 2;
            }
            try
            {
                // Each call after a "+" is a request of its own: a new object graph over the one
                // cache of the process, as the host served its requests.
                var calls = Split(args.Skip(2).ToList());
                foreach (var call in calls)
                {
                    var composition = new Composition();
                    // "-" runs the call with no sign-in; otherwise sign-in is repeated for every
                    // call, since each call has its own composition.
                    if (args[0] != "-")
                    {
                        var status = await composition.Get<IIdentityService>().SignInAsync(args[0], args[1]);
                        output.WriteLine($"SignIn: {status}");
                        // Any status but Success stops all remaining calls with exit code 1, after
                        // the status has been printed.
                        if (status != SignInStatus.Success)
                        {
                            return 1;
                        }
                        composition.UseSignedInUser();
                    }
                    var result = await CallAsync(composition, call[0], call[1], call.Skip(2).ToArray());
                    // A Stream result is copied to a new temp file named after the method plus a
                    // GUID, and only that path is printed.
                    if (result is Stream stream)
                    {
                        var path = Path.Combine(Path.GetTempPath(), $"melvanex-{call[1]}-{Guid.NewGuid():N}.bin");
                        using (var file = File.Create(path))
                        {
                            stream.CopyTo(file);
                        }
                        output.WriteLine(path);
                    }
                    else
                    {
                        // ReferenceLoopHandling.Ignore skips properties that would loop back to an
                        // object already being written; StringEnumConverter prints enum names
                        // instead of numbers.
                        output.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, Converters = { new StringEnumConverter() } }));
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Reflection wraps a thrown exception in TargetInvocationException, so the loop
                // digs down to the innermost cause and prints, for example, "ArgumentException:
                // ...".
                while ((ex is TargetInvocationException || ex is AggregateException) && ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }
                output.WriteLine($"{ex.GetType().Name}: {ex.Message}");
                return 1;
            }
        }

        /// <summary>
        /// The calls "&lt;IXxxService&gt; &lt;Method&gt; [&lt;JSON argument&gt; ...]" separated by "+".
        /// </summary>
        private static List<List<string>> Split(List<string> args)
        {
            // Starting with one empty call puts arguments before any "+" into the first call: "IA
            // M x + IB N" gives [IA, M, x] and [IB, N]. A leading or trailing "+" leaves a call
            // with fewer than two entries, which the check below rejects.
            var calls = new List<List<string>> { new List<string>() };
            foreach (var arg in args)
            {
                if (arg == "+")
                {
                    calls.Add(new List<string>());
                    continue;
                }
                calls[calls.Count - 1].Add(arg);
            }
            if (calls.Any(c => c.Count < 2))
            {
                throw new ArgumentException("Each call needs a service and a method");
            }
            return calls;
        }

        /// <summary>
        /// Finds the overload whose parameters the JSON arguments fill and awaits its result.
        /// </summary>
        private static async Task<object> CallAsync(Composition composition, string serviceName, string methodName, string[] jsonArguments)
        {
            var serviceType = composition.ServiceTypes.SingleOrDefault(t => t.Name == serviceName)
                ?? throw new ArgumentException($"Unknown service {serviceName}; one of: {string.Join(", ", composition.ServiceTypes.Select(t => t.Name))}");
            // The inherited interfaces are searched too, because GetMethods on an interface omits
            // members of its base interfaces. An overload fits when required ≤ supplied ≤ total
            // parameters: M(int a, int b = 0) takes 1 or 2 arguments.
            var methods = new[] { serviceType }.Concat(serviceType.GetInterfaces()).SelectMany(t => t.GetMethods())
                .Where(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= jsonArguments.Length && jsonArguments.Length <= m.GetParameters().Length)
                .ToList();
            if (methods.Count == 0)
            {
                throw new ArgumentException($"{serviceName} has no method {methodName} taking {jsonArguments.Length} argument(s)");
            }
            Exception bindError = null;
            foreach (var method in methods)
            {
                object[] values;
                try
                {
                    // Optional parameters left unsupplied take their declared default; a
                    // JsonException moves on to the next overload and keeps the error for the
                    // final message.
                    values = method.GetParameters().Select((p, i) => i < jsonArguments.Length ? JsonConvert.DeserializeObject(jsonArguments[i], p.ParameterType) : p.DefaultValue).ToArray();
                }
                catch (JsonException ex)
                {
                    bindError = ex;
                    continue;
                }
                // Only the first overload whose arguments bind is invoked; its exceptions are not
                // caught here.
                var result = method.Invoke(composition.Get(serviceType), values);
                if (result is Task task)
                {
                    await task;
                    // A generic Task's Result is read through reflection because T is known only
                    // at run time; a plain Task yields null.
                    return method.ReturnType.IsGenericType ? task.GetType().GetProperty("Result").GetValue(task) : null;
                }
                return result;
            }
            throw new ArgumentException($"The arguments do not fit {serviceName}.{methodName}: {bindError?.Message}");
        }
    }
}
