/*
 * Holds the status response for one submitted job and renders it as text and as an icon key for
 * the institution classes' Details rows. Progress selects which state applies, and Success or
 * Error carries the detail for the matching state. Each nested class writes a header chosen by its
 * response or fault code, then its notifications through NotificationPrinter.
 */
using ELMStart.Properties;
using Swissdec.Elm.Viewgen.Plugin.Report.Fak;
using Swissdec.Elm.Viewgen.Plugin.Report.Ktg;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ELMStart.Model.Messages.Institutions
{
    public class JobStatus
    {
        /// <summary>
        /// Infos and Warnings are enumerated directly in ToString, so both must be set, possibly
        /// empty, before it is called.
        /// </summary>
        public class StatusSuccess
        {
            public ResponseCodeType Code { get; set; }

            public IEnumerable<NotificationType1> Infos { get; set; }

            public IEnumerable<NotificationType1> Warnings { get; set; }

            public override string ToString()
            {
                var builder = new StringBuilder();
                // Codes other than the two listed add no header line, leaving just the
                // notifications.
                switch (Code)
                {
                    case ResponseCodeType.Accepted:
                        builder.AppendLine(Strings.txtAccepted);
                        break;
                    case ResponseCodeType.AcceptedWithWarning:
                        builder.AppendLine(Strings.txtAcceptedWithWarning);
                        break;
                }
                foreach (var info in Infos)
                {
                    builder.Append(NotificationPrinter.InfoToString(info));
                }
                foreach (var warning in Warnings)
                {
                    builder.Append(NotificationPrinter.WarningToString(warning));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Same precondition as StatusSuccess, extended to Errors: all three notification lists
        /// must be set before ToString.
        /// </summary>
        public class StatusError
        {
            public FaultCodeType Code { get; set; }

            public IEnumerable<NotificationType1> Infos { get; set; }

            public IEnumerable<NotificationType1> Warnings { get; set; }

            public IEnumerable<NotificationType1> Errors { get; set; }

            public string EndUserInformation { get; internal set; }

            public string DetailInformation { get; internal set; }

            public override string ToString()
            {
                var builder = new StringBuilder();
                // Only three fault codes get a header text. Any other code starts directly with
                // the end-user and detail information.
                switch (Code)
                {
                    case FaultCodeType.ValidationInvalidDocument:
                        builder.AppendLine(MessageTexts.ErrorStatusNotValid);
                        break;
                    case FaultCodeType.ValidationIncomprehensiveData:
                        builder.AppendLine(MessageTexts.ErrorStatusNotPlausible);
                        break;
                    case FaultCodeType.FormalValidationFailed:
                        builder.AppendLine(MessageTexts.ErrorStatusNotAccepted);
                        break;
                }
                if (!string.IsNullOrEmpty(EndUserInformation))
                {
                    // The leading newline plus AppendLine puts a blank line before each non-empty
                    // information block.
                    builder.AppendLine("\n" + EndUserInformation);
                }
                if (!string.IsNullOrEmpty(DetailInformation))
                {
                    builder.AppendLine("\n" + DetailInformation);
                }
                foreach (var info in Infos)
                {
                    builder.Append(NotificationPrinter.InfoToString(info));
                }
                foreach (var warning in Warnings)
                {
                    builder.Append(NotificationPrinter.WarningToString(warning));
                }
                foreach (var error in Errors)
                {
                    builder.Append(NotificationPrinter.ErrorToString(error));
                }
                return builder.ToString();
            }
        }

        public ItemChoiceType2? Progress { get; set; }

        public StatusSuccess Success { get; set; }

        public StatusError Error { get; set; }

        /// <summary>
        /// Returns null when Progress is Error or Success but the matching detail object is unset;
        /// the Details properties then use their own fallback text. A null Progress or any unlisted
        /// value gives the generic request-status text.
        /// </summary>
        public override string ToString()
        {
            switch (Progress)
            {
                case ItemChoiceType2.Processing:
                    return MessageTexts.StatusProcessing;
                case ItemChoiceType2.Ignored:
                    return MessageTexts.ErrorIgnored;
                case ItemChoiceType2.Error:
                    return Error?.ToString();
                case ItemChoiceType2.Success:
                    return Success?.ToString();
            }
            return MessageTexts.RequestStatus;
        }

        /// <summary>
        /// Maps Progress to the icon keys used in Details rows. Error and Ignored share the error
        /// icon, and a null Progress gives info.
        /// </summary>
        public string Icon()
        {
            switch (Progress)
            {
                case ItemChoiceType2.Error:
                case ItemChoiceType2.Ignored:
                    return "error";
                case ItemChoiceType2.Processing:
                    return "wait";
                case ItemChoiceType2.Success:
                    return "ok";
            }
            return "info";
        }
    }
}
