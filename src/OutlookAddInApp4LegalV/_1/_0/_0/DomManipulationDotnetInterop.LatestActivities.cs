/*
 * Turns a JSON result holding a list of saved activity links into a JSON array that describes at
 * most one activity, the last link in the list. Tasks, contracts and every other type (handled as
 * cases) each follow the same two-way rule. If the link already carries a subject, a date and a
 * priority, the record is built from the link alone. Otherwise the record is filled from a GET
 * request to that type's edit endpoint, whose base URL is read from the add-in's config file. The
 * result is JSON text, an empty string, or null, depending on which exit the input reaches.
 */
using App4legal.Model.Classes;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
namespace OutlookAddInApp4LegalV._1._0._0
{
    public partial class DomManipulationDotnetInterop
    {
        /// <summary>
        /// Reads "success.data" from the result JSON. It returns null when "success" is missing,
        /// when data is not an array, or when any exception is caught. It returns an empty string
        /// when the sentinel id is hit or an edit endpoint reports an error. It returns "[]" when
        /// the array is empty or its last element is null, and otherwise a one-element array.
        /// </summary>
        private string LatestResolveOldActivitySaved(string result)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop - Latest Resolve Old Activity Saved in mail item - START::");
            // Stays null unless the data array branch completes, which is why several exits return
            // null rather than "[]".
            string activitiesJson = null;
            System.Collections.Generic.List<MailItemApp4LegalData> list = new System.Collections.Generic.List<MailItemApp4LegalData>();
            try
            {
                // Parsed as dynamic so that indexers and member access on the JSON nodes are
                // resolved at run time.
                dynamic jObject = JObject.Parse(result);
                dynamic success = jObject["success"];
                dynamic instanceIds = jObject["instanceIds"];
                if (success != null)
                {
                    dynamic data = success["data"];
                    // Only a JSON array can be converted to the UrlName list below; any other
                    // shape skips the conversion and leaves the result null.
                    if (data is JArray)
                    {
                        System.Collections.Generic.List<UrlName> urlNames = data.ToObject<System.Collections.Generic.List<UrlName>>();
                        if (urlNames.Count > 0)
                        {
                            // Only the most recent link matters, so earlier entries in the array
                            // are ignored.
                            UrlName lastUrlName = System.Linq.Enumerable.Last(urlNames);
                            if (lastUrlName != null)
                            {
                                string id = lastUrlName.id;
                                // This exact id ends processing at once with an empty string,
                                // before any type check or request.
                                if (id == "0000000")
                                {
                                    return string.Empty;
                                }
                                string responseText = null;
                                string dueDate = string.Empty;
                                string priority = string.Empty;
                                string description = string.Empty;
                                string caseArrivalDate = string.Empty;
                                string modifiedOn = string.Empty;
                                string createdOn = string.Empty;
                                // Generated on every call but used only when the link has no guid
                                // of its own, so an existing guid is kept across saves.
                                string newGuid = System.Guid.NewGuid().ToString();
                                MailItemApp4LegalData mailItemApp4LegalData = null;
                                // The type is trimmed and lowered before comparing, so " Task" or
                                // "TASK" both take this branch. The stored type keeps its original
                                // case and is only trimmed.
                                if (lastUrlName.type.ToLower().Trim() == "task")
                                {
                                    // All three fields must be non-empty to skip the network call.
                                    // If any one is null or empty, the full task is fetched
                                    // instead.
                                    if (!string.IsNullOrEmpty(lastUrlName.subject) && !string.IsNullOrEmpty(lastUrlName.date) && !string.IsNullOrEmpty(lastUrlName.priority))
                                    {
                                        mailItemApp4LegalData = new MailItemApp4LegalData
                                        {
                                            guid = ((lastUrlName.guid != null) ? lastUrlName.guid : newGuid),
                                            date = lastUrlName.date,
                                            id = id,
                                            type = lastUrlName.type.Trim(),
                                            subject = lastUrlName.subject,
                                            priority = lastUrlName.priority,
                                            modifiedOn = lastUrlName.date
                                        };
                                    }
                                    else
                                    {
                                        // The base URL from the config node is joined to the path
                                        // by plain string concatenation, so any separator must
                                        // already be part of the configured value.
                                        responseText = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/tasks/edit/" + id);
                                        dynamic taskResponse = JToken.Parse(responseText);
                                        dynamic taskSuccess = taskResponse.success;
                                        // A non-empty "error" field ends the method with an empty
                                        // string, and the END log line is never written.
                                        string taskError = (string)taskResponse.error;
                                        if (!string.IsNullOrEmpty(taskError))
                                        {
                                            return string.Empty;
                                        }
                                        // Only priority, modifiedOn and description from
                                        // taskValues reach the record. In this branch the
                                        // description also serves as the subject.
                                        dynamic taskData = taskSuccess.data;
                                        dynamic taskFormData = taskData.formData;
                                        dynamic taskPriorities = taskFormData.priorities;
                                        dynamic taskValues = taskData.taskValues;
                                        dueDate = taskValues.dueDate;
                                        priority = taskValues.priority;
                                        caseArrivalDate = taskValues.caseArrivalDate;
                                        modifiedOn = taskValues.modifiedOn;
                                        createdOn = taskValues.createdOn;
                                        description = taskValues.description;
                                        mailItemApp4LegalData = new MailItemApp4LegalData
                                        {
                                            guid = ((lastUrlName.guid != null) ? lastUrlName.guid : newGuid),
                                            date = lastUrlName.date,
                                            id = id,
                                            type = lastUrlName.type.Trim(),
                                            subject = description,
                                            priority = priority,
                                            modifiedOn = modifiedOn,
                                            description = description
                                        };
                                    }
                                }
                                else if (lastUrlName.type.ToLower().Trim() == "contract")
                                {
                                    // Uses the same shortcut rule as tasks: a subject, date and
                                    // priority already on the link mean no request is made.
                                    if (!string.IsNullOrEmpty(lastUrlName.subject) && !string.IsNullOrEmpty(lastUrlName.date) && !string.IsNullOrEmpty(lastUrlName.priority))
                                    {
                                        mailItemApp4LegalData = new MailItemApp4LegalData
                                        {
                                            guid = ((lastUrlName.guid != null) ? lastUrlName.guid : newGuid),
                                            date = lastUrlName.date,
                                            id = id,
                                            type = lastUrlName.type.Trim(),
                                            subject = lastUrlName.subject,
                                            priority = lastUrlName.priority,
                                            modifiedOn = lastUrlName.date
                                        };
                                    }
                                    else
                                    {
                                        responseText = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/contracts/edit/" + id);
                                        dynamic contractResponse = JToken.Parse(responseText);
                                        dynamic contractSuccess = contractResponse.success;
                                        string contractError = (string)contractResponse.error;
                                        if (!string.IsNullOrEmpty(contractError))
                                        {
                                            return string.Empty;
                                        }
                                        dynamic contractData = contractSuccess.data;
                                        // The edit response may nest the contract one level
                                        // deeper. Each field tries contract.X first and falls back
                                        // to contract.contract.X when the first is null.
                                        modifiedOn = contractData.contract?.modifiedOn ?? contractData.contract?.contract?.modifiedOn;
                                        priority = contractData.contract?.priority ?? contractData.contract?.contract?.priority;
                                        string contractName = contractData.contract?.name ?? contractData.contract?.contract?.name;
                                        // The description is never assigned on the contract path,
                                        // so the record carries the empty string set earlier.
                                        mailItemApp4LegalData = new MailItemApp4LegalData
                                        {
                                            guid = ((lastUrlName.guid != null) ? lastUrlName.guid : newGuid),
                                            date = lastUrlName.date,
                                            id = id,
                                            type = lastUrlName.type.Trim(),
                                            subject = contractName,
                                            priority = priority,
                                            modifiedOn = modifiedOn,
                                            description = description
                                        };
                                    }
                                }
                                else
                                {
                                    // Every "M" character is removed from the id before both the
                                    // shortcut and the request. For example, "M42" becomes "42",
                                    // and that stripped id is also what gets stored.
                                    id = id.Replace("M", "");
                                    // Any type other than task or contract is handled as a case.
                                    // The check covers the same three fields as the other
                                    // branches, listed in a different order.
                                    if (!string.IsNullOrEmpty(lastUrlName.date) && !string.IsNullOrEmpty(lastUrlName.subject) && !string.IsNullOrEmpty(lastUrlName.priority))
                                    {
                                        mailItemApp4LegalData = new MailItemApp4LegalData
                                        {
                                            guid = ((lastUrlName.guid != null) ? lastUrlName.guid : newGuid),
                                            date = lastUrlName.date,
                                            id = id,
                                            type = lastUrlName.type.Trim(),
                                            subject = lastUrlName.subject,
                                            priority = lastUrlName.priority,
                                            modifiedOn = lastUrlName.date
                                        };
                                    }
                                    else
                                    {
                                        // Uses the stripped id, so the request goes to
                                        // ".../cases/edit/42" for a link id of "M42".
                                        responseText = Web.sendRequestToGETtData(XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false) + "modules/api/cases/edit/" + id);
                                        dynamic caseResponse = JToken.Parse(responseText);
                                        dynamic caseSuccess = caseResponse.success;
                                        string caseError = (string)caseResponse.error;
                                        if (!string.IsNullOrEmpty(caseError))
                                        {
                                            return string.Empty;
                                        }
                                        dynamic caseData = caseSuccess.data;
                                        dynamic caseFormData = caseData.formData;
                                        dynamic casePriorities = caseFormData.priorities;
                                        // Unlike the task branch, the subject comes from
                                        // caseValues.subject, and the description is kept
                                        // separately.
                                        dynamic caseValues = caseData.caseValues;
                                        description = caseValues.description;
                                        dueDate = caseValues.dueDate;
                                        priority = caseValues.priority;
                                        caseArrivalDate = caseValues.caseArrivalDate;
                                        modifiedOn = caseValues.modifiedOn;
                                        string caseSubject = caseValues.subject;
                                        createdOn = caseValues.createdOn;
                                        mailItemApp4LegalData = new MailItemApp4LegalData
                                        {
                                            guid = ((lastUrlName.guid != null) ? lastUrlName.guid : newGuid),
                                            date = lastUrlName.date,
                                            id = id,
                                            type = lastUrlName.type.Trim(),
                                            subject = caseSubject,
                                            priority = priority,
                                            modifiedOn = modifiedOn,
                                            description = description
                                        };
                                    }
                                }
                                // At most one record is ever added, since only the last link is
                                // processed.
                                list.Add(mailItemApp4LegalData);
                            }
                        }
                        // The array is serialized even when the list is empty. An empty or
                        // null-last-element input therefore yields "[]" rather than null.
                        activitiesJson = JsonConvert.SerializeObject(list.ToArray());
                    }
                }
                CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop - Latest Resolve Old Activity Saved in mail item - END::");
            }
            catch (System.Exception ex)
            {
                // Any failure is only logged, and the method falls through to return the
                // still-null activitiesJson.
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -Latest  Resolve Old Activity Saved in mail item - Error:: " + ex.Message);
            }
            // Callers must handle three outcomes: null, an empty string, or a JSON array string.
            return activitiesJson;
        }
    }
}
