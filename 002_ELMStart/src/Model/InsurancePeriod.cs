/*
 * Mutable holder for one insurance period with its given and calculated date ranges, its codes,
 * its canton and a post-payment flag.
 */
using System;

#pragma warning disable IDE1006 // Naming Styles

namespace ELMStart.Model
{
	public class InsurancePeriod
	{
		/// <summary>
		/// Canton and DeductionCode start as empty strings, but InsuranceCode stays null until it
		/// is set.
		/// </summary>
		public InsurancePeriod()
		{
			this.Canton = string.Empty;
			this.DeductionCode = string.Empty;
		}
		public DateTime From { get; set; }
		public DateTime To { get; set; }
		public DateTime From_Calc { get; set; }
		public DateTime To_Calc { get; set; }
		public string DeductionCode { get; set; }
		public string Canton { get; set; }
		public string InsuranceCode { get; set; }
		public bool IsPostPayment { get; set; }
	}
}
