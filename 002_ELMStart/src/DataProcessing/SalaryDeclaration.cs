/*
 * Builds a salary declaration request object from the database tables and the options in a
 * FilterData, and returns it to the caller of DoSwissdec. DoSalaryDeclaration first creates one
 * builder per enabled flag. It then fills the company, workplaces, staff and totals, followed by
 * the request context, institutions, addressees, a substitution reference and the general
 * description, in that order. The AhvSalary to LseSalary builders all share the same
 * SalaryDeclarationType and FilterData and write their own parts into them. Each builder is later
 * asked for totals, institutions or jobs only under the flag that created it. Company parameters
 * come from the first row of Prm each time they are needed, persons from Per and workplaces from
 * Bur.
 */
using ELMStart.Database;
using ELMStart.DataProcessing.Totals;
using ELMStart.ELM;
using ELMStart.Helper;
using ELMStart.Model;
using ELMStart.Properties;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Swissdec.Elm.Transmitter;

namespace ELMStart.DataProcessing
{
 /// <summary>
 /// One instance holds the state of one declaration run, and DoSwissdec overwrites that state on
 /// each call. The builder fields stay null unless their flag is set, so every later use of a
 /// builder is guarded by the same flag.
 /// </summary>
 internal class SalaryDeclaration
  {
    #region Members
    /// <summary>
    /// Taken from the main program object at construction and used for all table reads in this
    /// class.
    /// </summary>
    private readonly IDataAccess db;
    /// <summary>
    /// Set by DoSwissdec before any other method runs; every step reads its flags, periods and
    /// person list.
    /// </summary>
    private FilterData filterData;
    private DeclareSalaryRequest salaryRequest;
    /// <summary>
    /// Shortcut to salaryRequest.SalaryDeclaration; it is passed to each builder, and they write
    /// into the same object.
    /// </summary>
    private SalaryDeclarationType sd;

    private AhvSalary myAHV;
    private TaxSalary myTaxSalary;
    private UvgSalary myUVG;
    private UvgzSalary myUVGZ;
    private KtgSalary myKTG;
    private FakSalary myFAK;
    private LseSalary myLseSalary;

    /// <summary>
    /// Created only when Do_QST is set; its Totalizer supplies totals, institutions and the job,
    /// and its Calculator is pointed at one person at a time in DoStaff.
    /// </summary>
    private QstVisitor qstVisitor;

    #endregion

    /// <summary>
    /// Takes the database from the running program, so that object must already be initialized.
    /// </summary>
    public SalaryDeclaration()
    {
       db = Program.ELMMain.DB; 
    }
    /// <summary>
    /// Checkausgaben
    /// </summary>
    public int ChkError { get; set; }
    /// <summary>
    /// Not reset by DoSwissdec, unlike ChkError, so its value carries over between runs on the same
    /// instance.
    /// </summary>
    public int ChkWarning { get; set; }
    /// <summary>
    ///     Erstellt die Swissdec-XML Datei
    /// </summary>
    public DeclareSalaryRequest DoSwissdec(FilterData filter)
    {
      filterData = filter;
      ChkError = 0;

      // The request is rebuilt from scratch on every call.
      return DoSalaryDeclaration();
    }

    /// <summary>
    /// Erstellung der Swissdec-Lohndeklaration
    /// </summary>
    /// <returns></returns>
    private DeclareSalaryRequest DoSalaryDeclaration()
    {
      salaryRequest = new DeclareSalaryRequest();
      salaryRequest.SalaryDeclaration = new SalaryDeclarationType();
      sd = salaryRequest.SalaryDeclaration;

      // The invariant culture makes the parse independent of the machine's decimal separator.
      sd.schemaVersion = Convert.ToDecimal("0.0", CultureInfo.InvariantCulture);

      // Must run before DoCompany, because DoStaff and DoTotals call into the builders created
      // here.
      DoInitInsurances();

      // DoCompany also fills staff and totals, so the institutions and jobs built next can rely on
      // what the builders gathered per person.
      DoCompany();
      DoInitRequestContext();
      DoInitInstitutions();
      DoInitJob();
      DoInitSubstitution();
      // Runs last because, for an external payroll that only does the wage statement, it
      // overwrites the company address set in DoCompany.
      DoInitGeneralSalaryDeclarationDescription();

      return salaryRequest;
    }

