/*
 * Describes one AHV change message for display. IsSent comes from JobKey. Progress combines the
 * send state, the plausibility check and the progress of each domain. Name and Details build the
 * label and status rows shown for the message. AhvEaDomain is a Domain subclass that adds no
 * members.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELMStart.Model.Messages
{
	public class AhvChangeMessage : IMessageInfos
	{
		public string RequestID { get; set; }
		public DateTime TransmissionDate { get; set; }
		public bool TestCase { get; set; }
		public bool JobFinished { get; set; }

		public string JobKey { get; set; }
		public string Filename { get; set; }
		/// <summary>
		/// A null JobKey makes the lifted comparison false, so both a null key and an empty key
		/// count as not sent.
		/// </summary>
		public bool IsSent => JobKey?.Length > 0;

		public DeclareSalaryRequest Request { get; set; }
		public MessageStatus Status { get; set; }
		/// <summary>
		/// Starts at Created and becomes Sent once a job key exists. After plausibility checking
		/// finishes it becomes Result, lowered to the smallest Domain.Progress by enum order. With
		/// no domains it stays Result.
		/// </summary>
		public Progress Progress
		{
			get
			{
				var progress = Progress.Created;

				if (IsSent)
				{
					progress = Progress.Sent;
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
		public string Name
		{
			get
			{
				string substitution = Request.Substitution != null ? " (" + Properties.Strings.txtSubstitution + ")" : string.Empty;
				string testcase = TestCase ? " (" + Properties.Strings.txtTestcase + ")" : string.Empty;
				return Properties.Strings.txtAhvMutation + ": " + TransmissionDate.ToString("dd.MM.yyyy", Program.ELMMain.AppCulture) + substitution + testcase;
			}
		}

		public IEnumerable<System.Collections.Generic.Dictionary<string, string>> Details
		{
			get
			{
				if (!IsSent)
				{
					// not sent 
					yield return new System.Collections.Generic.Dictionary<string, string>
						{
							{"icon", "info"}, {"requestId", RequestID}, {"message", Properties.MessageTexts.MessageNotSent}
						};
				}
				else
				{
					// sent
					yield return new System.Collections.Generic.Dictionary<string, string>
						{
							{"icon", "ok"}, {"requestId", RequestID}, {"message", Properties.MessageTexts.MessageSent}
						};

					yield return new System.Collections.Generic.Dictionary<string, string>
						{
							{"icon", this.Icon()}, {"institutionId", "Swissdec"}, {"message", Status?.ToString()}, {"requestId", RequestID},
						};
				}
			}
		}

		/// <summary>
		/// A plausibility warning outranks a finished check, so a finished check with warnings
		/// shows warning. A missing Status or an unfinished check gives info.
		/// </summary>
		private string Icon()
		{
			if (Status != null)
			{
				if (Status.Plausibility?.Warnings?.Count() > 0) return "warning";
				if (Status.Plausibility?.CheckingFinished ?? false) return "ok";
			}
			return "info";
		}

		public IList<Domain> Domains { get; set; } = new List<Domain>();
	}

	public class AhvEaDomain : Domain
	{

	}
}
