/*
 * Models a QST report message with the same send state, detail rows and progress roll-up as the
 * other message types. Its Name is built from the month of the first tax-at-source salary in the
 * staff list. QstSalaryTotals sums per-period amounts into new objects. TaxCodePeriodItem turns a
 * correction record into a one-month period with its tax code and category.
 */
using ELMStart.Model.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELMStart.Model
{
    public class QstMessage : ELMStart.Model.Messages.IMessageInfos
    {
		public string RequestID { get; set; }
		public DateTime TransmissionDate { get; set; }
		public bool TestCase { get; set; }
		public bool JobFinished { get; set; }

		public string JobKey { get; set; }
        public string Filename { get; set; }
        public bool IsSent => JobKey?.Length > 0;
        
        public DeclareSalaryRequest Request { get; set; }
        public MessageStatus Status { get; set; }

        public string Name
        {
            get
            {
				string substitution = Request.Substitution != null ? " (" + Properties.Strings.txtSubstitution + ")" : string.Empty;
				string testcase = TestCase ? " (" + Properties.Strings.txtTestcase + ")" : string.Empty;

				// Takes the first staff member with tax-at-source salaries and the first of those
				// salaries. First throws if no member has any, and ParseExact throws unless
				// CurrentMonth is in yyyy-MM form.
				var pers = (from per in Request.SalaryDeclaration.Company.Staff where per.TaxAtSourceSalaries != null select per).First();
                var ym = System.DateTime.ParseExact(pers.TaxAtSourceSalaries.First().CurrentMonth, "yyyy-MM", System.Globalization.CultureInfo.InvariantCulture);

                // The month is reformatted as the abbreviated month name and year in the
                // application culture. It is followed by the bracketed transmission date and the
                // optional substitution and test-case suffixes.
                return Properties.Strings.txtQstReport + " " + ym.ToString("MMM yyyy", Program.ELMMain.AppCulture) +
                       " (" + TransmissionDate.ToString("dd.MM.yyyy", Program.ELMMain.AppCulture) + ")" +
					   substitution + testcase;
            }
        }

        /// <summary>
        /// Unlike the other message types, every row here carries an institutionId, including the
        /// not-sent row. A sent message yields a sent row and then a status row.
        /// </summary>
        public IEnumerable<System.Collections.Generic.Dictionary<string, string>> Details
        {
            get
            {
                if (!IsSent)
                {
                    // not sent
                    yield return new Dictionary<string, string>
                        {
                            {"icon", "info"}, {"institutionId", "Swissdec"}, {"message", Properties.MessageTexts.MessageNotSent}, {"requestId", RequestID}
                        };
                }
                else
                {
                    // sent
                    yield return new Dictionary<string, string>
                        {
                            {"icon", "ok"}, {"institutionId", "Swissdec"}, {"message", Properties.MessageTexts.MessageSent}, {"requestId", RequestID}
                        };

                    yield return new Dictionary<string, string>
                        {
                            {"icon", this.Icon()}, {"institutionId", "Swissdec"}, {"requestId", RequestID},
                            {"message", Status?.ToString()},
                        };
                }
            }
        }

        public ELMStart.Model.Messages.Progress Progress
        {
            get
            {
                // Reaches Result only once the message is sent and plausibility checking has
                // finished, then drops to the lowest Domain.Progress by enum order.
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

        private string Icon()
        {
            if (Status != null)
            {
                // Warnings take precedence over a finished check.
                if (Status.Plausibility?.Warnings?.Count() > 0) return "warning";
                if (Status.Plausibility?.CheckingFinished ?? false) return "ok";
            }
            return "info";
        }

        public IList<Domain> Domains { get; set; } = new List<Domain>();
    }

    public class QstSalaryTotals
    {
        public System.DateTime Month { get; set; }
        public decimal TaxableEarnings { get; set; }
        public decimal TaxAtSource { get; set; }
        public decimal Commission { get; set; }

        /// <summary>
        /// Returns a new object and leaves both operands unchanged. Amounts are summed and the
        /// period is taken from other, so 100 and 50 taxable earnings give 150 with other's period.
        /// </summary>
        public QstSalaryTotals Add(QstSalaryTotals other)
        {
            return new QstSalaryTotals
            {
                Period = other.Period,
                TaxableEarnings = TaxableEarnings + other.TaxableEarnings,
                TaxAtSource = TaxAtSource + other.TaxAtSource,
                Commission = Commission + other.Commission,
            };
        }

        public TimePeriodType Period { get; set; } = new TimePeriodType();
    }

    public class TaxCodePeriodItem
    {
        public TaxCodePeriodItem()
        {
            Period = new TimePeriodType();
        }

        /// <summary>
        /// Chains to the parameterless constructor so that Period exists before its from and until
        /// are set to the first and last day of the record's month.
        /// </summary>
        public TaxCodePeriodItem(CorrectionRecord record)
            : this()
        {
            Period.from = Helper.Tools.ConvertToFirstDayOfMonth(record.Month);
            Period.until = Helper.Tools.ConvertToLastDayOfMonth(record.Month);
            TaxCode = record.TaxCode;
            PredefinedCategory = record.PredefinedCategory;
        }

        public TimePeriodType Period { get; set; }
        public string TaxCode { get; set; }
        public string PredefinedCategory { get; set; }

        /// <summary>
        /// Compares only TaxCode and PredefinedCategory, using ordinal string equality. Period is
        /// ignored, so items for different months can be equal.
        /// </summary>
        public bool EqualTo(TaxCodePeriodItem other) => this.TaxCode == other.TaxCode && this.PredefinedCategory == other.PredefinedCategory;
    }
}
