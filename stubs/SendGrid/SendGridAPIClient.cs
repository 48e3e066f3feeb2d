// Stand-in for the SendGrid v8 client. The SendGrid server can't be reached from here, so a
// `client.mail.send.post(requestBody: json)` call delivers the mail through System.Net.Mail, as the
// host's <system.net><mailSettings> say (an SMTP server or a pickup folder).
using System;
using System.Configuration;
using System.Dynamic;
using System.Linq;
using System.Net.Configuration;
using System.Net.Mail;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace SendGrid
{
    public class SendGridAPIClient
    {
        public dynamic client;

        public SendGridAPIClient(string apiKey)
        {
            client = new Resource(string.Empty);
        }

        /// <summary>
        /// One step of the fluent path: each member read adds a segment, post sends the body.
        /// </summary>
        private class Resource : DynamicObject
        {
            private readonly string _path;

            public Resource(string path)
            {
                _path = path;
            }

            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                result = new Resource(_path + "/" + binder.Name);
                return true;
            }

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                if (binder.Name != "post" || _path != "/mail/send" || args.Length != 1)
                {
                    throw new NotSupportedException($"{binder.Name} {_path} is not supported");
                }
                var body = (string)args[0];
                result = Task.Run(() => Send(JObject.Parse(body)));
                return true;
            }

            private static void Send(JObject request)
            {
                using (var message = new MailMessage())
                using (var smtp = new SmtpClient())
                {
                    // Mono's SmtpClient reads only the network part of <smtp>, so the delivery method
                    // and the pickup folder are applied here.
                    var settings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                    if (settings != null && settings.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                    {
                        smtp.DeliveryMethod = settings.DeliveryMethod;
                        smtp.PickupDirectoryLocation = settings.SpecifiedPickupDirectory.PickupDirectoryLocation;
                    }
                    message.From = new MailAddress((string)request["from"]["email"], (string)request["from"]["name"]);
                    message.Subject = (string)request["subject"];
                    foreach (var to in request["personalizations"].SelectMany(p => p["to"]))
                    {
                        message.To.Add(new MailAddress((string)to["email"], (string)to["name"] ?? string.Empty));
                    }
                    var content = request["content"].First;
                    message.IsBodyHtml = (string)content["type"] == "text/html";
                    message.Body = (string)content["value"];
                    smtp.Send(message);
                }
            }
        }
    }
}
