/*
 * Turns a JSON reply whose success.data holds an array of saved activities into a JSON array of
 * MailItemApp4LegalData records. Each activity is handled as a task, a contract or, for any other
 * type, a case. If its saved subject, date and priority are all present, they are copied as they
 * are. Otherwise the matching edit record is fetched from the server whose base address is read
 * from the add-in's config file. An activity that fails to resolve is logged and left out, while a
 * failure of the whole reply leaves the result null.
 */
using App4legal.Model.Classes;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows.Forms;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public partial class DomManipulationDotnetInterop
    {
        #region ResolveOldActivitySaved

        /// <summary>
        /// Resloves activities that are saved in mail item user properties
        /// </summary>
        private string ResolveOldActivitySaved(string result)
        {
            // Paired with the END entry below, so an error entry with no END entry marks a failure
            // of the whole reply.
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  Resolve Old Activity Saved in mail item - START::");

            // Stays null unless success.data is an array. Callers get null for malformed text, a
            // reply without success, or non-array data, and "[]" for an empty array.
            string RenrabexMailUserPropertiesArray = null;

            // Collects one record per resolved activity in input order. Skipped or failed
            // activities add nothing, so the output can be shorter than the input.
            List<MailItemApp4LegalData> RenrabexMailUserPropertiesList = new List<MailItemApp4LegalData>();

            try //Begin Try Catch
            {
                // A parse failure on result jumps to the outer catch, which logs it and returns
                // null.
                dynamic jresult = JObject.Parse(result);

                if (jresult.success != null)
                {
                    dynamic jdata = jresult.success.data;

                    if (jdata is JArray)
                    {
                        // Each element is mapped onto UrlName by property name. A mapping failure
                        // here is outside the per-activity try, so it makes the whole result null.
                        List<UrlName> cases = jdata.ToObject<List<UrlName>>();

                        if (cases.Count > 0)
                        {
                            for (int i = 0; i < cases.Count; i++)
                            {
                                UrlName item = cases[i];

                                try
                                {
                                // A null element, as from a JSON null in the array, is skipped
                                // without a log entry.
                                if (item != null)
                                {
                                    // Activities with exactly this id are skipped with no record
                                    // and no log entry.
                                    if (item.id == "0000000")
                                        continue;

                                    // Go get data once more when the saved activity is incomplete


                                    string responseText = null;
                                    // These are declared inside the loop, so values fetched for
                                    // one activity never carry into the next.
                                    string priority = String.Empty;
                                    string dueDate = String.Empty;
                                    string caseArrivalDate = String.Empty;
                                    string caseName = String.Empty;
                                    string subject = String.Empty;
                                    string modifiedOn = String.Empty;
                                    string createdOn = String.Empty;
                                    string desc = String.Empty;
                                    // Used only when the saved activity has no guid. An
                                    // empty-string guid is kept, since only null is replaced.
                                    string guid = Guid.NewGuid().ToString();

                                    MailItemApp4LegalData mail = null;

                                    // The type is compared after lower-casing and trimming, so
                                    // "Task " matches. A null type throws here, and the catch
                                    // below drops this activity only.
                                    if (item.type.ToLower().Trim() == "task")
                                    {


                                        // The saved copy is used only when subject, date and
                                        // priority are all non-empty. A single empty field, for
                                        // example priority, sends the activity to the server
                                        // lookup below.
                                        if (!String.IsNullOrEmpty(item.subject) && !String.IsNullOrEmpty(item.date) && !String.IsNullOrEmpty(item.priority))
                                        {
                                            // With no server call, the saved date doubles as
                                            // modifiedOn and description is left unset.
                                            mail = new MailItemApp4LegalData
                                            {
                                                guid = item.guid != null ? item.guid : guid,
                                                date = item.date,
                                                id = item.id,
                                                type = item.type.Trim(),
                                                subject = item.subject,
                                                priority = item.priority,
                                                modifiedOn = item.date
                                            };
                                        }
                                        else
                                        {
                                            // The raw id is appended to the configured base
                                            // address, so id 15 requests modules/api/tasks/edit/15
                                            // under that base.
                                            responseText = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/tasks/edit/" + item.id);

                                            // Unreadable response text makes Parse throw into the
                                            // per-activity catch, which drops this activity.
                                            dynamic response = JToken.Parse(responseText);

                                            dynamic success = response.success;


                                            // A non-empty error field skips the activity without a
                                            // log entry, unlike a thrown failure, which is logged.
                                            string error = (string)response.error;

                                            if (!String.IsNullOrEmpty(error))
                                            {
                                                continue;
                                            }

                                            dynamic res = success.data;

                                            // formData must be present, because reading priorities
                                            // from a null formData throws and drops the activity.
                                            dynamic taskEdit = res.formData;
                                            dynamic taskValues = taskEdit.priorities;
                                            // The task's fields sit under data.taskValues. If that
                                            // object is missing, task is null and reading its
                                            // members below throws into the per-activity catch.
                                            dynamic task = res.taskValues;

                                            priority = String.Empty;
                                            dueDate = task.dueDate;
                                            priority = task.priority;
                                            caseArrivalDate = task.caseArrivalDate;
                                            modifiedOn = task.modifiedOn;
                                            createdOn = task.createdOn;
                                            // The task's description becomes both the subject and
                                            // the description of the record.
                                            subject = task.description;

                                            // date keeps the saved value while modifiedOn comes
                                            // from the server, so the two can differ on this path.
                                            mail = new MailItemApp4LegalData
                                            {
                                                guid = item.guid != null ? item.guid : guid,
                                                date = item.date,
                                                id = item.id,
                                                type = item.type.Trim(),
                                                subject = subject,
                                                priority = priority,
                                                modifiedOn = modifiedOn,
                                                description = subject
                                            };

                                        }

                                    }
                                    else if (item.type.ToLower().Trim() == "contract")
                                    {

                                        if (!String.IsNullOrEmpty(item.subject) && !String.IsNullOrEmpty(item.date) && !String.IsNullOrEmpty(item.priority))
                                        {
                                            mail = new MailItemApp4LegalData
                                            {
                                                guid = item.guid != null ? item.guid : guid,
                                                date = item.date,
                                                id = item.id,
                                                type = item.type.Trim(),
                                                subject = item.subject,
                                                priority = item.priority,
                                                modifiedOn = item.date
                                            };
                                        }
                                        else
                                        {
                                            // Contracts are looked up with the id unchanged,
                                            // unlike cases.
                                            responseText = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/contracts/edit/" + item.id);

                                            dynamic response = JToken.Parse(responseText);

                                            dynamic success = response.success;


                                            string error = (string)response.error;

                                            if (!String.IsNullOrEmpty(error))
                                            {
                                                continue;
                                            }

                                            dynamic res = success.data;

                                            // Each field is read from data.contract, and when that
                                            // gives null the nested data.contract.contract is
                                            // tried. If data.contract itself is missing, all three
                                            // values end up null.
                                            modifiedOn = res.contract?.modifiedOn ?? res.contract?.contract?.modifiedOn;
                                            priority = res.contract?.priority ?? res.contract?.contract?.priority;
                                            // The contract name serves as the subject. The
                                            // description stays empty because desc is never filled
                                            // on this path.
                                            caseName = res.contract?.name ?? res.contract?.contract?.name;
                                            subject = caseName;

                                            mail = new MailItemApp4LegalData
                                            {
                                                guid = item.guid != null ? item.guid : guid,
                                                date = item.date,
                                                id = item.id,
                                                type = item.type.Trim(),
                                                subject = subject,
                                                priority = priority,
                                                modifiedOn = modifiedOn,
                                                description = desc
                                            };
                                        }

                                    }
                                    else
                                    {
                                        // This branch takes every type other than task and
                                        // contract, so an unknown type is resolved as a case.
                                        string caseId = item.id;
                                        // Every capital M is removed, not only a leading one:
                                        // "M42" becomes "42" and "1M2" becomes "12". A null id
                                        // throws here, and the activity is dropped.
                                        caseId = caseId.Replace("M", "");

                                        if (!String.IsNullOrEmpty(item.date) && !String.IsNullOrEmpty(item.subject) && !String.IsNullOrEmpty(item.priority))
                                        {
                                            // The stripped id is what the record stores, on both
                                            // the saved and the fetched path.
                                            mail = new MailItemApp4LegalData
                                            {
                                                guid = item.guid != null ? item.guid : guid,
                                                date = item.date,
                                                id = caseId,
                                                type = item.type.Trim(),
                                                subject = item.subject,
                                                priority = item.priority,
                                                modifiedOn = item.date
                                            };
                                        }
                                        else
                                        {
                                            // Uses the stripped caseId, so "M42" requests
                                            // modules/api/cases/edit/42 under the configured base.
                                            responseText = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/cases/edit/" + caseId);


                                            dynamic response = JToken.Parse(responseText);

                                            dynamic success = response.success;


                                            string error = (string)response.error;

                                            if (!String.IsNullOrEmpty(error))
                                            {
                                                continue;
                                            }

                                            dynamic res = success.data;

                                            dynamic formdata = res.formData;
                                            dynamic priorities = formdata.priorities;
                                            // Case fields come from data.caseValues. A missing
                                            // caseValues or formData throws when read and drops
                                            // the activity.
                                            dynamic caseedit = res.caseValues;

                                            priority = String.Empty;
                                            desc = caseedit.description;
                                            dueDate = caseedit.dueDate;
                                            priority = caseedit.priority;
                                            caseArrivalDate = caseedit.caseArrivalDate;
                                            modifiedOn = caseedit.modifiedOn;
                                            // For cases, the server's subject field becomes the
                                            // record's subject, while its description is kept
                                            // separately.
                                            caseName = caseedit.subject;
                                            createdOn = caseedit.createdOn;



                                            // As with tasks, date keeps the saved value and
                                            // modifiedOn is the server's value.
                                            mail = new MailItemApp4LegalData
                                            {
                                                guid = item.guid != null ? item.guid : guid,
                                                date = item.date,
                                                id = caseId,
                                                type = item.type.Trim(),
                                                subject = caseName,
                                                priority = priority,
                                                modifiedOn = modifiedOn,
                                                description = desc
                                            };
                                        }
                                    }

                                    // mail is set on every path that reaches this line, because
                                    // each branch either builds it, skips with continue or throws.
                                    RenrabexMailUserPropertiesList.Add(mail);
                                }
                                else
                                    continue;
                                }
                                catch (System.Exception ex)
                                {
                                    // Only this activity is dropped; the others are still resolved.
                                    CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  Resolve Old Activity Saved in mail item - Error:: " + ex.Message);
                                }

                            }
                        }

                        // Serialized as an array, so input whose activities were all skipped still
                        // yields "[]" rather than null.
                        RenrabexMailUserPropertiesArray = JsonConvert.SerializeObject(RenrabexMailUserPropertiesList.ToArray());
                    }
                }

                // Reached only when no top-level failure occurred, whether or not any records were
                // produced.
                CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  Resolve Old Activity Saved in mail item - END::");

            }//End Try
            catch (System.Exception ex)
            {
                // The failure is logged rather than rethrown, so the caller sees only a null
                // result.
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  Resolve Old Activity Saved in mail item - Error:: " + ex.Message);
            }//End Catch

            // Null after any top-level failure, because the result is assigned only after every
            // activity has been processed.
            return RenrabexMailUserPropertiesArray;
        }
        #endregion
    }
}
