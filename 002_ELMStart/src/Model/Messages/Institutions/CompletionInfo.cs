/*
 * Holds the completion window for a job and reports whether it is still open. The institutions
 * read CompletionNeeded and IsExpired to derive their completion status, and ToString renders the
 * matching user text.
 */
using ELMStart.Properties;
using System;
using System.Linq;
using System.Text;

namespace ELMStart.Model.Messages.Institutions
{
    public class CompletionInfo
    {
        public enum Status { NotNeededd, Pending, Expired, Ok }
        
        public  static string NoCompletion { get =>MessageTexts.InfoNoCompletion;}
        public static string CompletionOk { get => MessageTexts.CompletionOk; }
        
        public bool CompletionNeeded { get; set; }
        public Uri URL { get; set; }

        public DateTime ExpiryDate { get; set; }
        public string AccessKey { get; set; }
        public string Password { get; set; }

       
        /// <summary>
        /// Three cases: not needed gives the no-completion text; needed and still open gives the
        /// deadline formatted with the app culture; needed and expired gives an expired line
        /// followed by the resend hint.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (CompletionNeeded)
            {
                if (!IsExpired())
                {
                    sb.Append(MessageTexts.CompletionUntil + ": " + ExpiryDate.ToString("dd. MMM yyyy HH:mm", Program.ELMMain.AppCulture));
                }
                else
                {
                    sb.AppendLine(MessageTexts.CompletionExpired??"");
                    sb.Append(MessageTexts.ErrorResend);
                }
                

            }
            else
            {
                sb.Append(MessageTexts.InfoNoCompletion);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Compares against local time, and is never true when no completion is needed, whatever
        /// ExpiryDate holds.
        /// </summary>
        public bool IsExpired()
        {
            return CompletionNeeded && ExpiryDate < DateTime.Now;
        }
    }
}
