// Stand-in for the SendGrid v8 mail helpers: a mail of one sender, one recipient and one content,
// rendered by Get() as the JSON body of the v3 mail/send request.
using Newtonsoft.Json.Linq;

namespace SendGrid.Helpers.Mail
{
    public class Email
    {
        public Email(string email, string name = null)
        {
            Address = email;
            Name = name;
        }

        public string Address { get; }
        public string Name { get; }

        internal JObject ToJson()
        {
            var json = new JObject { ["email"] = Address };
            if (Name != null)
            {
                json["name"] = Name;
            }
            return json;
        }
    }

    public class Content
    {
        public Content(string type, string value)
        {
            Type = type;
            Value = value;
        }

        public string Type { get; }
        public string Value { get; }
    }

    /// <summary>
    /// The library's Mail also takes several recipients, contents and attachments through methods
    /// such as AddPersonalization and AddContent; here only the constructor sets its fields.
    /// </summary>
    public class Mail
    {
        private readonly Email _from;
        private readonly string _subject;
        private readonly Email _to;
        private readonly Content _content;

        public Mail(Email from, string subject, Email to, Content content)
        {
            _from = from;
            _subject = subject;
            _to = to;
            _content = content;
        }

        public string Get()
        {
            return new JObject
            {
                ["from"] = _from.ToJson(),
                ["subject"] = _subject,
                ["personalizations"] = new JArray(new JObject { ["to"] = new JArray(_to.ToJson()) }),
                ["content"] = new JArray(new JObject { ["type"] = _content.Type, ["value"] = _content.Value })
            }.ToString();
        }
    }
}
