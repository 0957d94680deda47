/*
 * Serves as a COM-visible bridge whose public methods can be called by COM clients, backed by
 * static paths and flags on ThisAddIn. It saves a mail item's attachments, or the whole mail
 * through a helper, into the add-in's temporary directory. It also reads the update URL from the
 * config file to check for updates, opens an SSO login form, and reports and starts a version
 * download. Automation rules are kept as one JSON array in the "rules" node of the settings XML.
 * setRulesData and removeRulesData each read that node, rebuild the whole list and write it back,
 * so the last write wins.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using Microsoft.Office.Interop.Outlook;
using A4O_MailItem_Class;

namespace OutlookAddInApp4LegalV._1._0._0
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public partial class DomManipulationDotnetInterop
    {
        /// <summary>
        /// When saveEmail is false, each attachment of the chosen mail is written to the temporary
        /// directory. When it is true, the mail itself is passed to
        /// Helpers.SaveEmailAsAttachmentWeb instead. Failures inside the try are logged only, so
        /// the caller gets no signal.
        /// </summary>
        private static void saveEmailAttachmentAndEmailAsEML(bool saveEmail = false , string emailType = null)
        {
            // This call and the mail lookup below sit outside the try block, so an exception from
            // either reaches the caller without being logged here.
            A4O_MailItem_Class.MailItemHelper.DeleteFilesInTempDirectory();
            MailItem mailItem = GetMailItemToBeUsed(emailType);
            try
            {
                // A null result from GetMailItemToBeUsed means nothing is saved and nothing is
                // logged.
                if (mailItem != null && mailItem is MailItem mail)
                {
                    if(saveEmail == false)
                    {
                        if (mail.Attachments.Count > 0)
                        {
                            foreach (Attachment itmAttachment in mail.Attachments)
                            {
                                var value = itmAttachment.PropertyAccessor;
                                string cidBody = Helpers.GetAttachmentContentId(value);

                                string bodyName = "email_" + itmAttachment.Index; ;
                                // A name that cannot be reduced to a plain file name is logged,
                                // and only that attachment is skipped; the loop carries on with
                                // the rest.
                                string attachmentFileName = GetAttachmentFileName(itmAttachment.FileName);
                                if (attachmentFileName == null)
                                {
                                    CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop - attachment skipped, invalid file name: " + itmAttachment.FileName);
                                    continue;
                                }
                                // hlavni body
                                if (mail.HTMLBody.Contains(cidBody) && cidBody != "")
                                {
                                    // Both branches write to the same path, so two attachments
                                    // with the same reduced file name target one file.
                                    itmAttachment.SaveAsFile(ThisAddIn.pathTemporaryDirectory + "/" + attachmentFileName);
                                }
                                else
                                {
                                    itmAttachment.SaveAsFile(ThisAddIn.pathTemporaryDirectory + "/" + attachmentFileName);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The whole mail is handed to the helper, and the attachment loop does not
                        // run.
                        Helpers.SaveEmailAsAttachmentWeb(mail);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The message and the stack trace are logged as two separate entries.
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  GetMailItemToBeAdded - Error: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop  -  GetMailItemToBeAdded - Error: " + ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Reduces an attachment name to its last path component, or returns null when no usable
        /// name remains. For example, "a/b/report.pdf" becomes "a\b\report.pdf" and then
        /// "report.pdf". A name such as "..", or one ending in a separator, yields null, as do null
        /// and empty input.
        /// </summary>
        private static string GetAttachmentFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            // Forward slashes are turned into backslashes first, so directory parts written with
            // either separator are stripped.
            string name = Path.GetFileName(fileName.Replace('/', '\\'));
            if (string.IsNullOrEmpty(name) || name == "." || name == "..")
            {
                return null;
            }
            return name;
        }

        /// <summary>
        /// Returns whatever HttpUpdate.SettingCheckForUpdates gives for the OTAUpdateUrl value in
        /// the config file. It returns null on any exception, including a missing URL, because
        /// ToString on a null updateUrl throws and is caught.
        /// </summary>
        public string checkForUpdate()
        {
            try
            {
                CLogger.WriteLog(ELogLevel.INFO, "DomManipulationDotnetInterop: checkForUpdates ");
                HttpUpdate update = new HttpUpdate();
                string updateUrl = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl", false);
                CLogger.WriteLog(ELogLevel.INFO, "DomManipulationDotnetInterop -  UpdateUrl: " + updateUrl.ToString());
                return update.SettingCheckForUpdates(updateUrl, false);
            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop: ERROR:: " + ex.Message.ToString());
                return null;
            }
        }
        /// <summary>
        /// Shows the login form without blocking the caller. A null ssoURL throws at the log line
        /// and is only logged.
        /// </summary>
        public void openSSoLoginScreen(string ssoURL)
        {
            try
            {
                CLogger.WriteLog(ELogLevel.INFO, "openSSoLoginScreen: START - URL ::" + ssoURL.ToString());
                Forms.SSOLoginVstoWeb LoginScreenForm = new Forms.SSOLoginVstoWeb(ssoURL);
                LoginScreenForm.Show();
                // Setting TopMost on and then straight off brings the form in front of other
                // windows once without keeping it pinned above them.
                LoginScreenForm.TopMost = true;
                LoginScreenForm.TopMost = false;
            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "openSSoLoginScreen: ERROR:: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the raw JSON text of the rules node without parsing it.
        /// </summary>
        public string getRulesData()
        {
            return XMLParser.ReadTextNode(ThisAddIn.pathXMLSettingsApp, "rules", false);
        }

        /// <summary>
        /// Takes one rule as JSON and rewrites the whole rules list. If newItem is "yes", the rule
        /// is placed first and all existing rules follow; for [A,B] plus new C the result is
        /// [C,A,B]. If newItem is "no", every stored rule with the same guid is replaced in place
        /// by the input's fields, keeping the stored guid. In every case ruleNumber is reset to
        /// "1". Returns false on any exception, for example when the input JSON is null or
        /// malformed.
        /// </summary>
        public bool setRulesData(string newRule)
        {
            try
            {
                // Creating the settings file first lets the read below work on a first run.
                if (!File.Exists(ThisAddIn.pathXMLSettingsApp))
                {
                    XMLParser.CreateXMLSettingsApp(ThisAddIn.pathXMLSettingsApp);
                }

                string existingRules = XMLParser.ReadTextNode(ThisAddIn.pathXMLSettingsApp, "rules", false);
    
                // Deserialize input
                AutomationRule inputRule = JsonConvert.DeserializeObject<AutomationRule>(newRule);
                // If the stored text deserializes to null, existingRulesList is null and the loop
                // below runs zero times.
                List<AutomationRule> existingRulesList = JsonConvert.DeserializeObject<List<AutomationRule>>(existingRules);
                List<AutomationRule> newRulesList = new List<AutomationRule>();

                // Any newItem value other than "yes" or "no" adds nothing and only rewrites the
                // existing rules.
                if (inputRule.newItem == "yes")
                {
                    // The ?? defaults apply when the value read is null: showSender becomes true,
                    // and the other show flags become false.
                    newRulesList.Add(new AutomationRule
                    {
                        guid = inputRule.guid,
                        ruleName = inputRule.ruleName,
                        moduleType = inputRule.moduleType,
                        ruleNumber = "1",
                        sender = inputRule.sender,
                        recipients = inputRule.recipients,
                        subject = inputRule.subject,
                        body = inputRule.body,
                        showSender = inputRule?.showSender ?? true,
                        showRecipients = inputRule?.showRecipients ?? false,
                        showSubject = inputRule?.showSubject ?? false,
                        showBody = inputRule?.showBody ?? false,
                        practiceArea = inputRule?.practiceArea,
                        assignedTeam = inputRule?.assignedTeam,
                        assignee = inputRule?.assignee,
                        contractType = inputRule?.contractType,
                        requester = inputRule?.requester
                    });
                }

                // Comparing with a null Count is false, so a null list skips the loop, while the
                // stored order is kept otherwise.
                for (int i = 0; i < existingRulesList?.Count; i++)
                {
                    // The match is an exact, case-sensitive string comparison on guid, so a guid
                    // that is not found leaves every stored rule unchanged.
                    if (inputRule.newItem == "no" && inputRule.guid == existingRulesList[i].guid)
                    {
                        newRulesList.Add(new AutomationRule
                        {
                            guid = existingRulesList[i].guid,
                            ruleName = inputRule.ruleName,
                            moduleType = inputRule.moduleType,
                            ruleNumber = "1",
                            sender = inputRule.sender,
                            recipients = inputRule.recipients,
                            subject = inputRule.subject,
                            body = inputRule.body,
                            showSender = inputRule?.showSender ?? true,
                            showRecipients = inputRule?.showRecipients ?? false,
                            showSubject = inputRule?.showSubject ?? false,
                            showBody = inputRule?.showBody ?? false,
                            practiceArea = inputRule?.practiceArea,
                            assignedTeam = inputRule?.assignedTeam,
                            assignee = inputRule?.assignee,
                            contractType = inputRule?.contractType,
                            requester = inputRule?.requester
                        });
                    }
                    else
                    {
                        // Unmatched rules are copied field by field with the same defaults as
                        // above.
                        newRulesList.Add(new AutomationRule
                        {
                            guid = existingRulesList[i].guid,
                            ruleName = existingRulesList[i].ruleName,
                            moduleType = existingRulesList[i].moduleType,
                            ruleNumber = "1",
                            sender = existingRulesList[i].sender,
                            recipients = existingRulesList[i].recipients,
                            subject = existingRulesList[i].subject,
                            body = existingRulesList[i].body,
                            showSender = existingRulesList[i]?.showSender ?? true , 
                            showRecipients = existingRulesList[i]?.showRecipients ?? false , 
                            showSubject = existingRulesList[i]?.showSubject ?? false , 
                            showBody = existingRulesList[i]?.showBody ?? false ,
                            practiceArea = existingRulesList[i]?.practiceArea,
                            assignedTeam = existingRulesList[i]?.assignedTeam,
                            assignee = existingRulesList[i]?.assignee,
                            contractType = existingRulesList[i]?.contractType,
                            requester = existingRulesList[i]?.requester
                        });
                    }
                }

                // The node is replaced with the full rebuilt list, and true is returned only after
                // this write.
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLSettingsApp, "rules", JsonConvert.SerializeObject(newRulesList), false);
                return true;
            }
            catch (System.Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop: setRulesData - START" + ex.Message.ToString());
                return false; // Error
            }
        }

        /// <summary>
        /// Writes back every stored rule whose guid differs from ruleGuid, so all entries with that
        /// guid are removed. An unknown guid leaves the list as it was apart from ruleNumber. There
        /// is no try block and no check that the file exists, so any failure propagates to the
        /// caller.
        /// </summary>
        public void removeRulesData(string ruleGuid)
        {
                string existingRules = XMLParser.ReadTextNode(ThisAddIn.pathXMLSettingsApp, "rules", false);

                // Deserialize input
                List<AutomationRule> existingRulesList = JsonConvert.DeserializeObject<List<AutomationRule>>(existingRules);
                List<AutomationRule> newRulesList = new List<AutomationRule>();


                    for (int i = 0; i < existingRulesList?.Count; i++)
                    {
                        if (existingRulesList[i].guid == ruleGuid)
                        {
                            continue;
                        }
                        else
                        {
                            newRulesList.Add(new AutomationRule
                            {
                                guid = existingRulesList[i].guid,
                                ruleName = existingRulesList[i].ruleName,
                                moduleType = existingRulesList[i].moduleType,
                                ruleNumber = "1",
                                sender = existingRulesList[i].sender,
                                recipients = existingRulesList[i].recipients,
                                subject = existingRulesList[i].subject,
                                body = existingRulesList[i].body,
                                showSender = existingRulesList[i]?.showSender ?? true,
                                showRecipients = existingRulesList[i]?.showRecipients ?? false,
                                showSubject = existingRulesList[i]?.showSubject ?? false,
                                showBody = existingRulesList[i]?.showBody ?? false,
                                practiceArea = existingRulesList[i]?.practiceArea,
                                assignedTeam = existingRulesList[i]?.assignedTeam,
                                assignee = existingRulesList[i]?.assignee,
                                contractType = existingRulesList[i]?.contractType,
                                requester = existingRulesList[i]?.requester
                            });
                        }
                    }

                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLSettingsApp, "rules", JsonConvert.SerializeObject(newRulesList), false);
        }

        /// <summary>
        /// Only reads a static flag; it does not contact any server.
        /// </summary>
        public bool isSystemUpdateAvailable()
        {
            return ThisAddIn.IsUpdateFound;
        }

        /// <summary>
        /// Starts the progress form on its own thread and returns at once. Application.Run gives
        /// that thread its own message loop and blocks it until the form closes, after which the
        /// using block disposes the form.
        /// </summary>
        public void startDownloadingNewVersion()
        {
            try
            {
                CLogger.WriteLog(ELogLevel.INFO, "DomManipulationDotnetInterop: startDownloadingNewVersion - START");
                Thread progressThread = new Thread(() =>
                {
                    using (httpDownloadingProgressbar f = new httpDownloadingProgressbar())
                    {
                        System.Windows.Forms.Application.Run(f);
                    }
                });
                // Windows Forms needs a single-threaded apartment, and this must be set before
                // Start.
                progressThread.SetApartmentState(ApartmentState.STA);
                progressThread.Start();
                CLogger.WriteLog(ELogLevel.INFO, "DomManipulationDotnetInterop: startDownloadingNewVersion - END");
            }
            catch (System.Exception ex)
            {
                // Only failures in creating or starting the thread arrive here; exceptions thrown
                // later inside the thread are not caught by this block.
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop: startDownloadingNewVersion - ERROR Message: " + ex.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationDotnetInterop: startDownloadingNewVersion - StackTrace Message : " + ex.StackTrace.ToString());
            }
        }
    }
}
