/*
 * Models an annual salary declaration message with the same send state, progress and detail rows
 * as the other message types. Its Name differs: it includes the declaration's accounting period
 * before the transmission date. Progress depends on the Domains list, and each domain reduces the
 * progress of its own institutions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELMStart.Model.Messages
{
    public class AnnualSalaryMessage : IMessageInfos
    {
		public string RequestID { get; set; }
		public DateTime TransmissionDate { get; set; }
		public bool TestCase { get; set; }
		public bool JobFinished { get; set; }
		
		public string JobKey { get; set; }

		public string Filename { get; set; }	
        /// <summary>
        /// True only for a non-empty JobKey; a null key compares as false.
        /// </summary>
        public bool IsSent => JobKey?.Length > 0;

        public DeclareSalaryRequest Request { get; set; }
        public MessageStatus Status { get; set; }
        /// <summary>
        /// The label is the annual text, then the accounting period, then the transmission date as
        /// dd.MM.yyyy in the application culture in brackets. After that come " (substitution)"
        /// when Request.Substitution is set and " (testcase)" when TestCase is true, in that order.
        /// </summary>
        public string Name
        {
            get
            {
				string substitution = Request.Substitution != null ? " (" + Properties.Strings.txtSubstitution + ")" : string.Empty;
				string testcase = TestCase ? " (" + Properties.Strings.txtTestcase + ")" : string.Empty;
				return Properties.Strings.txtAnualMessage + " " + Request.SalaryDeclaration.GeneralSalaryDeclarationDescription.AccountingPeriod
					+ " (" + TransmissionDate.ToString("dd.MM.yyyy", Program.ELMMain.AppCulture) + ")"
					+ substitution + testcase;
			}
        }
		public ELMStart.Model.Messages.Progress Progress
		{
			get
			{
				var progress = Progress.Created;

				if (IsSent)
				{
					progress = Progress.Sent;
					// Without a finished plausibility check the message stays at Sent, even if its
					// domains already hold results.
					if (Status.Plausibility?.CheckingFinished ?? false)
					{
						progress = Progress.Result;
						foreach (var domain in Domains)
						{
							var dp = domain.Progress;
							if (dp < progress) progress = dp;
						}
					}
				}

				return progress;
			}
		}

		/// <summary>
		/// Lazily yields one not-sent row before sending. After sending it yields a sent row, then
		/// a status row whose icon comes from Icon and whose message is the Status text, which is
		/// null when there is no Status.
		/// </summary>
		public IEnumerable<System.Collections.Generic.Dictionary<string, string>> Details
        {
            get
            {
                if (!IsSent)
                {
                    //Nachricht wurde noch nicht gesendet
                    yield return new Dictionary<string, string>
                            {
                                {"icon", "info"}, {"requestId", RequestID}, {"message", Properties.MessageTexts.MessageNotSent}
                            };
                }
                else
                {
                    //Nachricht wurde gesendet
                    yield return new Dictionary<string, string>
                            {
                                {"icon", "ok"}, {"requestId", RequestID}, {"message", Properties.MessageTexts.MessageSent}
                            };

                    yield return new Dictionary<string, string>
                            {
                                {"icon", this.Icon()},
                                {"institutionId", "Swissdec"}, {"requestId", RequestID},
                                {"message", Status?.ToString()},
                            };
                }
            }
        }

        private string Icon()
        {
			// Icon depending on message status
            if (Status != null)
            {
                if (Status.Plausibility?.Warnings?.Count() > 0) return "warning";
                if (Status.Plausibility?.CheckingFinished ?? false) return "ok";
            }
            return "info";
        }

        public IList<Domain> Domains { get; set; } = new List<Domain>();
    }
}
