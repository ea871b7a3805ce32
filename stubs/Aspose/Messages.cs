// Stand-in for Aspose.Email's message types: a message is its MIME content, handled by MimeKit.
using System.IO;
using MimeKit;
using MimeKit.Utils;

namespace Aspose.Email
{
    public class MailMessage
    {
        internal readonly MimeMessage Mime;

        internal MailMessage(MimeMessage mime) => Mime = mime;

        public MailMessage(string from, string to, string subject, string body)
        {
            Mime = new MimeMessage { Subject = subject, MessageId = MimeUtils.GenerateMessageId(), Body = new TextPart("plain") { Text = body } };
            Mime.From.Add(MailboxAddress.Parse(from));
            Mime.To.Add(MailboxAddress.Parse(to));
        }

        public string MessageId => Mime.MessageId;

        public string Subject => Mime.Subject;

        /// <summary>
        /// The options are ignored and MIME is always written, whereas in Aspose they choose the
        /// saved format.
        /// </summary>
        public void Save(Stream stream, SaveOptions options) => Mime.WriteTo(stream);
    }

    public class SaveOptions
    {
        public static SaveOptions DefaultEml { get; } = new SaveOptions();
    }

    public class MailConversionOptions
    {
    }
}

namespace Aspose.Email.Mapi
{
    public class MapiMessage
    {
        internal readonly MimeMessage Mime;

        internal MapiMessage(MimeMessage mime) => Mime = mime;

        public string Subject => Mime.Subject;

        public static MapiMessage FromMailMessage(MailMessage message) => new MapiMessage(message.Mime);

        public MailMessage ToMailMessage(MailConversionOptions options) => new MailMessage(Mime);
    }
}