    private void DoInitInsurances()
    {

      // Either AHV flag creates the same builder; DoStaff later picks Do or DoAHVASVEinAustritte
      // depending on which flag is set.
      if (filterData.Do_AHV || filterData.Do_AHV_EMA)
      {
        myAHV = new AhvSalary(sd, filterData);
      }

      if (filterData.Do_WageStmt)
      {
        myTaxSalary = new TaxSalary(sd, filterData);
      }

      if (filterData.Do_UVG)
      {
        myUVG = new UvgSalary(sd, filterData);
      }

      if (filterData.Do_FAK)
      {
        myFAK = new FakSalary(sd, filterData);
      }

      if (filterData.Do_KTG)
      {
        myKTG = new KtgSalary(sd, filterData);
      }

      if (filterData.Do_UVGZ)
      {
        myUVGZ = new UvgzSalary(sd, filterData);
      }

      if (filterData.Do_LSE)
      {
        myLseSalary = new LseSalary(sd, filterData);
      }

      // The calculator and totalizer each get the database, and the visitor links them so that
      // per-person results in DoStaff feed the totals read later.
      if (filterData.Do_QST)
      {
        var totalizer = new QstTotalizer(db);
        var calculator = new QstCalculator(db);
        qstVisitor = new QstVisitor(calculator, totalizer);
      }

    }

