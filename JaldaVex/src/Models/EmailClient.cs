/*
 * Mail request tied to a user. The three-argument constructor sets the user, subject and body, and
 * leaves MailTo null until it is assigned.
 */
namespace JaldaVex.Models
{
    public class EmailClient
    {
        public EmailClient()
        {

        }

        public EmailClient(long userid, string subject, string body)
        {
            this.UserId = userid;
            this.Subject = subject;
            this.Body = body;
        }

        public long UserId { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public string MailTo { get; set; }
    }
}
