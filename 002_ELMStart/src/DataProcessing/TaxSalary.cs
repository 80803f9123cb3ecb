/*
 * Builds the tax salary part of a salary declaration, one staff row per call to Do. Do resets and
 * defines the periods for the given pid. DoOnePeriod then writes either a tax salary record or an
 * annuity record, chosen by the Type column of the person's description row. Every amount comes
 * from GetSasNumTotal, which takes the person's Res rows whose period ids fall in a period's
 * calculation window and adds or subtracts each one by its effect. The two tag counters grow
 * during Do, and DoTotals copies their current values into the company's salary counters, so it
 * reflects only the rows processed before it is called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using ELMStart.Model;
using ELMStart.Helper;
using ELMStart.Properties;
using ELMStart.ELM;

namespace ELMStart.DataProcessing
{
	/// <summary>
	/// Holds per-person state in the base class: Pid, InsurancePeriods and NumberOfSalaryTags. The
	/// methods here read that state instead of passing it along.
	/// </summary>
	class TaxSalary : DataProcessingBase
	{
		//Constructor
		public TaxSalary(SalaryDeclarationType sd, FilterData filter) : base(sd, filter)
		{
		}

		/// <summary>
		/// Counts the periods handled by the annuity branch of DoOnePeriod. NumberOfSalaryTags
		/// counts only the tax salary records that were actually stored.
		/// </summary>
		public uint NumberOfSalaryTagsAnnuity { get; set; }

		/// <summary>
		/// Computes nothing itself. It only publishes the counters gathered by earlier Do calls.
		/// </summary>
		public override void DoTotals()
		{
			DoSalaryTags();
		}

		public override void DoSalaryTags()
		{
			// The paired Specified flags follow the XmlSerializer convention, so setting them true
			// writes the counters even when they are zero.
			SD.Company.SalaryCounters.NumberOfTaxSalaryTags = NumberOfSalaryTags;
			SD.Company.SalaryCounters.NumberOfTaxSalaryTagsSpecified = true;
			SD.Company.SalaryCounters.NumberOfTaxAnnuityTags = NumberOfSalaryTagsAnnuity;
			SD.Company.SalaryCounters.NumberOfTaxAnnuityTagsSpecified = true;
		}

		/// <summary>
		/// Returns a new controls element with ProcessByDistributor set. It reads and changes no
		/// state.
		/// </summary>
		public ControlsType DoJob()
		{
			ControlsType CoT = new ControlsType
			{
				ProcessByDistributor = true
			};
			return CoT;
		}

		/// <summary>
		/// Pid must be stored before DefinePeriods, because that method and every later lookup read
		/// Pid, not the parameter. InsurancePeriods is shared between persons, so it is cleared
		/// first.
		/// </summary>
		public override void Do(int rowCnt, string pid)
		{
			// Store Pid for later use
			this.Pid = pid;
                
			// Zeiträume löschen
			this.InsurancePeriods.Clear();
			// Zeiträume bestimmen
			this.DefinePeriods();

			int periodCounter = 0;

			// DefinePeriods as shown always adds one period, so the TaxSalary array normally has
			// length one. The guard leaves TaxSalaries untouched when there are no periods.
			if (this.InsurancePeriods.Count > 0)
			{
				// TaxSalaries is replaced on every call, so anything already stored on this staff
				// row is discarded.
				SD.Company.Staff[rowCnt].TaxSalaries = new TaxSalariesType();
				SD.Company.Staff[rowCnt].TaxSalaries.TaxSalary = new TaxSalaryType[InsurancePeriods.Count];

				foreach (var period in this.InsurancePeriods)
				{
					this.DoOnePeriod(rowCnt, period, periodCounter);
					periodCounter++;
				}
			}
		}

		/// <summary>
		/// periodCounter indexes both InsurancePeriods and the TaxSalary array, so the two must
		/// stay in the same order.
		/// </summary>
		protected override void DoOnePeriod(int rowCnt, InsurancePeriod period, int periodCounter)
		{
			// HasTaxSalary is true only when the description row's Type is exactly "1". Every
			// other value, including null, goes to the annuity branch.
			if (HasTaxSalary())
			{
				TaxSalaryType taxSalaryPeriod = DoTaxSalary(period);

				//No exception s. 216 -> no tax salary tags
				if (taxSalaryPeriod != null)
				{
					// The stored Period uses From/To, which are the employment dates. The amounts
					// used the whole-year From_Calc/To_Calc window. For example, an entry during
					// the year gives a Period that starts on the entry date, while the sums still
					// cover the full year.
					TimePeriodType timePeriod = new TimePeriodType()
					{
						from = this.InsurancePeriods[periodCounter].From,
						until = this.InsurancePeriods[periodCounter].To,
					};
					taxSalaryPeriod.Period = timePeriod;
					SD.Company.Staff[rowCnt].TaxSalaries.TaxSalary[periodCounter] = taxSalaryPeriod;
					// The tag is counted only when a record is stored. DoNLAH must run after
					// Period is set, because it reads Period.from and Period.until for the child
					// allowance sum.
					NumberOfSalaryTags++;

					// NLAH (Nebenleistungen ab Hand)
					DoNLAH(ref SD.Company.Staff[rowCnt].TaxSalaries.TaxSalary[periodCounter], period);
				}
				else
				{
					// A null from DoTaxSalary drops the whole TaxSalaries element for this person,
					// not only this period's slot.
					SD.Company.Staff[rowCnt].TaxSalaries = null;
				}
			}
			else
			{
				// Each annuity period adds one to the annuity counter. The array is sized to the
				// period count, but only index 0 is filled, which matches the single period from
				// DefinePeriods.
				NumberOfSalaryTagsAnnuity++;

				// SalaryDeclaration.Staff.Tax.TaxSalary is for people who were employee und annuitant
				// SalaryDeclaration.Staff.Tax.TaxMarkAnnuity is for people who were full annuitants
				SD.Company.Staff[rowCnt].TaxSalaries.TaxAnnuity = new TaxAnnuityType[InsurancePeriods.Count];
				SD.Company.Staff[rowCnt].TaxSalaries.TaxAnnuity[0] = DoTaxAnnuity(Pid, period);
			}
		}

		/// <summary>
		/// Builds exactly one period per person. When there is salary but no employment in the year,
		/// the employment dates are taken from the previous year's records. The calculation
		/// window is always the whole current year, whichever branch runs.
		/// </summary>
		protected override void DefinePeriods()
		{
			#region Austritt

			// True when GetAllPexRecords finds no employment records for the current year.
			bool notEmployed = !Tools.GetAllPexRecords(DB, Pid, Program.ELMMain.YearStart, Program.ELMMain.YearEnd).Any();

			// Sums the salary types behind the WasPaid parameter over the current year. Any
			// positive total counts as paid.
			bool hasSalaryPayments =
				Tools.GetSalaryValueForPeriod(DB, Pid, Program.ELMMain.Prm.GetValue((int)PrmKey.WasPaid),
					Program.ELMMain.YearStart, Program.ELMMain.YearEnd) > 0
					? true
					: false;

			InsurancePeriod oneInsPeriod = new InsurancePeriod();

			// Keine Anstellung im Policen-Zeitraum, aber Lohn
			if (hasSalaryPayments && notEmployed)
			{
				// Both bounds move back one year, so the employment dates come from the previous
				// year's records. If none exist there either, GetEmploymentPeriod returns that
				// whole previous year.
				oneInsPeriod = GetEmploymentPeriod(Program.ELMMain.YearStart.AddYears(-1), Program.ELMMain.YearEnd.AddYears(-1));
			}
			else
			{
				oneInsPeriod = GetEmploymentPeriod(Program.ELMMain.YearStart, Program.ELMMain.YearEnd);
			}

			// GetSasNumTotal filters on From_Calc/To_Calc, so the amounts always cover the current
			// year, whichever branch ran above.
			oneInsPeriod.From_Calc = Program.ELMMain.YearStart;
			oneInsPeriod.To_Calc = Program.ELMMain.YearEnd;
			this.InsurancePeriods.Add(oneInsPeriod);

			#endregion
		}

		#region DoX

		/// <summary>
		/// Fills one tax salary record from SAS totals. SAS 1 is the income, 2 to 4 are handled by
		/// DoNebenleistungen, and 5, 6 and 9 also carry text. SAS 7 and 8 are plain amounts, 10 to
		/// 12 are sign-flipped contributions, 13 is the deduction at source, and 14 to 19 are
		/// handled by DoSpesen.
		/// </summary>
		private TaxSalaryType DoTaxSalary(InsurancePeriod period)
		{
			DataRow row = GetDescriptionTable();
			TaxSalaryType taxSalaryPeriod = new TaxSalaryType();
			// Field<bool> throws on DBNull, so these flag columns must hold a value.
			if (row.Field<bool>("LunchChecks"))
			{
				taxSalaryPeriod.CanteenLunchCheck = new EmptyType1();
			}

			if (row.Field<bool>("FreeCommute"))
			{
				taxSalaryPeriod.FreeTransport = new EmptyType1();
			}

			// Income is always marked as specified, even when it is zero.
			taxSalaryPeriod.Income = Tools.Cvt2DecimalForm(GetSasNumTotal(1, period));
			taxSalaryPeriod.IncomeSpecified = true;
			taxSalaryPeriod.FringeBenefits = DoNebenleistungen(Pid, period);
			string text;
			decimal sum = 0;
			// sum and text are reused, and each out call overwrites text, so each block sees only
			// its own SAS number's label.
			sum = GetSasNumTotal(5, out text, period);
			if (sum != 0)
			{
				taxSalaryPeriod.SporadicBenefits = new SortSumType
				{
					Sum = sum,
					Text = text
				};
			}

			sum = GetSasNumTotal(6, out text, period);
			if (sum != 0)
			{
				taxSalaryPeriod.CapitalPayment = new SortSumType
				{
					Sum = sum,
					Text = text
				};
			}

			sum = GetSasNumTotal(7, period);
			if (sum != 0)
			{
				taxSalaryPeriod.OwnershipRight = sum;
				taxSalaryPeriod.OwnershipRightSpecified = true;
			}

			sum = GetSasNumTotal(8, period);
			if (sum != 0)
			{
				taxSalaryPeriod.BoardOfDirectorsRemuneration = sum;
				taxSalaryPeriod.BoardOfDirectorsRemunerationSpecified = true;
			}

			sum = GetSasNumTotal(9, out text, period);
			if (sum != 0)
			{
				taxSalaryPeriod.OtherBenefits = new SortSumType
				{
					Sum = sum,
					Text = text
				};
			}

			sum = GetSasNumTotal(10, period);
			if (sum != 0)
			{
				// The sign is flipped, so a total of -500 is stored as 500. The net calculation
				// further down subtracts the stored value.
				sum = sum * -1;
				taxSalaryPeriod.AHVALVNBUVAVSACAANPContribution = sum;
				taxSalaryPeriod.AHVALVNBUVAVSACAANPContributionSpecified = true;
			}

			decimal regular = GetSasNumTotal(11, period);
			decimal allOrPC = GetSasNumTotal(12, period);

			// The element is created when either part is nonzero, and each part is flagged only
			// when its own value is nonzero. For example, regular 0 and allOrPC -200 give Purchase
			// 200 specified and Regular left out.
			if (regular != 0 || allOrPC != 0)
			{
				regular = regular * -1;
				allOrPC = allOrPC * -1;
				taxSalaryPeriod.BVGLPPContribution = new TaxBVGLPPContributionType
				{
					Regular = regular,
					RegularSpecified = regular != 0,
					Purchase = allOrPC,
					PurchaseSpecified = allOrPC != 0,
				};
			}

			//######Berechnung SasType GrossIncome und NetIncome
			decimal subTotalIncome = 0;
			// Gross income is the income plus every benefit element present on the record. Parts
			// that are absent or not specified add nothing.
			subTotalIncome = subTotalIncome + taxSalaryPeriod.Income;
			if (taxSalaryPeriod.FringeBenefits != null)
			{
				if (taxSalaryPeriod.FringeBenefits.FoodLodgingSpecified)
				{
					subTotalIncome = subTotalIncome + taxSalaryPeriod.FringeBenefits.FoodLodging;
				}

				if (taxSalaryPeriod.FringeBenefits.CompanyCarSpecified)
				{
					subTotalIncome = subTotalIncome + taxSalaryPeriod.FringeBenefits.CompanyCar;
				}

				if (taxSalaryPeriod.FringeBenefits.Other != null)
				{
					subTotalIncome = subTotalIncome + taxSalaryPeriod.FringeBenefits.Other.Sum;
				}
			}

			if (taxSalaryPeriod.SporadicBenefits != null)
			{
				subTotalIncome = subTotalIncome + taxSalaryPeriod.SporadicBenefits.Sum;
			}

			if (taxSalaryPeriod.CapitalPayment != null)
			{
				subTotalIncome = subTotalIncome + taxSalaryPeriod.CapitalPayment.Sum;
			}

			if (taxSalaryPeriod.OwnershipRightSpecified == true)
			{
				subTotalIncome = subTotalIncome + taxSalaryPeriod.OwnershipRight;
			}

			if (taxSalaryPeriod.BoardOfDirectorsRemunerationSpecified == true)
			{
				subTotalIncome = subTotalIncome + taxSalaryPeriod.BoardOfDirectorsRemuneration;
			}

			if (taxSalaryPeriod.OtherBenefits != null)
			{
				subTotalIncome = subTotalIncome + taxSalaryPeriod.OtherBenefits.Sum;
			}

			// Only the stored gross is rounded through Cvt2DecimalForm. The unrounded
			// subTotalIncome carries on into the net.
			taxSalaryPeriod.GrossIncome = Tools.Cvt2DecimalForm(subTotalIncome);

			// Net is gross minus the stored contributions. With gross 80000 and a SAS 10 total of
			// -6000 (stored as 6000), net is 74000.
			decimal netIncome = 0;
			netIncome = subTotalIncome;
			if (taxSalaryPeriod.AHVALVNBUVAVSACAANPContributionSpecified == true)
			{
				netIncome = netIncome - taxSalaryPeriod.AHVALVNBUVAVSACAANPContribution;
			}

			if (taxSalaryPeriod.BVGLPPContribution != null)
			{
				if (taxSalaryPeriod.BVGLPPContribution.RegularSpecified)
				{
					netIncome = netIncome - taxSalaryPeriod.BVGLPPContribution.Regular;
				}

				if (taxSalaryPeriod.BVGLPPContribution.PurchaseSpecified)
				{
					netIncome = netIncome - taxSalaryPeriod.BVGLPPContribution.Purchase;
				}
			}

			taxSalaryPeriod.NetIncome = Tools.Cvt2DecimalForm(netIncome);

			//######
			sum = GetSasNumTotal(13, period);
			// Negated like the contributions, so a total of -1200 becomes 1200. The value is
			// always written, but it is flagged only when nonzero.
			taxSalaryPeriod.DeductionAtSource = decimal.Negate(sum);
			taxSalaryPeriod.DeductionAtSourceSpecified = sum != 0;
			// Charges are set last. DoNLAH may later clear TravelFoodAccommodationSpecified on
			// them.
			taxSalaryPeriod.Charges = DoSpesen(Pid, period);
			return taxSalaryPeriod;
		}

		/// <summary>
		/// The annuity totals use SAS numbers 1–7 for gross and 10–12 for net. The deductions are
		/// summed as negative values, so adding them reduces the net income.
		/// </summary>
		private TaxAnnuityType DoTaxAnnuity(string pid, InsurancePeriod period)
		{
			// SAS 1 is kept apart as Income and also forms the first part of the gross income.
			decimal income = GetSasNumTotal(1, period);
			decimal grossIncome = 0;
			grossIncome = grossIncome + income;
			grossIncome = grossIncome + GetSasNumTotal(2, period);
			grossIncome = grossIncome + GetSasNumTotal(3, period);
			grossIncome = grossIncome + GetSasNumTotal(4, period);
			grossIncome = grossIncome + GetSasNumTotal(5, period);
			grossIncome = grossIncome + GetSasNumTotal(6, period);
			grossIncome = grossIncome + GetSasNumTotal(7, period);

			decimal netIncome = 0;
			netIncome = grossIncome;
			// Unlike DoTaxSalary, no signs are flipped here. Gross 30000 with a SAS 10 total of
			// -2000 gives net 28000.
			netIncome = netIncome + GetSasNumTotal(10, period);
			netIncome = netIncome + GetSasNumTotal(11, period);
			netIncome = netIncome + GetSasNumTotal(12, period);

			// Only the three income fields are set. The annuity record gets no Period.
			TaxAnnuityType taxAnnuity = new TaxAnnuityType
			{
				Income = Tools.Cvt2DecimalForm(income),
				GrossIncome = Tools.Cvt2DecimalForm(grossIncome),
				NetIncome = Tools.Cvt2DecimalForm(netIncome)
			};

			return taxAnnuity;
		}

		/// <summary>
		/// Builds one period from the first record's Entry and the last record's Exit, clamped to
		/// the given window. The result therefore relies on the order in which GetAllPexRecords
		/// returns the rows.
		/// </summary>
		private InsurancePeriod GetEmploymentPeriod(DateTime yearStart, DateTime yearEnd)
		{
			//Existieren in Pex Einträge für die entsprechende Periode 
			IEnumerable<DataRow> periods = Tools.GetAllPexRecords(DB, Pid, yearStart, yearEnd);

			if (!periods.Any())
			{
				// With no records, the whole window becomes the period.
				return new InsurancePeriod { From = yearStart, To = yearEnd };
			}

			//Folgende Einträge sind realtiv zur gesamten Policen Zeit
			DateTime entry = periods.First().Field<DateTime>("Entry");
			// A null Exit means the employment is still open, so the period runs to the window
			// end.
			DateTime? exit = periods.Last().Field<DateTime?>("Exit");

			//Daraus wird folgendes Periode berechnet. Es berücksichtigt auch ob eine Person gemeldet wurde, aber nie während des Polizenzeitraum gearbeitet hat
			InsurancePeriod periodCalculated = new InsurancePeriod();
            
			// An entry before the window start is clamped to the start. A later entry is kept as
			// it is.
			if (entry < yearStart)
			{
				periodCalculated.From = yearStart;
			}
			else
			{
				periodCalculated.From = entry;                
			}

			if (exit == null)
			{
				periodCalculated.To = yearEnd;
			}
			else if (exit > yearEnd)
			{
				periodCalculated.To = yearEnd;
			}
			else
			{
				periodCalculated.To = (DateTime)exit;
			}

			return periodCalculated;
		}

		/// <summary>
		/// Builds one period per employment record in the current year, with the calculation window
		/// equal to the period itself. Exit is taken as stored, without the clamp to yearEnd that
		/// GetEmploymentPeriod applies.
		/// </summary>
		private List<InsurancePeriod> GetSeperateEmploymentPeriods()
		{
			DateTime yearStart = Program.ELMMain.YearStart;
			DateTime yearEnd = Program.ELMMain.YearEnd;
			IEnumerable<DataRow> seperatePeriods = Tools.GetAllPexRecords(DB, Pid, yearStart, yearEnd);

			List<InsurancePeriod> periods = new List<InsurancePeriod>();

			foreach (DataRow row in seperatePeriods)
			{
				InsurancePeriod period = new InsurancePeriod();
				if (row.Field<DateTime>("Entry") <= yearStart)
				{
					period.From = yearStart;
				}
				else
				{
					period.From = row.Field<DateTime>("Entry");
				}

				period.From_Calc = period.From;

				// Exit is tested for DBNull here, not read as a nullable DateTime.
				if (row["Exit"] is DBNull)
				{
					period.To = yearEnd;
				}
				else
				{
					period.To = row.Field<DateTime>("Exit");
				}

				period.To_Calc = period.To;

				periods.Add(period);
			}

			return periods;
		}

		/// <summary>
		/// The amounts are always assigned, but each is flagged only when nonzero. When SAS 2, 3
		/// and 4 are all zero, the method returns null so the element is left out, and the gross
		/// calculation then skips it.
		/// </summary>
		private FringeBenefitsType DoNebenleistungen(string pid, InsurancePeriod period)
		{
			FringeBenefitsType benCon = new FringeBenefitsType();
			var isSpecified = false;
			benCon.FoodLodging = GetSasNumTotal(2, period);

			if (benCon.FoodLodging != 0)
			{
				benCon.FoodLodgingSpecified = true;
				isSpecified = true;
			}

			benCon.CompanyCar = GetSasNumTotal(3, period);
			if (benCon.CompanyCar != 0)
			{
				benCon.CompanyCarSpecified = true;
				isSpecified = true;
			}

			decimal sum = 0;
			string text = null;
			sum = GetSasNumTotal(4, out text, period);
			if (sum != 0)
			{
				benCon.Other = new SortSumType
				{
					Sum = sum,
					Text = text
				};

				isSpecified = true;
			}

			return isSpecified ? benCon : null;
		}

		/// <summary>
		/// Returns null when all six totals are zero. The effective group is built from travel or
		/// effective, the lump-sum group from representation, car or lumpSum, and education stands
		/// alone. For example, only representation 1200 gives a LumpSum with Representation
		/// specified and no Effective group.
		/// </summary>
		private ChargesType DoSpesen(string pid, InsurancePeriod period)
		{
			ChargesType spesCon = null;
			decimal travel = GetSasNumTotal(14, period);
			string expensesLabel = string.Empty;
			decimal effective = GetSasNumTotal(15, out expensesLabel, period);
			decimal representation = GetSasNumTotal(16, period);
			decimal lumpSumCar = GetSasNumTotal(17, period);
			string expensesLabelLump = string.Empty;
			decimal lumpSum = GetSasNumTotal(19, out expensesLabelLump, period);
			decimal education = GetSasNumTotal(18, period);
			if (travel != 0 || effective != 0 || (representation != 0 || lumpSumCar != 0) ||
					lumpSum != 0 || education != 0)
			{
				spesCon = new ChargesType();
				if (travel != 0 || effective != 0)
				{
					spesCon.Effective = new EffectiveType();
					spesCon.Effective.TravelFoodAccommodation = travel;
					if (travel != 0)
					{
						spesCon.Effective.TravelFoodAccommodationSpecified = true;
					}

					if (effective != 0)
					{
						spesCon.Effective.Other = new SortSumOptionalType();
						spesCon.Effective.Other.Sum = effective;
						spesCon.Effective.Other.Text = expensesLabel;
						spesCon.Effective.Other.SumSpecified = true;
					}
				}

				if (representation != 0 || lumpSumCar != 0 || lumpSum != 0)
				{
					spesCon.LumpSum = new LumpSumType();
					spesCon.LumpSum.Representation = representation;
					if (representation != 0)
					{
						spesCon.LumpSum.RepresentationSpecified = true;
					}

					spesCon.LumpSum.Car = lumpSumCar;
					if (lumpSumCar != 0)
					{
						spesCon.LumpSum.CarSpecified = true;
					}

					if (lumpSum != 0)
					{
						// LumpSum.Other has no Specified flag. Its text is the SAS 19 label
						// collected above.
						spesCon.LumpSum.Other = new SortSumType();
						spesCon.LumpSum.Other.Sum = lumpSum;
						spesCon.LumpSum.Other.Text = expensesLabelLump;
					}
				}

				if (education != 0)
				{
					spesCon.Education = education;
					spesCon.EducationSpecified = true;
				}
			}

			return spesCon;
		}

		/// <summary>
		/// Takes the array element by ref, so every change lands directly in the stored record. It
		/// re-reads the description row that DoTaxSalary used.
		/// </summary>
		private void DoNLAH(ref TaxSalaryType taxSalary, InsurancePeriod period)
		{
			DataRow descriptionTable = GetDescriptionTable();

			// Sonstige NLAH
			taxSalary.OtherFringeBenefits = descriptionTable.Field<string>("ExtraBenefits");

			// kt stays at its default of 0 unless a canton is given.
			CantonAndEXType kt = 0;
			string kanton = descriptionTable.Field<string>("ExpRuleKt");

			if (kanton != string.Empty)
			{
				kt = Tools.GetKantonAndEx(kanton);
			}

			// Rule52Compliant takes precedence over a cantonal expense ruling. Both branches clear
			// TravelFoodAccommodationSpecified, so that amount is not written. They differ in the
			// choice item: EmptyType1 here, GrantType below.
			if (descriptionTable.Field<bool>("Rule52Compliant"))
			{
				if (taxSalary.Charges != null)
				{
					if (taxSalary.Charges.Effective != null)
					{
						taxSalary.Charges.Effective.TravelFoodAccommodationSpecified = false;
					}
				}

				if (taxSalary.ChargesRule == null)
				{
					taxSalary.ChargesRule = new ChargesRuleType();
				}

				taxSalary.ChargesRule.Item = new EmptyType1();
			}
			else if (kanton != string.Empty
					&& descriptionTable["ExpRuleDate"].ToString() != string.Empty)
			{
				if (taxSalary.ChargesRule == null)
				{
					taxSalary.ChargesRule = new ChargesRuleType();
				}

				taxSalary.ChargesRule.Item = new GrantType
				{
					Allowed = descriptionTable.Field<DateTime>("ExpRuleDate"),
					Canton = kt
				};

				if (taxSalary.Charges != null)
				{
					if (taxSalary.Charges.Effective != null)
					{
						taxSalary.Charges.Effective.TravelFoodAccommodationSpecified = false;
					}
				}
			}

			// BesteuerungFirmenauto erforderlich
			kanton = descriptionTable.Field<string>("CorpCarRuleKt");
			// StandardRemark is always created, even when no remark flag is set.
			if (taxSalary.StandardRemark == null)
			{
				taxSalary.StandardRemark = new StandardRemarkType();
			}

			if (descriptionTable.Field<bool>("AssessAction"))
			{
				taxSalary.StandardRemark.CompanyCarClarify = new EmptyType1();
			}

			if (descriptionTable.Field<bool>("PrivatShare08"))
			{
				taxSalary.StandardRemark.MinimalEmployeeCarPartPercentage = new EmptyType1();
			}

			if (descriptionTable.Field<bool>("ShareThridParty"))
			{
				taxSalary.StandardRemark.StaffShareThirdCompany = descriptionTable.Field<string>("ThirdParty");
			}

			if (descriptionTable.Field<bool>("KidBenefitsNotIncl"))
			{
				// The family income is summed over the record's Period, which holds the employment
				// dates, not the whole-year calculation window.
				decimal hhlOnFullPolyZeit = Tools.GetSalaryValueForPeriod(DB, Pid, Program.ELMMain.Prm.GetValue((int)PrmKey.ChildGiftByBusiness), 
					taxSalary.Period.from, 
					taxSalary.Period.until);
				taxSalary.StandardRemark.ChildAllowancePerAHVAVS = new ChildAllowancePerAHVAVSType
				{
					FamilyIncome = Tools.Cvt2DecimalForm(hhlOnFullPolyZeit),
					FamilyIncomeSpecified = true
				};
			}

			// Field<decimal> throws on DBNull, so this column must hold a number.
			decimal relocationPayed = descriptionTable.Field<decimal>("RelocationPayed");
			if (relocationPayed != 0)
			{
				taxSalary.StandardRemark.RelocationCosts = Tools.Cvt2DecimalForm(relocationPayed);
				taxSalary.StandardRemark.RelocationCostsSpecified = true;
			}

			// Read with ToString so that DBNull counts as empty. When a canton is set,
			// CarShareDate must be non-null.
			kanton = descriptionTable["CarShareKt"].ToString();
			if (kanton != string.Empty)
			{
				kt = Tools.GetKantonAndEx(kanton);
				GrantType grantTypeTax = new GrantType
				{
					Allowed = descriptionTable.Field<DateTime>("CarShareDate"),
					Canton = kt
				};
				taxSalary.StandardRemark.StaffShareMarketValue = grantTypeTax;
			}

			// Collects the reasons in a fixed order, joined by ", ". For example, only the shares
			// and options flags give the shares text, a comma, then the options text.
			string text = string.Empty;
			if (descriptionTable.Field<bool>("UtaxIncome"))
			{
				if (descriptionTable.Field<bool>("UtaxReasonShares"))
				{
					text += MessageTexts.ReasonSharesNonTaxable;
				}

				if (descriptionTable.Field<bool>("UtaxReasonOver10"))
				{
					if (text.Length > 0)
					{
						text += ", ";
					}

					text += MessageTexts.ReasonSaleRestrictedOver10;
				}

				if (descriptionTable.Field<bool>("UtaxReasonOptions"))
				{
					if (text.Length > 0)
					{
						text += ", ";
					}

					text += MessageTexts.ReasonNonvaluedOptions;
				}

				if (descriptionTable.Field<bool>("UtaxReasonLocked"))
				{
					if (text.Length > 0)
					{
						text += ", ";
					}

					text += MessageTexts.ReasonSharesNotTraded;
				}
			}

			if (text.Length > 0)
			{
				taxSalary.StandardRemark.StaffShareWithoutTaxableIncome = text;
			}

			// Set only when SAS 13 gave a nonzero deduction at source.
			if (taxSalary.DeductionAtSourceSpecified)
			{
				taxSalary.StandardRemark.TaxAtSourcePeriodForObjection = new EmptyType1();
			}

			// Bemerkung
			string remarkText = string.Empty;
			// SAS 20 is read only for its text, which starts the remark. Its sum is discarded.
			GetSasNumTotal(20, out remarkText, period); 

			decimal partTimeExtWork = descriptionTable.Field<decimal>("PartExtWork");
			// Only values above 0.1 add the part-time text. A language not listed in the switch
			// leaves pTWork empty, so only the number is appended.
			if (!string.IsNullOrEmpty(partTimeExtWork.ToString())  
				&& partTimeExtWork > (decimal)0.1)
			{
				if (remarkText != string.Empty)
				{
					remarkText += "; ";
				}

				var person = Tools.GetPerson(DB, Pid);
				// int.Parse throws if the person's Language is not numeric.
				var language = int.Parse(person.Field<string>("Language"));

				string pTWork = string.Empty;

				switch (language)
				{
					// de-CH
					case 0x807:
						pTWork = Strings.txtPartExtWorkDE;
						break;
					// fr-CH
					case 0x100c:
						pTWork = Strings.txtPartExtWorkFR;
						break;
					// it-CH
					case 0x810:
						pTWork = Strings.txtPartExtWorkIT;
						break;
					// en-GB
					case 0x809:
						pTWork = Strings.txtPartExtWorkDE;
						break;
				};

				pTWork += partTimeExtWork.ToString();
				remarkText += pTWork;
			}

			if (!string.IsNullOrEmpty(descriptionTable.Field<string>("ExtraNotes")))
			{
				if (remarkText != string.Empty)
				{
					remarkText += "; ";
				}

				remarkText = remarkText + descriptionTable.Field<string>("ExtraNotes");
			}

			// The Geneva receipt text is added only when the person is not flagged NoQst and their
			// QST canton is "GE".
			if (IsQstRelevant() && GetQstCanton() == "GE")
			{
				if (remarkText != string.Empty)
				{
					remarkText += "; ";
				}

				remarkText = remarkText + GetQstQuitanceGE(period);
			}

			// Segments are joined by "; ". Trim removes outer whitespace, and an empty remark
			// leaves Remark unset.
			if (remarkText != string.Empty)
			{
				taxSalary.Remark = remarkText.Trim();
			}
		}
		#endregion

		#region Get

		/// <summary>
		/// Get the Values of a given SAS number
		/// </summary>
		/// <param name="sasNum">The Sas Number</param>
		/// <param name="period"></param>
		/// <returns>The Sum</returns>
		private decimal GetSasNumTotal(int sasNum, out string sasText, InsurancePeriod period)
		{
			// Adds up every Res row of the person for all Sat rows of this SAS number and builds a
			// label from the Sat comments.
			var amount = decimal.Zero;
			decimal sum = decimal.Zero;
			sasText = string.Empty;

			// The Prd rows inside the calculation window are sorted by Id. Later, Res rows are
			// filtered by the lowest and highest of these ids, so any Prd id between them counts.
			var prdForPeriod = from p in DB.Tbl("Prd").AsEnumerable()
								where p.Field<DateTime>("Date") >= period.From_Calc
								where p.Field<DateTime>("Date") <= period.To_Calc
								orderby p.Field<int>("Id") ascending
								select p;

			// When no Prd row falls in the window, the result is 0 and the text stays empty.
			if (prdForPeriod.Count() > 0)
			{
				var minPeriod = prdForPeriod.First().Field<int>("Id");
				var maxPeriod = prdForPeriod.Last().Field<int>("Id");

				// SasNum is stored as a string, so the number is converted before comparing.
				var satForNum = from p in DB.Tbl("Sat").AsEnumerable()
									where p.Field<string>("SasNum") == Convert.ToString(sasNum)
									orderby p.Field<int>("Id") ascending
									select p;

				var sasComment = String.Empty;

				foreach (DataRow rowSat in satForNum)
				{
					var resByPid = from p in DB.Tbl("Res").AsEnumerable()
									where p.Field<string>("Pid") == Pid
									where p.Field<int>("SatId") == Convert.ToInt32(rowSat["Id"].ToString())
									where p.Field<int>("PrdId") >= minPeriod
									where p.Field<int>("PrdId") <= maxPeriod
									select p;

					// sum totals across all Sat rows, while sasTextSum is the current Sat row's
					// own subtotal, used only in its label.
					decimal sasTextSum = 0m;

					foreach (DataRow rowRes in resByPid)
					{
						amount = rowRes.Field<decimal>("Result");
						// SatEffect values other than plus and minus add nothing.
						var satEffect = Int32.Parse(rowRes.Field<string>("SatEffect"));
						if (satEffect == (int)SalEffect.plus)
						{
							sum = sum + amount;
							sasTextSum += amount;
						}
						else if (satEffect == (int)SalEffect.minus)
						{
							sum = sum - amount;
							sasTextSum -= amount;
						}
					}

					// Labels are built only for these SAS numbers. All others return an empty
					// text.
					if (sasNum == 4 ||
						sasNum == 5 ||
						sasNum == 6 ||
						sasNum == 9 ||
						sasNum == 15 ||
						sasNum == 16 ||
						sasNum == 19 ||
						sasNum == 20)
					{
						var person = Tools.GetPerson(DB, Pid);
						var language = Int32.Parse(person.Field<string>("Language"));

						// For a language not listed, sasComment keeps the previous Sat row's
						// comment, or empty for the first row.
						switch (language)
						{
							// de-CH
							case 0x807:
								sasComment = rowSat.Field<string>("SasCommentDe");
								break;
							// fr-CH
							case 0x100c:
								sasComment = rowSat.Field<string>("SasCommentFr");
								break;
							// it-CH
							case 0x810:
								sasComment = rowSat.Field<string>("SasCommentIt");
								break;
							// en-GB
							case 0x809:
								sasComment = rowSat.Field<string>("SasCommentEn");
								break;
						}

						if (sasComment == null)
						{
							sasComment = string.Empty;
						}

						// Sat rows with a zero subtotal add no text. "$$" is replaced by the
						// subtotal, so "Bonus $$" with 500 gives "Bonus 500". A second row with
						// 200 gives "Bonus 500, Gift 200".
						if (sasTextSum != decimal.Zero)
						{
							if(sasNum == 20)
							{
								sasComment = sasComment.Replace("$$", Convert.ToString(sasTextSum));
								// Only SasNr:20
								if (sasText == string.Empty)
								{
									sasText = sasComment;
								}
								else
								{
									sasText = sasText + ", ";
									sasText = sasText + sasComment;
								}
							}
							else
							{
								var sasTextHelper = sasComment.Replace("$$", Convert.ToString(sasTextSum));

								if (sasText.Length > 0)
								{
									sasText = sasText + ", ";
								}

								sasText = sasText.Insert(sasText.Length, sasTextHelper);
							}
						}
					}
				}
			}
			// The sum is rounded through Cvt2DecimalForm. The text is returned as built.
			return Tools.Cvt2DecimalForm(sum);
		}
		/// <summary>
		/// Get the Values of a given SAS number
		/// </summary>
		/// <param name="sasNum">The Sas Number</param>
		/// <param name="period"></param>
		/// <returns>The Sum</returns>
		private decimal GetSasNumTotal(int sasNum, InsurancePeriod period)
		{
			string sasText = string.Empty;
			return GetSasNumTotal(sasNum, out sasText, period);
		}

		/// <summary>
		/// A person with WasIndiv set gets their own Was row. Everyone else shares the row whose
		/// Pid is null, since Field&lt;string&gt; returns null for DBNull. First throws if no
		/// matching row exists.
		/// </summary>
		private DataRow GetDescriptionTable()
		{
			var isIndividual = Tools.GetPerson(DB, Pid).Field<bool>("WasIndiv");

			if (isIndividual)
			{
				return DB.Tbl("Was").AsEnumerable().Where(p => p.Field<string>("Pid") == Pid).First();
			}

			string empty = null;
			return DB.Tbl("Was").AsEnumerable().Where(p => p.Field<string>("Pid") == empty).First();
		}

		#endregion

		#region Other

		/// <summary>
		/// Re-reads the description row on every call.
		/// </summary>
		private bool HasTaxSalary()
		{
			if (GetDescriptionTable().Field<string>("Type") == "1")
			{
				return true;
			}

			return false;
		}

		private string GetQstCanton()
		{
			var person = Tools.GetPerson(DB, Pid);
			var canton = person.Field<string>("QstKt");

			return canton;
		}

		/// <summary>
		/// Uses the German template for language 0x807 and the French one otherwise. The arguments
		/// fill placeholders 0 to 4 in order: company id, period, taxable earnings, tariff and
		/// rate. Earnings and rate are formatted with two decimals.
		/// </summary>
		private string GetQstQuitanceGE(InsurancePeriod period)
		{
			var person = Tools.GetPerson(DB, Pid);
			var language = Int32.Parse(person.Field<string>("Language"));
			string quitance = string.Empty;

			if (language == 0x807)
			{
				quitance = Strings.txtQstGEDE;
			}
			else
			{
				quitance = Strings.txtQstGEFR;
			}

			var qstCompanyID = Tools.GetQstIdForCanton(DB, CantonAddressType.GE);
			// The period uses the employment dates, while the taxable earnings cover the whole
			// year.
			var qstPeriod = period.From.ToString("dd.MM.yyyy") + " - " + period.To.ToString("dd.MM.yyyy"); ;
			var qstTaxableEarnings = Tools.GetQSTTaxableEarningsForPeriod(DB, Pid, Program.ELMMain.YearStart, Program.ELMMain.YearEnd);
			var qstTax = Tools.GetLastQstTarifForPerson(DB, Pid);
			var qstRate = Tools.GetLastQstRateForPersonGE(DB, Pid, Program.ELMMain.YearEnd);

			var qstInfo = new List<string>
			{
				qstCompanyID,
				qstPeriod,
				string.Format("{0:F2}", qstTaxableEarnings),
				qstTax,
				string.Format("{0:F2}", qstRate),
			};

			object[] args = qstInfo.ToArray<string>();

			return string.Format(quitance, args);
		}

		/// <summary>
		/// Relevant whenever the person's NoQst flag is false.
		/// </summary>
		private bool IsQstRelevant()
		{
			var person = Tools.GetPerson(DB, Pid);
			var noTax = person.Field<bool>("NoQst");

			return !noTax;
		}
		#endregion
	}
}