    /// <summary>
    /// Erstellt den auftragstellenden Arbeitgeber
    /// </summary>
    private void DoCompany()
    {
      // First throws if Prm has no rows, so the table must contain at least the single parameter
      // row.
      var prm0 = (from parameter in db.Tbl("Prm").AsEnumerable() select parameter).First();

      sd.Company = new CompanyType();

      var comp = new CompanyDescriptionType();
      sd.Company.CompanyDescription = comp;

      var cName = new CompanyNameType();
      comp.Name = cName;

      cName.HRRCName = prm0["Name"].ToString().Trim();

      var cAddress = new AddressType();
      comp.Address = cAddress;

      cAddress.Street = prm0["Address1"].ToString().Trim();
      cAddress.ZIPCode = prm0["Zipode"].ToString().Trim();
      cAddress.City = prm0["Town"].ToString().Trim();
      cAddress.Country = Tools.GetCountryFullName(db, prm0["CtyCode"].ToString());

      comp.UIDEHRA = prm0["PayComRegNr"].ToString().Trim();
      comp.UIDBFS = prm0["PayUid"].ToString().Trim();

      // Only active workplaces are kept. The query is deferred, so Count and the foreach below
      // each enumerate Bur.
      var workplaces = from workplace

                           in db.Tbl("Bur").AsEnumerable()
                       where (workplace.Field<bool>("IsInactive") == false)
                       select workplace;

      // The array is sized to the active count, and cw fills it in the same order as the loop.
      sd.Company.CompanyDescription.Workplace = new WorkplaceType[workplaces.Count()];
      var cw = 0;
      foreach (var workplace in workplaces)
      {
        try
        {
          var w = new WorkplaceType();
          sd.Company.CompanyDescription.Workplace[cw] = w;

          w.workplaceID = Tools.BuildID(workplace.Field<int>("WpId").ToString());
          w.BURREENumber = workplace.Field<int>("Nr").ToString().Trim();

          var cAddressx = new AddressExtensionType();
          w.AddressExtended = cAddressx;

          cAddressx.Street = workplace.Field<string>("Adress");
          cAddressx.ZIPCode = workplace.Field<string>("ZipCode");
          cAddressx.City = workplace.Field<string>("Town");
          cAddressx.Country = Tools.GetCountryFullName(db, workplace.Field<string>("CtyCode"));
          cAddressx.Canton = Tools.GetKanton(workplace.Field<string>("Canton"));
          cAddressx.CantonSpecified = true;
          // A non-numeric MunId throws FormatException here, which the catch below annotates with
          // the workplace.
          cAddressx.MunicipalityID =
              Convert.ToInt32(workplace["MunId"].ToString().Trim());
          cAddressx.MunicipalityIDSpecified = true;

          var companyWorkingTime = new CompanyWorkingTimeType();
          w.CompanyWorkingTime = companyWorkingTime;

          // The declaration never receives zero hours or lessons. For example, 0 hours per week
          // are written as 1, and lessons of 0 as "1"; any other lessons value is passed through
          // as its string form.
          var houresPerWeek = Tools.Cvt2DecimalForm(workplace.Field<decimal>("HourPerWeek"));
          var lessonsPerWeek = workplace.Field<decimal>("LesPerWeek").ToString();

          var weeklyHoursAndLessons = new WeeklyHoursAndLessonsType
          {
            WeeklyHours = houresPerWeek > 0 ? houresPerWeek : 1,
            WeeklyLessons = workplace.Field<decimal>("LesPerWeek") == 0 ? "1" : lessonsPerWeek
          };
          companyWorkingTime.Item = weeklyHoursAndLessons;
        }
        catch (FormatException fex)
        {
          // The workplace description and id are attached to the exception data so the caller can
          // name the row that failed.
          fex.Data["source"] = string.Format("Workplace {0} {1}", workplace["Desc"], workplace["WpId"]);
          fex.Data["WpID"] = workplace["WpId"];
          fex.Data["WpName"] = workplace["Desc"];
          // A bare throw keeps the original stack trace; the whole declaration is aborted for one
          // bad workplace.
          throw;
        }
        // Not reached after an exception, since the exception always leaves the method.
        cw++;
      }


      // Staff must be filled before DoTotals, which asks the builders and the totalizer for sums
      // built up per person.
      DoStaff();
      DoTotals();
      if (filterData.Do_LSE)
      {
        DoPayAgreement();
      }

    }
    /// <summary>
    /// Totals in den Company-Section
    /// bekommen die Totals und Counters-Sections
    /// </summary>
    private void DoTotals()
    {
      // Both containers are created unconditionally, and the builders' DoTotals calls fill their
      // sections.
      sd.Company.SalaryTotals = new SalaryTotalsType();
      sd.Company.SalaryCounters = new SalaryCountersType();

      if (filterData.Do_AHV || filterData.Do_AHV_EMA)
      {
        myAHV.DoTotals();
      }

      if (filterData.Do_UVG)
      {
        myUVG.DoTotals();
      }

      if (filterData.Do_KTG)
      {
        myKTG.DoTotals();
      }

      if (filterData.Do_WageStmt)
      {
        myTaxSalary.DoTotals();
      }

      if (filterData.Do_FAK)
      {
        myFAK.DoTotals();
      }

      if (filterData.Do_UVGZ)
      {
        myUVGZ.DoTotals();
      }

      if (filterData.Do_LSE)
      {
        myLseSalary.DoTotals();
      }
      // The totalizer returns both the totals and the counter. The Specified flag is needed so the
      // counter is actually written out.
      if (filterData.Do_QST)
      {
        sd.Company.SalaryTotals.TaxAtSourceTotals = qstVisitor.Totalizer.DoTotals();
        sd.Company.SalaryCounters.NumberOfTaxAtSourceSalaryTags = qstVisitor.Totalizer.DoSalaryCounters();
        sd.Company.SalaryCounters.NumberOfTaxAtSourceSalaryTagsSpecified = true;
      }

    }
    /// <summary>
    /// Liest die Personalien aus der Per-Tabelle
    /// </summary>
    private void DoStaff()
    {
      // All persons are read, and filtering happens inside the loop.
      var people = from person

                       in db.Tbl("Per").AsEnumerable()
                   select person;

      // Sized for every Per row while i advances only for persons kept, so slots after the last
      // kept person stay null.
      sd.Company.Staff = new PersonType[people.Count()];
      var i = 0;
      var selPersCount = filterData.PersList.GetPeople().Count; //no persons in the gui - we will calc all pers

      foreach (var person in people)
      {
        var personId = person.Field<string>("Pid");
        var firstname = person["FirstName"].ToString();
        var lastname = person["Name"].ToString();

        // With a GUI and a non-empty selection, a person is skipped unless listed and selected;
        // with a GUI and no selection, everyone is processed. Without a GUI, only pids found in
        // ParamPersonList are processed.
        if ((Program.ELMMain.WithGui && selPersCount>0 && filterData.PersList.GetPersonByPid(personId)==null) || (Program.ELMMain.WithGui && selPersCount > 0 && filterData.PersList.IsSelect(personId) == false) || 
          (Program.ELMMain.WithGui==false && Program.ELMMain.ParamPersonList.Find(c=>c==personId)==null)
          )
          continue;

        // The person is added to the filter's list before the activity checks, so inactive persons
        // stay in it with Elm false and a message; only the AHV_EMA branch removes them again.
        var p = new Person() { Pid = personId, FirstName = firstname, Name = lastname };
        filterData.PersList.AddPerson(p);

        if (filterData.Do_QST)
        {
          // For QST the period runs from the year start to the last day of Qst_Month. For example,
          // month 3 covers January through the end of March.
          var period = new TimePeriodType()
          {
            from = Program.ELMMain.YearStart,
            until = Tools.ConvertToLastDayOfMonth(filterData.Qst_Month)
          };

          if (!Tools.IsPersonEmployedDuringPeriod(db, personId, period))
          {
            p.Elm = false;
            p.Message = MessageTexts.InfoPersonNotActive;
            continue;
          }
        }
        else
        {
          if (filterData.Do_AHV_EMA)
          {
            // For AHV_EMA the period is the filter's ValidFrom to MessageTo. Persons not employed
            // then are removed from the list without a message.
            var periode = new TimePeriodType
            {
              from = filterData.ValidFrom,
              until = filterData.MessageTo
            };

            if (!Tools.IsPersonEmployedDuringPeriod(db, personId, periode))
            {
              p.Elm = false;
              filterData.PersList.RemovePerson(p.Pid);
              continue;
             }
          }
          else
          {
            // Otherwise the whole year is checked. A person is skipped only when not employed in
            // the year and also with a salary total of 0 for it, so someone who left earlier but
            // still received a post payment stays in.
            TimePeriodType period = new TimePeriodType
            {
              from = Program.ELMMain.YearStart,
              until = Program.ELMMain.YearEnd
            };
            //test, date employment
            //test, salary value
            if (!Tools.IsPersonEmployedDuringPeriod(db, personId, period) 
              && Tools.GetSalaryValueForPeriod(db, personId, Program.ELMMain.Prm.GetValue(ElmParameter.Sat_HasPostPayment), period.from, period.until)==0)
            {
              p.Elm = false;
              p.Message = MessageTexts.InfoPersonNotActive;

              continue;
            }
          }
        }

        // Reached only for persons who passed all checks; i points at the next free slot.
        sd.Company.Staff[i] = new PersonType();
        var particular = new ParticularsType
        {
          EmployeeNumber = personId,
          Lastname = person["Name"].ToString(),
          Firstname = person["FirstName"].ToString(),
          Sex = Tools.GetGender(Convert.ToInt32(person["Gender"].ToString())),
          DateOfBirth = Convert.ToDateTime(person["Birthday"].ToString()),
          Nationality = Tools.GetShortCountryCode(db, person["NationCde"].ToString())
        };

        sd.Company.Staff[i].Particulars = particular;
        // SingleParent is an empty marker element, written only when the helper reports true.
        if (Tools.GetIsPersonSingleParent(db, personId))
        {
          sd.Company.Staff[i].Particulars.SingleParent = new EmptyType1();
        }

        var residenceCanton = Tools.GetKantonAndEx(person["Kt"].ToString());
        sd.Company.Staff[i].Particulars.ResidenceCanton = residenceCanton;
        // A municipality id is written only for a residence canton other than EX.
        if (residenceCanton != CantonAndEXType.EX)
        {
          sd.Company.Staff[i].Particulars.MunicipalityID = Convert.ToInt32(person["MunId"].ToString());
          sd.Company.Staff[i].Particulars.MunicipalityIDSpecified = true;
        }

        sd.Company.Staff[i].Particulars.LanguageCode =
            Tools.GetLanguageCodeFromLcid(Convert.ToInt32(person["Language"].ToString()));
        sd.Company.Staff[i].Particulars.LanguageCodeSpecified = true;

        sd.Company.Staff[i].Particulars.SocialInsuranceIdentification = new SocialInsuranceIdentificationType();
        var socialSecurityNbr = person["SocialSecurityNbr"].ToString().Trim();
        // A missing social security number writes an empty marker element instead of a number and
        // leaves an error message on the person, but the person is still declared.
        if (string.IsNullOrEmpty(socialSecurityNbr))
        {
          sd.Company.Staff[i].Particulars.SocialInsuranceIdentification.Item = new EmptyType1();
          p.Message = MessageTexts.ErrorNoSocialSecurityNo;

        }
        else
        {
          sd.Company.Staff[i].Particulars.SocialInsuranceIdentification.Item = socialSecurityNbr;
        }

        sd.Company.Staff[i].Particulars.CivilStatus = new CivilStatusAndDateType();
        var civilStatus = Tools.MapCivilStatus(Convert.ToInt32(person["CivStat"].ToString()));
        sd.Company.Staff[i].Particulars.CivilStatus.Status = civilStatus;
        // For these two status values the status date is the birthday. For the others, a date is
        // written only when CivStateFromDate is not empty.
        if (civilStatus == CivilStatusType.Item1 || civilStatus == CivilStatusType.Item0)
        {
          sd.Company.Staff[i].Particulars.CivilStatus.ValidAsOf = Convert.ToDateTime(person["Birthday"].ToString());
          sd.Company.Staff[i].Particulars.CivilStatus.ValidAsOfSpecified = true;
        }
        else
        {
          if (person["CivStateFromDate"].ToString() != string.Empty)
          {
            sd.Company.Staff[i].Particulars.CivilStatus.ValidAsOf =
                Convert.ToDateTime(person["CivStateFromDate"].ToString());
            sd.Company.Staff[i].Particulars.CivilStatus.ValidAsOfSpecified = true;
          }
        }

        sd.Company.Staff[i].Particulars.Address = new AddressType
        {
          Street = person["Address1"].ToString(),
          Locality = person["Address2"].ToString(),
          ZIPCode = person["ZipCode"].ToString(),
          City = person["Town"].ToString(),
          Country = Tools.GetCountryFullName(db, person["CtyCode"].ToString())
        };

        ResidenceCategoryType residenceCategory;
        // The Specified flag follows the helper's result, so an unmapped permit code omits the
        // residence category.
        if (Tools.GetResidenceCategory(Convert.ToInt32(person["Permit"].ToString()), out residenceCategory))
        {
          sd.Company.Staff[i].Particulars.ResidenceCategorySpecified = true;
          sd.Company.Staff[i].Particulars.ResidenceCategory = residenceCategory;
        }
        else
        {
          sd.Company.Staff[i].Particulars.ResidenceCategorySpecified = false;
        }

        sd.Company.Staff[i].Work = new WorkType();

        object workingTime = null;
        // HourOrLesson "1" selects decimal weekly hours. Any other value selects the lessons
        // string. Zero hours or lessons "0" leave workingTime null, and then no working time or
        // activity rate is written.
        if (person["HourOrLesson"].ToString() == "1")
        {
          var weeklyHours = Convert.ToDecimal(person["WeeklyHourCalc"].ToString());
          if (weeklyHours > 0)
          {
            workingTime = weeklyHours;
          }
        }
        else
        {
          var weeklyLessons = person["WeeklyLessonCalc"].ToString();
          if (weeklyLessons.CompareTo("0") != 0)
          {
            workingTime = weeklyLessons;
          }
        }

        if (workingTime != null)
        {
          sd.Company.Staff[i].Work.WorkingTime = new WorkingTimeType
          {
            Item = workingTime
          };

          // An activity rate of 0 is written as "100". For example, 0 gives "100" and 80 gives
          // "80".
          var activityRate = Convert.ToInt32(Tools.GetActivityRateFromResults(db, personId));
          sd.Company.Staff[i].Work.ActivityRate = activityRate == 0 ? "100" : activityRate.ToString();
        }

        sd.Company.Staff[i].Work.EntryDate = Tools.GetCurrentEntryDateByPerson(db, personId);
        DateTime withdrawalDate;
        if (Tools.GetCurrentWithdrawalDateByPerson(db, personId, out withdrawalDate))
        {
          sd.Company.Staff[i].Work.WithdrawalDate = withdrawalDate;
          sd.Company.Staff[i].Work.WithdrawalDateSpecified = true;
        }
        // Exit takes the WithdrawalDate property even when no withdrawal date was found, in which
        // case it is that property's default value.
        p.Entry = sd.Company.Staff[i].Work.EntryDate;
        p.Exit = sd.Company.Staff[i].Work.WithdrawalDate;

        // Leave entitlement is skipped for AHV_EMA runs. A value of 0 becomes null, so the element
        // is omitted.
        if (!filterData.Do_AHV_EMA)
        {
          int leaveEntitlement = Tools.GetLeaveEntitlement(db, personId);
          if (leaveEntitlement != 0)
          {
            sd.Company.Staff[i].Work.LeaveEntitlement = leaveEntitlement.ToString();
          }
          else
          {
            sd.Company.Staff[i].Work.LeaveEntitlement = null;
          }
        }
        // The builders are called with the slot index i, so they can write into the same Staff
        // entry filled above.
        if (filterData.Do_AHV)
        {
          myAHV.Do(i, personId);
        }

        if (filterData.Do_AHV_EMA)
        {
          myAHV.DoAHVASVEinAustritte(i, personId);
        }
        
        if (filterData.Do_WageStmt)
        {
          myTaxSalary.Do(i, personId);
        }

        if (filterData.Do_FAK)
        {
          myFAK.Do(i, personId);
        }

        if (filterData.Do_KTG)
        {
          myKTG.Do(i, personId);
        }

        if (filterData.Do_UVG)
        {
          myUVG.Do(i, personId);
        }

        if (filterData.Do_UVGZ)
        {
          myUVGZ.Do(i, personId);
        }

        if (filterData.Do_LSE)
        {
          myLseSalary.Do(i, personId);
        }

        if (filterData.Do_QST)
        {
          // The calculator must know the current pid before Visit, because the visitor computes
          // per person through it.
          qstVisitor.Calculator.Pid = personId;
          TaxAtSourceSalaryType[] taxAtSourceSalaries = qstVisitor.Visit(filterData);
          if (taxAtSourceSalaries != null)
          {
            sd.Company.Staff[i].TaxAtSourceSalaries = taxAtSourceSalaries;
          }
          else
          {
            // With no tax-at-source result, the person is flagged in the list and the slot is
            // cleared. i still advances, so a null gap stays in Staff.
            filterData.PersList.GetPersonByPid(personId).Elm = false;
            sd.Company.Staff[i] = null;
          }
        }
        
        i++;

      }
    }

