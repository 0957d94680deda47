/*
 * Reads and edits activity records that are stored as JSON text in a mail item's "OTACases" user
 * property, and writes user settings into the add-in's XML files through XMLParser.ChangeXmlNode.
 * The activity methods pick their mail through GetMailItemToBeUsed, the open-item field on
 * ManagementRibbon, or an item passed in. A non-empty property is resolved into text, returned,
 * and cached in the shared RecentEmailActivities field. The delete methods rewrite the property
 * and save the mail. Every method catches its own exceptions and logs them, so callers get null,
 * "Error", or nothing instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Microsoft.Office.Interop.Outlook;
using System.IO;
using System.Diagnostics;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using System.Threading;
using Microsoft.CSharp.RuntimeBinder;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public partial class DomManipulationDotnetInterop
    {
        /// <summary>
        /// Reads the new key from obj.data.key, writes it to the XML file at ThisAddIn.pathXMLFile,
        /// and then updates ThisAddIn.userKey; any failure, including a failed dynamic lookup on
        /// obj, is only logged and never reaches the caller.
        /// </summary>
        public static void setNewUserApiKey(dynamic obj)
        {
            CLogger.WriteLog(ELogLevel.INFO, "DomManipulationInterop - setNewUserApiKey - START :  ");
            try
            {


                // The dynamic member lookup and its conversion to string both run at run time, so
                // a missing or incompatible member throws here, before either store is touched.
                string userKey = obj.data.key;


                // The file is written before the static field, so if this write throws,
                // ThisAddIn.userKey keeps its old value.
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", userKey, false);
                //Reloading key in system variable
                ThisAddIn.userKey = userKey;
                FileUtility.exportLogFile("INFO", "DomManipulationInterop - setNewUserApiKey - END :  ");
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR: DomManipulationInterop -  setNewUserApiKey - ERROR: " + e.Message);
                FileUtility.exportLogFile("ERROR", "DomManipulationInterop -  setNewUserApiKey - Error" + e.Message + e.StackTrace);
                CLogger.WriteLog(ELogLevel.ERROR, "OBject returned:  " + obj.ToString());
            }
        }
        /// <summary>
        /// Decodes a Base64 image and writes it to aui/images/ProfileImage.&lt;format&gt; under
        /// ThisAddIn.WebResourcePath, then records the format in the config file; with format "png"
        /// the file is .../aui/images/ProfileImage.png, and each call replaces the previous image
        /// with that extension.
        /// </summary>
        private static void saveProfileImage(string ImageString, string Imageformat)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  saveProfileImage - START:: ");
            try
            {
                byte[] imageBytes;

                string path;

                int BufferSize = 480;
                int MaxBufferSize = 65499;
                //the image format becomes part of the file name, so it must not carry path characters
                if (!string.IsNullOrEmpty(Imageformat) && Imageformat.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    // Because this throw is inside the try, the catch below only logs it, and the
                    // caller sees a normal return; a format such as "../x" is rejected here
                    // because it contains '/', while an empty format passes and gives the name
                    // "ProfileImage.".
                    throw new System.ArgumentException("Invalid image format: " + Imageformat);
                }

                //convert Base64 string to image and save in specific path
                path = ThisAddIn.WebResourcePath + @"/aui/images/ProfileImage." + Imageformat;

                // Windows file APIs accept both separators, so turning every backslash into '/'
                // keeps one style in the path without changing the target.
                path = path.Replace("\\", "/");


                // Decoding runs before the file is opened, so an invalid Base64 string throws a
                // FormatException and leaves any existing image file untouched.
                imageBytes = Convert.FromBase64String(ImageString);
                // FileMode.Create truncates an existing file of the same name, and the using block
                // closes the stream even if Write throws.
                using (var imageFile = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    imageFile.Write(imageBytes, 0, imageBytes.Length);
                }

                // The format reaches the config file only after the image has been written, so a
                // failed write leaves the old format recorded.
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "ImageFormat", Imageformat, false);
                FileUtility.exportLogFile("INFO", "Dom Manipulatiom Interop -  saveProfileImage- Image string:" + ImageString);
                CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  saveProfileImage - END:: ");

            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "DomManipulationInterop - saveProfileImage - Error:" + e.Message);
                FileUtility.exportLogFile("ERROR", "DomManipulationInterop - saveProfileImage - Error: " + e.Message + e.StackTrace);
            }
        }
        /// <summary>
        /// Returns the resolved activities of the mail picked by emailType and caches them in
        /// RecentEmailActivities. The result stays null when there is no mail, the property is "",
        /// or an error occurs.
        /// </summary>
        public string getActivities(string emailType = null)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  getActivities- START");
            string mailItemdata = null;
            try
            {
                Microsoft.Office.Interop.Outlook.MailItem mailItem = GetMailItemToBeUsed(emailType);

                if (mailItem != null)
                {
                    if (mailItem != null)
                    {
                        // Only a non-empty stored value reaches the resolver; with "" both the
                        // return value and RecentEmailActivities stay as they were.
                        string mailactivitydata = Helpers.GetUserProperty(mailItem, "OTACases");
                        if (!mailactivitydata.Equals(""))
                        {
                            // The cache is assigned only after the resolver returns, so if the
                            // resolver throws, RecentEmailActivities still holds the previous
                            // mail's activities.
                            mailItemdata = ResolveOldActivitySaved(mailactivitydata);
                            RecentEmailActivities = mailItemdata;
                        }
                    }
                }

                CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  getActivities- END");
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  getActivities  Error:: " + e.Message);
            }
            return mailItemdata;
        }
        /// <summary>
        /// Same lookup as getActivities, but it resolves through LatestResolveOldActivitySaved. It
        /// still overwrites RecentEmailActivities.
        /// </summary>
        public string getLatestActivity(string emailType = null)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  getLatestActivity- START");
            string mailItemdata = null;
            try
            {
                Microsoft.Office.Interop.Outlook.MailItem mailItem = GetMailItemToBeUsed(emailType);

                if (mailItem != null)
                {
                    if (mailItem != null)
                    {
                        string mailactivitydata = Helpers.GetUserProperty(mailItem, "OTACases");
                        // Same empty-value test as getActivities, so a property cleared by
                        // deleteAllActivities makes this return null.
                        if (!mailactivitydata.Equals(""))
                        {
                            mailItemdata = LatestResolveOldActivitySaved(mailactivitydata);
                            RecentEmailActivities = mailItemdata;
                        }
                    }
                }

                CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  getLatestActivity- END");
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  getLatestActivity  Error:: " + e.Message);
            }
            return mailItemdata;
        }
        /// <summary>
        /// Works on a mail item supplied by the caller and skips GetMailItemToBeUsed; otherwise it
        /// follows the same path as the emailType overload, including the write to
        /// RecentEmailActivities.
        /// </summary>
        public string getActivities(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  getActivities- START");
            string mailItemdata = null;
            dynamic mailItemData = new System.Dynamic.ExpandoObject();
            List<EmailAttachmentClass> attachmentList = new List<EmailAttachmentClass>();
            try
            {
                if (mailItem != null)
                {
                    if (mailItem != null)
                    {
                        string mailactivitydata = Helpers.GetUserProperty(mailItem, "OTACases");
                        if (!mailactivitydata.Equals(""))
                        {
                            mailItemdata = ResolveOldActivitySaved(mailactivitydata);
                            RecentEmailActivities = mailItemdata;
                        }
                    }
                }
                CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  getActivities- END");
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  getActivities  Error:: " + e.Message);
            }
            return mailItemdata;
        }

        /// <summary>
        /// The theme string is stored without any check under the "outlookTheme" node of the config
        /// file; a failed write is logged and not reported to the caller.
        /// </summary>
        public void setOutlookTheme(string theme)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  setOutlookTheme - START::");
            try
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "outlookTheme", theme, false);
                CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  setOutlookTheme - END::");
                FileUtility.exportLogFile("INFO", "Dom Manipulatiom Interop -  setOutlookTheme");
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  setOutlookTheme - Error:: " + e.Message.ToString());
                FileUtility.exportLogFile("ERROR", "Dom Manipulatiom Interop -  setOutlookTheme - Error: " + e.Message + e.StackTrace);
            }
        }
        /// <summary>
        /// Stores the version in the config file, and for the exact value "R2000" also clears the
        /// stored theme in the static field, in the config file's "themeObj" node, and in
        /// themeData.Theme.
        /// </summary>
        public void setThemeVersion(string themeVersion)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom manipulation Dotnet Interop -  SetThemeVersion - START:");
            try
            {
                //Resetting ThemeVersion in Config.xml

                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "themeVersion", themeVersion, false);

                // The comparison is ordinal and case-sensitive, so "r2000" clears nothing; a null
                // themeVersion throws here after the version write, and the catch logs it with no
                // theme cleared.
                if (themeVersion.Equals("R2000"))
                {
                    //Resetting theme in file system -- if it is R2000
                    ThisAddIn.themeObj = "";
                    XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "themeObj", "", false);

                    //Resetting theme in session storage -- if it is R2000
                    themeData.Theme["version"] = null;
                    // Both the "version" and "data" entries are set to null rather than removed,
                    // so the keys stay in themeData.Theme.
                    themeData.Theme["data"] = null;

                }
                CLogger.WriteLog(ELogLevel.INFO, "Dom manipulation Dotnet Interop -  SetThemeVersion - END");
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  SetThemeVersion - ERROR: " + e.Message.ToString());
                FileUtility.exportLogFile("ERROR", "Dom manipulation Dotnet Interop -  SetThemeVersion - ERROR: " + e.Message + e.StackTrace);
            }
        }
        //Helps in setting the theme from View Settings Modal
        public void setThemeObject(string themeObj)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom manipulation Dotnet Interop -  SetThemeObject - START:");
            try
            {
                //Resetting theme in config.xml file
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "themeObj", themeObj, false);

                CLogger.WriteLog(ELogLevel.INFO, "Dom manipulation Dotnet Interop -  SetThemeObject - END");
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  SetThemeObject - ERROR: " + e.Message.ToString());
                FileUtility.exportLogFile("ERROR", "Dom manipulation Dotnet Interop -  SetThemeObject - ERROR: " + e.Message + e.StackTrace);
            }
        }
        //To save the time of Timer
        public void setSavedTimer(string savedTimer)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom manipulation Dotnet Interop -  SetSavedTimer - START:");
            try
            {
                //Saving timer in config.xml file
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "saved-timer", savedTimer, false);

                CLogger.WriteLog(ELogLevel.INFO, "Dom manipulation Dotnet Interop -  SetSavedTimer - END");
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  SetSavedTimer - ERROR: " + e.Message.ToString());
                FileUtility.exportLogFile("ERROR", "Dom manipulation Dotnet Interop -  SetSavedTimer - ERROR: " + e.Message + e.StackTrace);
            }
        }



        /// <summary>
        /// Same path as the MailItem overload of getActivities, but it resolves through
        /// LatestResolveOldActivitySaved; it also overwrites RecentEmailActivities.
        /// </summary>
        public string getLasetActivityForDocs(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  getActivities- START");
            string mailItemdata = null;
            dynamic mailItemData = new System.Dynamic.ExpandoObject();
            List<EmailAttachmentClass> attachmentList = new List<EmailAttachmentClass>();
            try
            {
                if (mailItem != null)
                {
                    if (mailItem != null)
                    {
                        string mailactivitydata = Helpers.GetUserProperty(mailItem, "OTACases");
                        if (!mailactivitydata.Equals(""))
                        {
                            mailItemdata = LatestResolveOldActivitySaved(mailactivitydata);
                            RecentEmailActivities = mailItemdata;
                        }
                    }
                }
                CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  getActivities- END");
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  getActivities  Error:: " + e.Message);
            }
            return mailItemdata;
        }
        /// <summary>
        /// Reads the open-mail field on ManagementRibbon directly instead of going through
        /// GetMailItemToBeUsed("open").
        /// </summary>
        public string getActivitiesFromOpenEmail()
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  getActivitiesFromOpenEmail- START");
            string mailItemdata = null;
            dynamic mailItemData = new System.Dynamic.ExpandoObject();
            List<EmailAttachmentClass> attachmentList = new List<EmailAttachmentClass>();
            try
            {
                object mail = ManagementRibbon.openMailItemInSingleThread;
                // The is test is false for null as well as for any non-mail object, so both cases
                // return null without reading a property.
                if (mail is Microsoft.Office.Interop.Outlook.MailItem)
                {
                    var mailitem = mail as Microsoft.Office.Interop.Outlook.MailItem;

                    string mailactivitydata = Helpers.GetUserProperty(mailitem, "OTACases");
                    if (!mailactivitydata.Equals(""))
                    {
                        mailItemdata = ResolveOldActivitySaved(mailactivitydata);
                        RecentEmailActivities = mailItemdata;
                    }
                }


                CLogger.WriteLog(ELogLevel.INFO, "Dom Manipulatiom Interop -  getActivitiesFromOpenEmail- END");
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom Manipulatiom Interop -  getActivitiesFromOpenEmail  Error:: " + e.Message);
            }
            return mailItemdata;
        }

        /// <summary>
        /// Both version getters return ThisAddIn's static fields as they are, with no logging or
        /// error handling.
        /// </summary>
        public string getAppVersion()
        {
            return ThisAddIn.version;
        }

        public string getAppNewVersion()
        {
            return ThisAddIn.newVersion;
        }
        /// <summary>
        /// Removes activities from the "OTACases" text and saves the mail. For example, the stored
        /// text {"guid":"a"},{"guid":"b"} is wrapped in brackets and parsed; deleting "a"
        /// serializes as [{"guid":"b"}], and stripping the brackets stores {"guid":"b"}, which
        /// keeps the bracket-free form that the next read expects.
        /// </summary>
        public string deleteActivity(string activityId, string emailType = null)
        {
            UserProperties userProperties = null;
            try
            {
                Microsoft.Office.Interop.Outlook.MailItem mailItem = GetMailItemToBeUsed(emailType);


                if (mailItem != null)
                {
                    userProperties = mailItem.UserProperties;

                    Microsoft.Office.Interop.Outlook.UserProperty oldNoteProperty = userProperties.Find("OTACases");

                    // The list is rebuilt from the activities stored on this mail. If the mail has
                    // none, reading the property throws, and the catch returns "Error" with nothing
                    // saved.
                    List<MailItemApp4LegalData> storedActivities = JsonConvert.DeserializeObject<List<MailItemApp4LegalData>>("[" + oldNoteProperty.Value + "]");
                    // Every entry whose guid equals activityId is dropped, so duplicates go
                    // together. An unknown id leaves the list unchanged, but it is still written
                    // back.
                    List<MailItemApp4LegalData> allOtherActivities = storedActivities.Where(note => note.guid != activityId).ToList();
                    MailItemApp4LegalData[] activityArray = allOtherActivities.ToArray();
                    string json = JsonConvert.SerializeObject(activityArray);
                    string firstChar = json[0].ToString();
                    string lastChar = json[json.Length - 1].ToString();

                    //removing new added boxbrackets after serializing the activity object
                    json = json.Remove(0, 1);
                    // When the list is empty, the serialized "[]" becomes "", so the property is
                    // left empty and later reads return null.
                    json = json.Remove(json.Length - 1, 1);

                    //creating a notes object and assigning with serialized data
                    Microsoft.Office.Interop.Outlook.UserProperty OldNoteProperty = userProperties.Find("OTACases");
                    // Calling Add with AddToFolderFields set to false keeps the property on this
                    // item only and not in the folder's fields.
                    UserProperty NoteProperty = userProperties.Add("OTACases", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, 1);

                    if (NoteProperty != null)
                    {
                        // The mail icon is cleared only when no activity is left.
                        if (allOtherActivities.Count == 0)
                        {
                            Helpers.removeOTJMailIcon(mailItem);
                        }

                        NoteProperty.Value = json;

                        // Without Save the new value would stay on the in-memory item and would
                        // not be stored with the mail.
                        mailItem.Save();
                    }
                }


                // "success" is also returned when no mail item was chosen, for example with
                // emailType "multi", so this result does not show that anything was deleted.
                return "success";
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  deleteActivity - Error: " + e.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop  -  deleteActivity - Error: " + e.StackTrace.ToString());
                return "Error";
            }
            finally
            {
                // The finally block runs on the success path and on the error path, releasing the
                // UserProperties COM wrapper once it has been fetched.
                if (userProperties != null) if (Marshal.IsComObject(userProperties)) Marshal.ReleaseComObject(userProperties);
            }
        }

        /// <summary>
        /// Clears every activity on the chosen mail by setting "OTACases" to "" and removing the
        /// mail icon; unlike deleteActivity it never reads the stored value, so a mail without
        /// activities still gets an empty property and a save.
        /// </summary>
        public string deleteAllActivities(string emailType = null)
        {
            CLogger.WriteLog(ELogLevel.INFO, "Dom manipulation Dotnet Interop -  deleteAllActivities - START: ");
            UserProperties userProperties = null;
            try
            {
                Microsoft.Office.Interop.Outlook.MailItem mailItem = GetMailItemToBeUsed(emailType);
                if (mailItem != null)
                {
                    userProperties = mailItem.UserProperties;
                    Microsoft.Office.Interop.Outlook.UserProperty oldNoteProperty = userProperties.Find("OTACases");
                    Microsoft.Office.Interop.Outlook.UserProperty noteProperty = userProperties.Find("OTACases");

                    Microsoft.Office.Interop.Outlook.UserProperty clearedNoteProperty = userProperties.Add("OTACases", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, 1);
                    if (clearedNoteProperty != null)
                    {
                        Helpers.removeOTJMailIcon(mailItem);

                        // An empty string is the value that the getters treat as "no activities",
                        // so they return null after this.
                        clearedNoteProperty.Value = "";

                        mailItem.Save();
                    }

                }

                return "success";
            }
            catch (System.Exception e)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop -  deleteAllActivities - Error: " + e.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR, "Dom manipulation Dotnet Interop  -  deleteAllActivities - Error: " + e.StackTrace.ToString());
                return "Error";
            }
            finally
            {
                if (userProperties != null) if (Marshal.IsComObject(userProperties)) Marshal.ReleaseComObject(userProperties);
            }
        }

        /// <summary>
        /// Chooses the mail item that activity calls work on. A null, empty or any value other than
        /// "open" and "multi" takes the explorer selection; "multi" gives null. "open" takes the
        /// item held by ManagementRibbon.openMailItemInSingleThread. The result is null when
        /// nothing fits, and callers treat null as "nothing to do".
        /// </summary>
        private static Microsoft.Office.Interop.Outlook.MailItem GetMailItemToBeUsed(string emailType = null)
        {
            Microsoft.Office.Interop.Outlook.MailItem mailItem = null;
            // "open" is the only value that reaches the final else; for example "inbox" falls into
            // this first branch, and "multi" is handled by the next one.
            if (string.IsNullOrEmpty(emailType) || (!string.IsNullOrEmpty(emailType) && emailType != "open" && emailType != "multi"))
            {
                Microsoft.Office.Interop.Outlook.Explorer activeExplorer = Globals.ThisAddIn.Application.ActiveExplorer();
                Microsoft.Office.Interop.Outlook.MAPIFolder currentfolder = Globals.ThisAddIn.Application.ActiveExplorer()?.CurrentFolder;
                // Only a selection of exactly one item can produce a result; selecting two mails,
                // or a single item that is not a MailItem such as a meeting request, gives null.
                if (activeExplorer != null && activeExplorer.Selection != null && activeExplorer.Selection.Count > 0)
                {
                    if (activeExplorer.Selection.Count == 1)
                    {
                        // Explorer.Selection is a 1-based COM collection, so index 1 is the single
                        // selected item.
                        Object selectedItem = activeExplorer.Selection[1];
                        if (selectedItem is Microsoft.Office.Interop.Outlook.MailItem)
                        {
                            mailItem = selectedItem as Microsoft.Office.Interop.Outlook.MailItem;
                        }
                    }
                }

            }
            else if (emailType == "multi")
            {
                mailItem = null;
            }
            else
            {
                // Unlike getActivitiesFromOpenEmail, this branch performs no type check and
                // returns the field as it is, including null.
                mailItem = ManagementRibbon.openMailItemInSingleThread;
            }
            return mailItem;
        }
    }
}
