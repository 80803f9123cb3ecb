/*
 * Groups the institutions of one domain and rolls up their state. The domain is ready only when
 * every institution has finished and pending when any institution is pending. Its progress is the
 * lowest institution progress.
 */
using System;
using System.Collections.Generic;
using ELMStart.Model.Messages.Institutions;

namespace ELMStart.Model.Messages
{
    public class Domain
    {
        public string Name { get; set; } = string.Empty;

		public IList<IInstitution> Institutions { get; set; } = new List<IInstitution>();

		public bool AllResultsReady
		{
			get
			{
				foreach (var ins in Institutions)
				{
					if (!ins.ResultFinished) return false;
				}
				return true;
			}
		}

		public bool HasResultsPending
		{
			get
			{
				foreach (var ins in this.Institutions)
				{
					if (ins.ResultPending)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Starts at Result, so a domain with no institutions reports Result.
		/// </summary>
		public virtual Progress Progress
		{
			get
			{
				var progress = Progress.Result;
				foreach (var ins in Institutions)
				{
					var ip = ins.Progress;
					if (ip < progress) progress = ip;
				}
				return progress;
			}
		}
	}
}
