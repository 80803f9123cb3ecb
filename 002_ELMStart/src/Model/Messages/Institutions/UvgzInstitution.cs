/*
 * Holds one institution's job status, completion info and UVGZLAAC salary result, and turns them
 * into rows for display. The outside code sets Status, Completion and Result. The derived
 * properties classify them, and Progress picks a single stage from those classes. Details and
 * ResultText build their rows lazily as dictionaries with the keys icon, institutionId and
 * message, and they read the properties only when enumerated.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;

using System.Text;

namespace ELMStart.Model.Messages.Institutions
{
    public class UvgzInstitution : IInstitution
    {
        public string Name { get; set; }
        public string InstitutionID { get; set; }

    

        /// <summary>
        /// The first row always reflects Status. A second row always reflects CompletionStatus, and
        /// a third appears only for a non-null Result of a handled kind.
        /// </summary>
        public IEnumerable<Dictionary<string, string>> Details
        {
            get
            {
                // When Status is null the row shows the info icon and RequestStatus with an
                // exclamation mark. The ?? applies after the concatenation.
                yield return new Dictionary<string, string>()
                {
                    {"icon", Status?.Icon()??"info" },
                    {"institutionId", Id },
                    {"message", Status?.ToString()??Properties.MessageTexts.RequestStatus + "!" }
                };

                // Expired gives an error row and Pending an info row, both with Completion's text
                // or an empty string. NotNeededd and Ok give fixed texts.
                switch (CompletionStatus)
                {
                    case CompletionInfo.Status.Expired:
                        yield return new Dictionary<string, string>()
                        {
                            {"icon", "error" },
                            {"institutionId", Id },
                            {"message", Completion?.ToString()??string.Empty }
                        };
                        break;
                    case CompletionInfo.Status.NotNeededd:
                        yield return new Dictionary<string, string>()
                        {
                            {"icon", "ok" },
                            {"institutionId", Id },
                            {"message", CompletionInfo.NoCompletion }
                        };
                        break;
                    case CompletionInfo.Status.Ok:
                        yield return new Dictionary<string, string>()
                        {
                            {"icon", "ok" },
                            {"institutionId", Id },
                            {"message", CompletionInfo.CompletionOk }
                        };
                        break;
                    case CompletionInfo.Status.Pending:
                        yield return new Dictionary<string, string>()
                        {
                            {"icon", "info" },
                            {"institutionId", Id },
                            {"message", Completion?.ToString()??string.Empty }
                        };
                        break;
                }


                // Without a Result no further row follows, and an unhandled result kind adds
                // nothing.
                if (Result != null)
                {

                    switch (Result.ItemElementName)
                    {
    
                        case ItemChoiceType6.UVGZLAACProcessing:
                            yield return new Dictionary<string, string>()
                                {
                                    {"icon", "info" },
                                    {"institutionId", Id },
                                    {"message", Properties.MessageTexts.AwaitCompletion }
                                };
                            break;

                        case ItemChoiceType6.UVGZLAACError:
                            // Read as ErrorResponseType so that its EndUserInformation can be
                            // appended to the ErrorInData text.
                            var error = Result.Item as ErrorResponseType;
                            yield return new Dictionary<string, string>()
                            {
                                {"icon", "error" },
                                {"institutionId", Id },
                                {"message", Properties.MessageTexts.ErrorInData + " " + error.EndUserInformation }
                            };

                            break;

                        case ItemChoiceType6.UVGZLAACNotSupported:
                            yield return new Dictionary<string, string>()
                            {
                                {"icon", "error" },
                                {"institutionId", Id },
                                {"message", Properties.MessageTexts.ErrorNotSupported }
                            };
                            break;

                        case ItemChoiceType6.UVGZLAACProcessing1:
                            // The ExpectedAvailability date of this processing kind is shown as
                            // day, month and year, separated by dots.
                            var processing = Result.Item as UVGZLAACProcessingType;
                            yield return new Dictionary<string, string>()
                            {
                                {"icon", "wait" },
                                {"institutionId", Id },
                                {"message", Properties.MessageTexts.Processing + " " + processing.ExpectedAvailability.ToString("dd.MM.yyyy") }
                            };
                            break;

                        case ItemChoiceType6.UVGZLAACSuccess:
                            yield return new Dictionary<string, string>()
                            {
                                {"icon", "ok" },
                                {"institutionId", Id },
                                {"message", Properties.MessageTexts.ResultSuccess ?? "" }
                            };

                            break;
                    }
                }



            }
        }


        public JobStatus Status { get; set; }
        public CompletionInfo Completion { get; set; }

        /// <summary>
        /// A completion that is missing or not needed gives NotNeededd at once. Otherwise a
        /// Processing1 or Success result gives Ok, even when the completion has expired. Only after
        /// that does expiry decide between Expired and Pending.
        /// </summary>
        public CompletionInfo.Status CompletionStatus
        {
            get
            {
                if (Completion == null || !Completion.CompletionNeeded)
                    return CompletionInfo.Status.NotNeededd;

                if(Result != null)
                {
                    if (Result.ItemElementName == ItemChoiceType6.UVGZLAACProcessing1
                         || Result.ItemElementName == ItemChoiceType6.UVGZLAACSuccess)
                        return CompletionInfo.Status.Ok;
                }
                

                if (Completion.IsExpired())
                    return CompletionInfo.Status.Expired;
                else
                    return CompletionInfo.Status.Pending;
            }
        }


        public UVGZLAACSalaryResultType Result { get; set; }


        /// <summary>
        /// False without a Finished status or with an expired completion. With Result null it is
        /// always true, since ResultHasErrors is then false. Otherwise it is true only for the two
        /// processing kinds.
        /// </summary>
        public bool ResultPending
        {
            get
            {
                if (  Status?.Progress != ItemChoiceType2.Finished 
                    || CompletionStatus == CompletionInfo.Status.Expired)
                    return false;

                if(Result == null && !ResultHasErrors)
                    return true;

                switch (Result.ItemElementName)
                {
                    case ItemChoiceType6.UVGZLAACProcessing:
                    case ItemChoiceType6.UVGZLAACProcessing1:
                        return true;

                    default:
                        return false;
                }
    
            }
        }

        
        /// <summary>
        /// True only for a non-null Result of kind UVGZLAACSuccess.
        /// </summary>
        public bool ResultFinished
        {
            get
            {
                if(Result != null)
                {
                    if (Result.ItemElementName == ItemChoiceType6.UVGZLAACSuccess)
                        return true;
                }
                return false;
            }
        }


        public BaseCustomerIdentificationMultiConsumerType CustomerIdentification{ get; internal set; }


        /// <summary>
        /// Ranks the states by checking Error first, then Result, Status and Completion, and falls
        /// back to None. Example: Status Open with no completion needed and no Result returns
        /// Status. A null Status with no completion and no Result reaches None, because
        /// ResultPending is false and the last check needs Status.
        /// </summary>
        public Progress Progress
        {
            get
            {
                if(    Status?.Progress == ItemChoiceType2.Error
                    || Status?.Progress == ItemChoiceType2.Zero
                    || CompletionStatus == CompletionInfo.Status.Expired
                    || ResultHasErrors)
                {
                    return Progress.Error;
                }

                // NotSupported ends the job here as a final result.
                if(ResultFinished || Result?.ItemElementName == ItemChoiceType6.UVGZLAACNotSupported)
                {
                    return Progress.Result;
                }

                if(CompletionStatus == CompletionInfo.Status.Pending
                    || Status?.Progress == ItemChoiceType2.Open)
                {
                    return Progress.Status;
                }
 

                // Because && binds first, this means ResultPending, or else a set Status together
                // with an Ok completion.
                if(ResultPending || Status != null && CompletionStatus == CompletionInfo.Status.Ok)
                {
                    return Progress.Completion;
                }

                return Progress.None;
            }
        }


        /// <summary>
        /// A null Result counts as no error, and only the error kind returns true.
        /// </summary>
        public bool ResultHasErrors
        {
            get
            {
                if(Result == null)
                {
                    return false;
                }

                switch (Result.ItemElementName)
                {
                    case ItemChoiceType6.UVGZLAACError:
                        return true;
                }

                return false;
            }
        }



        /// <summary>
        /// Fails when CustomerIdentification is not set. Its value is the company name and the
        /// insurance ID separated by a newline.
        /// </summary>
        string Id
        {
            get
            {
                return this.CustomerIdentification.InsuranceCompanyName + "\n" + this.CustomerIdentification.InsuranceID;
            }
        }


       /// <summary>
       /// With no Result nothing is yielded. Otherwise Info and Warning entries become one row
       /// each, with null lists treated as empty. A success also adds one row per category total
       /// and then the master total, but no person counts.
       /// </summary>
       public IEnumerable<Dictionary<string,string>> ResultText()
        {
            if (this.Result != null)
            {
                //Generell zu Info/Warning:
                foreach (NotificationType1 n in this.Result.Info ?? Enumerable.Empty<NotificationType1>())
                {
                    yield return new Dictionary<string, string>()
                    {
                        {"icon", "info" },
                        {"institutionId", Id },
                        {"message", NotificationPrinter.InfoToString(n) }
                    };
                }


                foreach (NotificationType1 n in this.Result.Warning ?? Enumerable.Empty<NotificationType1>())
                {
                    yield return new Dictionary<string, string>()
                    {
                        {"icon", "warning" },
                        {"institutionId", Id },
                        {"message", NotificationPrinter.WarningToString(n) }
                    };
                }



                if (this.Result.ItemElementName == ItemChoiceType6.UVGZLAACSuccess)
                {
                    var builder = new StringBuilder();
                    
                    var success = this.Result.Item as UVGZLAACSuccessType;

                  
                    // A null category list yields no category rows, but the master total row below
                    // still follows.
                    foreach (var subBranch in success.UVGZLAACQuittanceWithoutCompletion.UVGZLAACCategoryTotals ?? Enumerable.Empty<GenericCategoryTotalType>())
                    {
                        //Subbranches F+M
                        builder.AppendLine(Properties.Strings.txtCode + ": " + subBranch.CategoryCode + "\n");
                        builder.AppendLine($"{Properties.MessageTexts.TotalSalaryFemale}: CHF {subBranch.FemaleTotal}");
                        builder.AppendLine($"{Properties.MessageTexts.TotalSalaryMale}: CHF {subBranch.MaleTotal}");
                        
                        yield return new Dictionary<string, string>()
                        {
                            {"icon", "ok" },
                            {"institutionId", Id },
                            {"message", builder.ToString() }
                        };
                        // The builder is emptied after each yield so that the next category starts
                        // with a clean message.
                        builder.Clear();
                    }

                    // The master total comes from the same quittance as the category totals and is
                    // always the last row.
                    yield return new Dictionary<string, string>()
                    {
                        {"icon", "ok" },
                        {"institutionId", Id },
                        {"message", $"{Properties.MessageTexts.TotalOverall}: CHF {success.UVGZLAACQuittanceWithoutCompletion.UVGZLAACMasterTotal}" }
                    };

                  
                }


            }
        }
    }
}
