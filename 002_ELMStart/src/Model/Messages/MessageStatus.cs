/*
 * Turns a job's plausibility-check state into one user text. The nested PlausibilityState carries
 * the finished flag and the notifications that ToString appends.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ELMStart.Properties;

namespace ELMStart.Model.Messages
{
    public class MessageStatus
    {
        public bool JobFinished { get; set; }
        public PlausibilityState Plausibility { get; set; }

        /// <summary>
        /// Returns early for the two waiting states. With no plausibility data yet it gives a
        /// request-status prompt, and an unfinished check gives the processing text. Only a
        /// finished check produces the accepted line, followed by every info and then every
        /// warning, each starting with its own blank lines from NotificationPrinter.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (Plausibility == null)
            {
                sb.Append(MessageTexts.RequestStatus + "!");
                return sb.ToString();
            }
            if (Plausibility?.CheckingFinished == false)
            {
                sb.Append(MessageTexts.StatusProcessing?? "");
                return sb.ToString();
            }

            sb.Append(MessageTexts.DistributorOkay + ".");
            foreach (var info in Plausibility?.Infos ?? Enumerable.Empty<NotificationType1>())
            {
                sb.Append(NotificationPrinter.InfoToString(info));
            }
            foreach (var warning in Plausibility?.Warnings ?? Enumerable.Empty<NotificationType1>())
            {
                sb.Append(NotificationPrinter .WarningToString(warning));
            }

            return sb.ToString();
        }
        
        public class PlausibilityState 
        {
            public bool CheckingFinished { get; set; }
            public IEnumerable<NotificationType1> Warnings { get; set; }
            public IEnumerable<NotificationType1> Infos { get; set; }
        }
    }
}
