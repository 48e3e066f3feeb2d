namespace Melvanex.Infrastructure.Messaging.Base
{
    /// <summary>
    /// Wraps an event body so that it is published under the type it was created as.
    /// </summary>
    public static class Envelope
    {
        public static Envelope<T> Create<T>(T body)
        {
            return new Envelope<T>(body);
        }
    }

    public class Envelope<T>
    {
        public Envelope(T body)
        {
            Body = body;
        }

        public T Body { get; }
    }
}
