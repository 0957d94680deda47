/*
 * Takes login data sent from the React login screen as a dynamic object, writes its URL, key,
 * credentials, instance type and user ID into the add-in's XML files, and mirrors the user ID and
 * key into static fields on ThisAddIn. The profile image is saved only when one is supplied. A
 * second, independent step then fetches the update URL and stores it in the config file.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public partial class DomManipulationDotnetInterop
    {

        public static void setLoginDataForBackEnd(dynamic obj)
        {
            CLogger.WriteLog(ELogLevel.INFO, "START:: setLoginDataForBackEnd - set Login Data From Reactjs Login screen ");

            try
            {
                //Login data are storing data in config file  = config.xml file (user email, user token)
                string userId = obj.data.userId;
                String username = obj.data.username;
                String key = obj.data.key;
                string token = obj.data.token;
                // A missing password becomes an empty string, so the Password node gets an empty
                // value instead of null.
                String password = (string)obj.data?.password ?? "";
                string instanceType = obj.data.instanceType;
                String Url = obj.data.url;


                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", Url, false);
                // When no key is sent, the token is stored as the access key; the in-memory key below uses the
                // same fallback so memory and file agree.
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", key ?? token, false);
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Email", username, true);
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "Password", password, true);
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLCredentals, "InstanceType", instanceType, false);

                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID", userId, false);

                // These in-memory values are set only after every file write above has returned.
                ThisAddIn.userId = userId;
                ThisAddIn.userKey = key ?? token;

                // Set only when every preceding write succeeds; if any write throws, the catch
                // skips this and Stat keeps its earlier value.
                ThisAddIn.Stat = true;

                if (obj?.data?.profilePicture != null)
                {
                    String userImageLink = obj.data.profilePicture.content.data;
                    String imageType = obj.data.profilePicture.type;
                    saveProfileImage(userImageLink, imageType);
                }

                CLogger.WriteLog(ELogLevel.INFO, "END Logging from From Reactjs Login screen - setLoginDataForBackEnd ");

            }
            catch (Exception ex)
            {
                // The exception is only logged, so the caller gets no signal that the login data
                // failed to save.
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR: setLoginDataForBackEnd -  error while Receiving Data Reactjs Login screen - ERROR: " + ex.Message.ToString());
            }

            // Kept in its own try block so the update URL is fetched even when saving the login
            // data failed.
            try
            {
                //get Global url to backend 
                CLogger.WriteLog(ELogLevel.INFO, "START:: setLoginDataForBackEnd - GetHttpUrl ");
                string HttpUpdateUrl = Helpers.GetHttpUrl();
                XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "OTAUpdateUrl", HttpUpdateUrl, false);
                CLogger.WriteLog(ELogLevel.INFO, "END:: setLoginDataForBackEnd - GetHttpUrl ");

            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "ERROR::   HttpUpdateUrl - HttpUpdateUrl:  " + ex.Message.ToString());
            }


        }

    }
}
