// Stands in for Xamarin.Essentials Email, EmailMessage and EmailBodyFormat: the phone's mail app opens the message.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum EmailBodyFormat
    {
        PlainText,
        Html
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public EmailBodyFormat BodyFormat { get; set; }

        public List<string> To { get; set; } = new List<string>();

        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public static class Email
    {
        /// <summary>The phone's mail app; null means the phone has none. By default a line on the console.</summary>
        public static Action<EmailMessage> Composing { get; set; } = message => Console.WriteLine(
            $"[email] to: {string.Join(", ", message.To)}; subject: {message.Subject}; attachments: {string.Join(", ", message.Attachments)}");

        public static Task ComposeAsync(EmailMessage message)
        {
            if (Composing == null)
                throw new FeatureNotSupportedException("No mail app on this phone.");
            Composing(message);
            return Task.CompletedTask;
        }
    }
}