    /// <summary>
    /// Page 3: Austausch von Referenzvertragsdaten
    /// </summary>
    private void DoPayAgreement()
    {
      PayAgreementType payAgreement;

      // The PayAgreement code of the first Prm row is mapped. Nothing is written when the helper
      // cannot map it.
      bool isMapped = Tools.GetPayAgreementType

          (Convert.ToInt32((

          from prm in db.Tbl("Prm").AsEnumerable()
          select prm).First()["PayAgreement"].ToString()), out payAgreement);

      if (isMapped)
      {
        sd.Company.Statistic = new StatisticType()
        {
          PayAgreement = payAgreement
        };
      }
    }

    /// <summary>
    /// Variablen in den RequestContext schreiben, 
    /// ist zu Beginn eines ELM-Datenaustausches notwendig
    /// </summary>
    private void DoInitRequestContext()
    {
      var prm0 = (from parameter

                      in db.Tbl("Prm").AsEnumerable()
                  select parameter).First();

      salaryRequest.RequestContext = new RequestContextType();

      var companyName = new CompanyNameType();

      salaryRequest.RequestContext.CompanyName = companyName;
      companyName.HRRCName = prm0["Name"].ToString().Trim();
      // The two complementary lines are the street and then the ZIP code and town joined by one
      // space.
      companyName.ComplementaryLine = new string[2];
      companyName.ComplementaryLine[0] = prm0["Address1"].ToString().Trim();
      companyName.ComplementaryLine[1] =
          prm0["Zipode"].ToString().Trim() + " " +
          prm0["Town"].ToString().Trim();

      salaryRequest.RequestContext.MonitoringID = Program.ELMMain.Cfg.GetValue(ElmCfg.MonitoringId);
      // A fresh random request id is made on each run, while the monitoring id comes from the
      // configuration.
      salaryRequest.RequestContext.RequestID = ElmUtils.GetRandomRequestID();
      salaryRequest.RequestContext.LanguageCode = Tools.GetLanguageCode(Program.ELMMain.AppLanguage);
      salaryRequest.RequestContext.TransmissionDate = DateTime.Now;
      // TestCase is an empty marker whose presence alone flags a test transmission.
      if (filterData.CommonIsTest)
      {
        salaryRequest.RequestContext.TestCase = new EmptyType();
      }

      salaryRequest.RequestContext.UserAgent = new UserAgentType
      {
        Producer = "Contoso Software GmbH",
        Name = "Contoso Payroll",
        Version = Program.ELMMain.AppVersion,
        Certificate = "None",
        ELMSalaryStandardVersion = Convert.ToDecimal("4.0", CultureInfo.InvariantCulture)
      };

    }

