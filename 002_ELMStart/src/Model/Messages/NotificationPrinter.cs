/*
 * Formats a notification as a header line, holding a localized label and the quality level, then
 * the whitespace-tidied description followed by its code. InfoToString, WarningToString and
 * ErrorToString differ only in the label.
 */
using ELMStart.Properties;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ELMStart.Model.Messages
{
    class NotificationPrinter
    {
        public static string InfoToString(NotificationType1 notification)
        {
            StringBuilder sb = new StringBuilder();
            // The leading \n\n, plus the trailing \n and AppendLine's own newline, set each
            // notification apart when several are concatenated into one text.
            sb.AppendLine("\n\n" + Strings.txtInfo + ": (" + notification.QualityLevel.ToString() + ")\n");
            sb.Append(TidyWhitespace(notification.Description) + " ("+ Strings.txtCode + ": " + notification.DescriptionCode + ")");
            return sb.ToString();
        }


        public static string WarningToString(NotificationType1 notification)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("\n\n" + Strings.txtWarning + ": (" + notification.QualityLevel.ToString() + ")\n");
            sb.Append(TidyWhitespace(notification.Description) + " (" + Strings.txtCode + ": " + notification.DescriptionCode + ")");

            return sb.ToString();
        }


        public static string ErrorToString(NotificationType1 notification)
        {

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("\n\n" + Strings.txtError + ": (" + notification.QualityLevel.ToString() + ")\n");
            sb.Append(TidyWhitespace(notification.Description) + " (" + Strings.txtCode + ": " + notification.DescriptionCode + ")");

            return sb.ToString();
        }


        /// <summary>
        /// Newlines become spaces, runs of two or more spaces shrink to one, and the ends are
        /// trimmed. For example "a\n  b " becomes "a   b ", then "a b ", then "a b". Tabs and
        /// carriage returns are left as they are.
        /// </summary>
        private static string TidyWhitespace(string text)
        {

            return Regex.Replace(text.Replace('\n', ' '), " {2,}", " ").Trim();

        }


    }

}
