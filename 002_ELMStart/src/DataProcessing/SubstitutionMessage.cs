/*
 * Rebuilds a FilterData selection from a message that has already been declared.
 * RecreateFilterDataFromInfos reads the request's job addressees, salary declaration and request
 * context, and hands each piece to a small private test. Each addressee test reports whether any
 * entry for that insurance or authority is marked ProcessByDistributor. The person list, the year
 * and the general note come straight from the salary declaration. Only after all flags are set
 * does it fill the period fields: the EMA date range or, if that branch is not taken, the
 * tax-at-source month.
 */
using ELMStart.ELM;
using ELMStart.Helper;
using ELMStart.Model;
using ELMStart.Model.Messages;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ELMStart.DataProcessing
{
    /// <summary>
    /// Stateless helpers: every member is static and reads only the message it is given, plus the
    /// year bounds on Program.ELMMain.
    /// </summary>
    public class SubstitutionMessage
    {
        /// <summary>
        /// Fills every flag in one object initializer, so all tests run on the same request. The
        /// canton flags are set independently of Do_QST, but one can be true only when Do_QST is
        /// also true, because both scan the same TaxAtSource list for ProcessByDistributor entries.
        /// </summary>
        public static FilterData RecreateFilterDataFromInfos(IMessageInfos message)
        {
            // CommonNote reads Comment[0], so the declaration must carry at least one general
            // comment or building the filter throws.
            var filter = new FilterData
            {
                MessageID = message.RequestID,
                PersList = GetPersonList(message.Request.SalaryDeclaration),
                Do_AHV_EMA = IsAhvEMAMessage(message.Request),
                Do_AHV = IsAhvMessage(message.Request),
                Do_FAK = IsFakMessage(message.Request.Job),
                Do_KTG = IsKtgMessage(message.Request.Job),
                Do_UVG = IsUvgMessage(message.Request.Job),
                Do_UVGZ = IsUvgzMessage(message.Request.Job),
                Do_WageStmt = IsTaxSalaryMessage(message.Request.Job),
                Do_LSE = IsLseMessage(message.Request.Job),
                Year = GetMessageYear(message.Request.SalaryDeclaration),

                Do_QST = IsQstMessage(message.Request.Job),

                Qst_Kt_AG = IsQstCanton(message.Request.Job, "AG"),
                Qst_Kt_AI = IsQstCanton(message.Request.Job, "AI"),
                Qst_Kt_AR = IsQstCanton(message.Request.Job, "AR"),
                Qst_Kt_BE = IsQstCanton(message.Request.Job, "BE"),
                Qst_Kt_BL = IsQstCanton(message.Request.Job, "BL"),
                Qst_Kt_BS = IsQstCanton(message.Request.Job, "BS"),
                Qst_Kt_FR = IsQstCanton(message.Request.Job, "FR"),
                Qst_Kt_GE = IsQstCanton(message.Request.Job, "GE"),
                Qst_Kt_GL = IsQstCanton(message.Request.Job, "GL"),
                Qst_Kt_GR = IsQstCanton(message.Request.Job, "GR"),
                Qst_Kt_JU = IsQstCanton(message.Request.Job, "JU"),
                Qst_Kt_LU = IsQstCanton(message.Request.Job, "LU"),
                Qst_Kt_NE = IsQstCanton(message.Request.Job, "NE"),
                Qst_Kt_NW = IsQstCanton(message.Request.Job, "NW"),
                Qst_Kt_OW = IsQstCanton(message.Request.Job, "OW"),
                Qst_Kt_SG = IsQstCanton(message.Request.Job, "SG"),
                Qst_Kt_SH = IsQstCanton(message.Request.Job, "SH"),
                Qst_Kt_SO = IsQstCanton(message.Request.Job, "SO"),
                Qst_Kt_SZ = IsQstCanton(message.Request.Job, "SZ"),
                Qst_Kt_TG = IsQstCanton(message.Request.Job, "TG"),
                Qst_Kt_TI = IsQstCanton(message.Request.Job, "TI"),
                Qst_Kt_UR = IsQstCanton(message.Request.Job, "UR"),
                Qst_Kt_VD = IsQstCanton(message.Request.Job, "VD"),
                Qst_Kt_VS = IsQstCanton(message.Request.Job, "VS"),
                Qst_Kt_ZG = IsQstCanton(message.Request.Job, "ZG"),
                Qst_Kt_ZH = IsQstCanton(message.Request.Job, "ZH"),

                CommonNote = message.Request.SalaryDeclaration.GeneralSalaryDeclarationDescription.Comment[0].Description,
                CommonIsTest = IsTestmessage(message)
            };
            // Do_AHV_EMA and Do_AHV exclude each other: both need an AHVAVS addressee to process,
            // and the summed AHV incomes decide which one is set. The QST month is filled only
            // when the EMA branch is not taken.
            if (filter.Do_AHV_EMA)
            {
                // The range spans all staff: the earliest start and the latest end among each
                // person's first AHV salary, clamped into the transmitter year. Example: periods
                // from the 1st of February to the 30th of June and from the 1st of May to beyond
                // YearEnd give ValidFrom on the 1st of February and MessageTo equal to YearEnd.
                filter.ValidFrom = EmaFromDate(message.Request.SalaryDeclaration.Company.Staff);
                filter.MessageTo = EmaUntilDate(message.Request.SalaryDeclaration.Company.Staff);
                if (filter.ValidFrom < Program.ELMMain.YearStart)
                    filter.ValidFrom = Program.ELMMain.YearStart;
                if (filter.MessageTo > Program.ELMMain.YearEnd)
                    filter.MessageTo = Program.ELMMain.YearEnd;
            }
            else if (filter.Do_QST)
            {
                filter.Qst_Month = QstMonth(message.Request.SalaryDeclaration.Company.Staff);
            }
            return filter;
        }

        /// <summary>
        /// Takes the CurrentMonth of the first staff member, in array order, whose first
        /// tax-at-source salary has one. It parses that as year-month text, so the result is the
        /// first day of that month. First throws if no person has a month, and ParseExact throws on
        /// any other format.
        /// </summary>
        private static DateTime QstMonth(PersonType[] staff)
        {
            return DateTime.ParseExact(staff.Where(per => per.TaxAtSourceSalaries[0]?.CurrentMonth != null)
                .Select(per => per.TaxAtSourceSalaries[0].CurrentMonth).First(), "yyyy-MM", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sorting and then taking the first element yields the minimum start. Each person needs at
        /// least one AHV salary, since First throws on an empty list.
        /// </summary>
        private static DateTime EmaFromDate(PersonType[] staff)
        {
            return staff.OrderBy(per => per.AHVAVSSalaries.First().AccountingTime.from)
                .Select(per => per.AHVAVSSalaries.First().AccountingTime.from).First();
        }
        /// <summary>
        /// Mirror of EmaFromDate: returns the largest until among each person's first AHV salary.
        /// </summary>
        private static DateTime EmaUntilDate(PersonType[] staff)
        {
            return staff.OrderByDescending(per => per.AHVAVSSalaries.First().AccountingTime.until)
                .Select(per => per.AHVAVSSalaries.First().AccountingTime.until)
                .First();

        }

        /// <summary>
        /// Only the presence of a test case counts; its content is not inspected.
        /// </summary>
        private static bool IsTestmessage(IMessageInfos message)
        {
            if (message.Request.RequestContext.TestCase != null)
                return true;
            return false;
        }

        /// <summary>
        /// Copies the employee number, last name and first name of each staff member in declaration
        /// order; other particulars are not carried over.
        /// </summary>
        private static PersonList GetPersonList(SalaryDeclarationType salaryDeclaration)
        {
            PersonList Plist = new PersonList();
            foreach (PersonType xmlPerson in salaryDeclaration.Company.Staff)
            {
                Person person = new Person
                {
                    Pid = xmlPerson.Particulars.EmployeeNumber,
                    Name = xmlPerson.Particulars.Lastname,
                    FirstName = xmlPerson.Particulars.Firstname
                };
                Plist.AddPerson(person);
            }
            return Plist;
        }

        /// <summary>
        /// True when AHV is to be processed and the declared AHV incomes sum to zero.
        /// </summary>
        private static bool IsAhvEMAMessage(DeclareSalaryRequest salaryRequest)
        {
            return IsAhv(salaryRequest.Job) && IsAhvEMA(salaryRequest);
        }

        /// <summary>
        /// Complement of IsAhvEMAMessage among AHV jobs: an AHV job whose summed incomes are not
        /// zero.
        /// </summary>
        private static bool IsAhvMessage(DeclareSalaryRequest salaryRequest)
        {
            if (IsAhv(salaryRequest.Job) && !IsAhvEMA(salaryRequest))
                return true;
            return false;
        }

        /// <summary>
        /// A null or empty addressee list gives false; otherwise the first entry with
        /// ProcessByDistributor set ends the scan with true. The KTG, UVG, UVGZ, tax-at-source and
        /// AHV tests follow the same pattern on their own lists.
        /// </summary>
        private static bool IsFakMessage(JobType job)
        {
            if (job.Addressees.FAKCAF != null && job.Addressees.FAKCAF.Count() > 0)
            {
                foreach (ControlsMultiType addressee in job.Addressees.FAKCAF)
                {
                    if (addressee.ProcessByDistributor == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool IsKtgMessage(JobType job)
        {
            if (job.Addressees.KTGAMC != null && job.Addressees.KTGAMC.Count() > 0)
            {
                foreach (ControlsMultiType addressee in job.Addressees.KTGAMC)
                {
                    if (addressee.ProcessByDistributor == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool IsUvgMessage(JobType job)
        {
            if (job.Addressees.UVGLAA != null && job.Addressees.UVGLAA.Count() > 0)
            {
                foreach (ControlsMultiType addressee in job.Addressees.UVGLAA)
                {
                    if (addressee.ProcessByDistributor == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool IsUvgzMessage(JobType job)
        {
            if (job.Addressees.UVGZLAAC != null && job.Addressees.UVGZLAAC.Count() > 0)
            {
                foreach (ControlsMultiType addressee in job.Addressees.UVGZLAAC)
                {
                    if (addressee.ProcessByDistributor == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tax and Statistic are single entries rather than lists, so only that one
        /// ProcessByDistributor value is checked.
        /// </summary>
        private static bool IsTaxSalaryMessage(JobType job)
        {
            if (job.Addressees.Tax != null && job.Addressees.Tax.ProcessByDistributor)
            {
                return true;
            }
            return false;
        }

        private static bool IsLseMessage(JobType job)
        {
            if (job.Addressees.Statistic != null && job.Addressees.Statistic.ProcessByDistributor)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// AccountingPeriod must hold integer text such as a four-digit year; int.Parse throws a
        /// FormatException otherwise.
        /// </summary>
        private static int GetMessageYear(SalaryDeclarationType salaryDeclaration)
        {
            return int.Parse(salaryDeclaration.GeneralSalaryDeclarationDescription.AccountingPeriod);
        }


        private static bool IsQstMessage(JobType job)
        {
            if (job.Addressees.TaxAtSource != null && job.Addressees.TaxAtSource.Count() > 0)
            {
                foreach (ControlsMultiType addressee in job.Addressees.TaxAtSource)
                {
                    if (addressee.ProcessByDistributor == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes surrounding blanks and the "#Kanton" marker from institutionIDRef and compares
        /// the rest with the canton code, case-sensitively. Example: " ZH#Kanton" becomes "ZH" and
        /// sets the ZH flag. Entries not processed by the distributor are ignored even if their
        /// canton matches.
        /// </summary>
        private static bool IsQstCanton(JobType job, string canton)
        {
            if (job.Addressees.TaxAtSource != null && job.Addressees.TaxAtSource.Count() > 0)
            {
                foreach (ControlsMultiType addressee in job.Addressees.TaxAtSource)
                {
                    if (addressee.ProcessByDistributor == true &&
                        addressee.institutionIDRef.Trim().Replace("#Kanton", String.Empty) == canton)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds TotalAHVAVSIncomes over all AHV totals blocks; an empty array also sums to zero and
        /// so counts as EMA. Example: totals of 0 and 0 give true, while 0 and 1500 give false.
        /// </summary>
        private static bool IsAhvEMA(DeclareSalaryRequest salaryRequest)
        {
            decimal total = 0;
            foreach (AHVAVSTotalsType totals in salaryRequest.SalaryDeclaration.Company.SalaryTotals.AHVAVSTotals)
            {
                total += totals.TotalAHVAVSIncomes;
            }
            return total == 0;
        }

        private static bool IsAhv(JobType job)
        {
            if (job.Addressees.AHVAVS != null && job.Addressees.AHVAVS.Count() > 0)
            {
                foreach (ControlsMultiType addressee in job.Addressees.AHVAVS)
                {
                    if (addressee.ProcessByDistributor == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