    /// <summary>
    ///  Schreibt die Institutions
    /// </summary>
    private void DoInitInstitutions()
    {
      // Runs after DoCompany, which created sd.Company; each enabled builder supplies its own
      // institution entry.
      sd.Company.Institutions = new CustomerIdentificationType();


      if (filterData.Do_AHV || filterData.Do_AHV_EMA)
      {
        sd.Company.Institutions.AHVAVS = myAHV.DoInstitutions();
      }

      if (filterData.Do_UVG)
      {
        sd.Company.Institutions.UVGLAA = myUVG.DoInstitutions();
      }

      if (filterData.Do_FAK)
      {
        sd.Company.Institutions.FAKCAF = myFAK.DoInstitutions();
      }

      if (filterData.Do_KTG)
      {
        sd.Company.Institutions.KTGAMC = myKTG.DoInstitutions();
      }

      if (filterData.Do_UVGZ)
      {
        sd.Company.Institutions.UVGZLAAC = myUVGZ.DoInstitutions();
      }

      if (filterData.Do_QST)
      {
        sd.Company.Institutions.TaxAtSource = qstVisitor.Totalizer.DoInstitutions();
      }
    }

    /// <summary>
    /// Job generieren
    /// </summary>
    private void DoInitJob()
    {
      // Each enabled builder contributes its addressee. TaxSalary and LseSalary expose DoJob, the
      // others DoJobs.
      salaryRequest.Job = new JobType();

      salaryRequest.Job.Addressees = new AddresseeType();

      if (filterData.Do_AHV || filterData.Do_AHV_EMA)
      {
        salaryRequest.Job.Addressees.AHVAVS = myAHV.DoJobs();
      }


      if (filterData.Do_KTG)
      {
        salaryRequest.Job.Addressees.KTGAMC = myKTG.DoJobs();
      }

      if (filterData.Do_UVG)
      {
        salaryRequest.Job.Addressees.UVGLAA = myUVG.DoJobs();
      }

      if (filterData.Do_UVGZ)
      {
        salaryRequest.Job.Addressees.UVGZLAAC = myUVGZ.DoJobs();
      }

      if (filterData.Do_FAK)
      {
        salaryRequest.Job.Addressees.FAKCAF = myFAK.DoJobs();
      }
      if (filterData.Do_WageStmt)
      {
        salaryRequest.Job.Addressees.Tax = myTaxSalary.DoJob();
      }

      if (filterData.Do_LSE)
      {
        salaryRequest.Job.Addressees.Statistic = myLseSalary.DoJob();
      }

      if (filterData.Do_QST)
      {
        salaryRequest.Job.Addressees.TaxAtSource = qstVisitor.Totalizer.DoJob();
      }

      var prm0 = (from parameter

                      in db.Tbl("Prm").AsEnumerable()
                  select parameter).First();

      //Ansprechpartner
      salaryRequest.Job.EndUserNotification = new UserNotificationType();
      // PayrollIntOrExt "1" takes the contact from the Ped fields. Any other value takes the
      // delegate fields, with DelegateName and DelegateAddi joined by a space as the name.
      if (prm0["PayrollIntOrExt"].ToString() == "1")
      {
        salaryRequest.Job.EndUserNotification.Name = prm0["PedName"].ToString().Trim() + " " + prm0["PedFirstName"].ToString().Trim();
        salaryRequest.Job.EndUserNotification.EmailAddress = prm0["PedEmail"].ToString().Trim();
        salaryRequest.Job.EndUserNotification.PhoneNumber = prm0["PedPhone"].ToString().Trim();
      }
      else
      {
        salaryRequest.Job.EndUserNotification.Name = prm0["DelegateName"].ToString().Trim() + " " + prm0["DelegateAddi"].ToString().Trim();
        salaryRequest.Job.EndUserNotification.EmailAddress = prm0["DelegateEmail"].ToString().Trim();
        salaryRequest.Job.EndUserNotification.PhoneNumber = prm0["DelegatePhone"].ToString().Trim();

      }

    }
    /// <summary>
    ///     schreibt die fehlerhafte Meldungsnr in den Request
    /// </summary>
    private void DoInitSubstitution()
    {
      // A substitution is written only when the filter carries a previous message id. It is the
      // predecessor id of the declaration being replaced.
      if (!String.IsNullOrEmpty(filterData.MessageID))
      {
        salaryRequest.Substitution = new SubstitutionType
        {
          PredecessorDeclarationIDWithAcceptedState = filterData.MessageID
        };
      }
    }

