/*
 * Value types for a correction: each record holds one month's canton, tax code, reason codes and
 * amounts, and a group pairs an old and a new record.
 */
using System;

namespace ELMStart.Model
{
	public struct CorrectionRecord
	{
		public DateTime Month { get; set; }
		public string Canton { get; set; }
		public string TaxCode { get; set; }
		public string PredefinedCategory { get; set; }
		public int EntryReason { get; set; }
		public int MutationReasons { get; set; }
		public int WithdrawlReason { get; set; }
		public decimal TaxableEarnings { get; set; }
		public decimal AscertainedEarning { get; set; }
		public decimal TaxAmount { get; set; }
		public decimal TaxCommission { get; set; }
	}

	public struct CorrectionRecordGroup
	{
		public bool ConfirmOnly { get; set; }
		public DateTime ReasonsValidOf { get; set; }
		/// <summary>
		/// Old and New are struct-typed properties, so their getters return copies and a field
		/// cannot be assigned through them; replace the whole record instead.
		/// </summary>
		public CorrectionRecord Old { get; set; }
		public CorrectionRecord New{ get; set; }
	}
}