    /// <summary>
    ///     Erstellt die General Description
    ///     Ansprechpartner Coordinator
    /// </summary>
    private void DoInitGeneralSalaryDeclarationDescription()
    {
      var prm0 = (from parameter

                      in db.Tbl("Prm").AsEnumerable()
                  select parameter).First();

      // The accounting period is the program's year as text, and the creation date is the current
      // local time.
      sd.GeneralSalaryDeclarationDescription = new GeneralSalaryDeclarationDescriptionType
      {
        CreationDate = DateTime.Now,
        AccountingPeriod = Program.ELMMain.Year.ToString(),
        ContactPerson = new ContactPersonType()
      };
      if (prm0["PayrollIntOrExt"].ToString() == "1")
      {
        sd.GeneralSalaryDeclarationDescription.ContactPerson.Name = prm0["PedName"].ToString().Trim() + " " + prm0["PedFirstName"].ToString().Trim();
        sd.GeneralSalaryDeclarationDescription.ContactPerson.EmailAddress = prm0["PedEmail"].ToString().Trim();
        sd.GeneralSalaryDeclarationDescription.ContactPerson.PhoneNumber = prm0["PedPhone"].ToString().Trim();
      }
      else
      {
        sd.GeneralSalaryDeclarationDescription.ContactPerson.Name = prm0["DelegateName"].ToString().Trim() + " " + prm0["DelegateAddi"].ToString().Trim();
        sd.GeneralSalaryDeclarationDescription.ContactPerson.EmailAddress = prm0["DelegateEmail"].ToString().Trim();
        sd.GeneralSalaryDeclarationDescription.ContactPerson.PhoneNumber = prm0["DelegatePhone"].ToString().Trim();
        // Only for the delegate case with a wage-statement-only run is the company address
        // replaced by the delegate's address. Country and the workplaces keep their values from
        // DoCompany.
        if(filterData.OnlyWageStatement())
        {
          sd.Company.CompanyDescription.Address.Street = prm0["DelegateStreet"].ToString().Trim();
          sd.Company.CompanyDescription.Address.ZIPCode = prm0["DelegateZipCode"].ToString().Trim();
          sd.Company.CompanyDescription.Address.City = prm0["DelegateTown"].ToString().Trim();

        }
      }

      // Exactly one comment is written, with code "1" and the filter's CommonNote as its text.
      sd.GeneralSalaryDeclarationDescription.Comment = new NotificationType[1];
      sd.GeneralSalaryDeclarationDescription.Comment[0] = new NotificationType
      {
        QualityLevel = QualityLevelType.Undefined,
        DescriptionCode = "1",
        Description = filterData.CommonNote
      };

    }

  }
}
