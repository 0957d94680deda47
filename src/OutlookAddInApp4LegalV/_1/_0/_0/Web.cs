/*
 * Sends requests from the add-in to a web server and returns the server's reply text. The upload
 * methods take every file in a folder, pair each with a MIME type found from its extension, parse
 * a query-style string into form fields, and hand both to HttpUploadHelper.Upload. The GET and
 * POST helpers send the static ThisAddIn.userKey as the X-api-key header and the fixed channel
 * "outlook". When sendRequestToPostData or sendRequestToGETtData reads a JSON reply whose error
 * code is "refresh_key_required", refreshToken fetches a new key, saves it to the XML file and to
 * ThisAddIn.userKey, and the same request is sent again. Most methods catch failures and return
 * the exception message in place of a reply, so callers get a string either way.
 */
using Krystalware.UploadHelper;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Stateless static helpers; the only shared state is ThisAddIn.userKey and the process-wide
    /// ServicePointManager.SecurityProtocol that several methods set to TLS 1.2.
    /// </summary>
    class Web
    {
        #region sentRequestToPostFormDataANDMultipleFiles

        /// <summary>
        /// Uploads only the files directly inside the folder, not those in subfolders. A missing
        /// folder makes Directory.GetFiles throw, and its message is returned as if it were the
        /// reply.
        /// </summary>
        public static string sentRequestToPostFormDataANDMultipleFiles(string urlApp4Legal, string pathAttachmentsFiles, string dataToPOST)
        {
            try
            {
                string[] filesLocationArray = Directory.GetFiles(pathAttachmentsFiles);
                return PostFormDataANDMultipleFilesProcedure(urlApp4Legal, filesLocationArray, dataToPOST);
                 
            }
            catch (Exception x)
            {
                return x.Message;
            }
        }

        #endregion

        #region sendRequestToPostFormDataAddEmailAsNote

        /// <summary>
        /// Same folder listing as the method above, but passed to
        /// PostFormDataANDAddEmailAsNoteProcedure, which sends true as the last argument to Upload.
        /// </summary>
        public static string sendRequestToPostFormDataAddEmailAsNote(string urlApp4Legal, string pathAttachmentsFiles, string dataToPOST)
        {
            try
            {               
                string[] filesLocationArray = Directory.GetFiles(pathAttachmentsFiles);
                return PostFormDataANDAddEmailAsNoteProcedure(urlApp4Legal, filesLocationArray, dataToPOST);

            }
            catch (Exception x)
            {
                return x.Message;
            }
        }

        #endregion

        #region PostANDAddEmailAsNote

        /// <summary>
        /// Builds one UploadFile per path, in the order given. An empty array still posts the form
        /// fields, with no files.
        /// </summary>
        public static string PostFormDataANDAddEmailAsNoteProcedure(string urlApp4Legal, string[] filesArray, string dataToPOST)
        {
            try
            {
                UploadFile[] files = new UploadFile[filesArray.Length];
                if (filesArray.Length > 0)
                {
                    for (int i = 0; i < filesArray.Length; i++)
                    {
                        FileInfo fileInfo = new FileInfo(filesArray[i]);
                        files[i] = new UploadFile(fileInfo.FullName, MIMEType.GetMIMETypeClass.GetMimeType(fileInfo.Extension));
                    }
                }
                NameValueCollection nvc = new NameValueCollection();

                // Each pair is split at its first '=', so a value may hold further '='. Callers
                // URL-encode the values, and name and value are URL-decoded here. For example,
                // "a=1&b=x%3dy%26z&c" gives a=1 and b=x=y&z; a part without '=' is dropped. A
                // repeated name keeps its last value.
                var elements = dataToPOST.Split('&');// split by '&' like item0=value0&item1=value1&item2=value2
                for (int index = 0; index < elements.Length; index++)
                {
                    var element = elements[index].Split(new[] { '=' }, 2);
                    if (element.Length == 2) //we have correct 1 name value pair
                    {//URL-decode and trim
                        nvc[HttpUtility.UrlDecode(element[0]).Trim()] = HttpUtility.UrlDecode(element[1]).Trim();
                    }
                }

                // The request carries the current ThisAddIn.userKey; unlike the plain GET and POST
                // helpers, this path does not look for "refresh_key_required" in the reply.
                return HttpUploadHelper.Upload(urlApp4Legal, files, nvc, ThisAddIn.userKey, true);
            }
            catch (Exception x)
            {
                return x.Message;
            }
        }

        #endregion

        #region PostFormDataANDMultipleFilesProcedure

        /// <summary>
        /// Matches PostFormDataANDAddEmailAsNoteProcedure step for step except for the last
        /// argument to Upload, false here and true there.
        /// </summary>
        public static string PostFormDataANDMultipleFilesProcedure(string urlApp4Legal, string[] filesArray, string dataToPOST)
        {
            try
            {
                UploadFile[] files = new UploadFile[filesArray.Length];
                for (int i = 0; i < filesArray.Length; i++)
                {
                    FileInfo fileInfo = new FileInfo(filesArray[i]);
                    files[i] = new UploadFile(fileInfo.FullName, MIMEType.GetMIMETypeClass.GetMimeType(fileInfo.Extension));
                }

                NameValueCollection nvc = new NameValueCollection();

                // This parsing matches PostFormDataANDAddEmailAsNoteProcedure: each pair is split
                // at its first '=', name and value are URL-decoded, and a later duplicate name
                // overwrites an earlier one.
                var elements = dataToPOST.Split('&');// split by '&' like item0=value0&item1=value1&item2=value2
                for (int index = 0; index < elements.Length; index++)
                {
                    var element = elements[index].Split(new[] { '=' }, 2);
                    if (element.Length == 2) //we have correct 1 name value pair
                    {//URL-decode and trim
                        nvc[HttpUtility.UrlDecode(element[0]).Trim()] = HttpUtility.UrlDecode(element[1]).Trim();
                    }
                }

                return HttpUploadHelper.Upload(urlApp4Legal, files, nvc, ThisAddIn.userKey, false);
            }
            catch (Exception x)
            {
                return x.Message;
            }
        }

        #endregion

        /// <summary>
        /// Unlike the other request helpers this has no try/catch, so a failed download throws to
        /// the caller, and it sends no X-api-key header.
        /// </summary>
        public static string getdata(string url)
        {
            string strResultStreamContent = string.Empty;

            using (WebClient client = new WebClient())
            {

                // SecurityProtocol is a process-wide setting, so this also applies to every later
                // request made by the add-in.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                client.Headers.Add("Content-Type", "application/json");//Change the content Type
                client.Headers.Add("x-api-channel", "outlook");//Change the x-api-channel
                client.Encoding = Encoding.UTF8;//Change the encoding

                // DownloadString issues a GET and decodes the body as UTF-8 because of the
                // Encoding set above.
                string parameter = client.DownloadString(url);//return the json data
                strResultStreamContent = Convert.ToString(parameter);
                 return strResultStreamContent;
            }

        }

        /// <summary>
        /// Posts dataToPost as a form-encoded body and returns the reply. If the reply asks for a
        /// key refresh and the refresh works, the call repeats itself and returns the retried
        /// reply.
        /// </summary>
        public static string sendRequestToPostData(string url, string dataToPost)
        {
            CLogger.WriteLog(ELogLevel.INFO, "web.cs - sendRequestToPostData: Start");
            string strResultStreamContent = string.Empty;

            try
            {
                CLogger.WriteLog(ELogLevel.INFO,"Web.cs - sendRequestToPostData - URL : " + url);
                // The body is sent as UTF-8 bytes, so ContentLength below must be the byte count,
                // not the string length; "é" is 1 char but 2 bytes.
                byte[] data = Encoding.UTF8.GetBytes(dataToPost);

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = "POST";
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                req.ContentType = "application/x-www-form-urlencoded";

                req.Headers["X-api-key"] = ThisAddIn.userKey;
                req.Headers["x-api-channel"] = "outlook";

                req.ContentLength = data.Length;

                using (var stream = req.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                // HttpWebRequest throws a WebException for 4xx and 5xx statuses, so such replies
                // end in the catch and are never checked for a key refresh.
                HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                if (response != null)
                {
                    string responseContent = "";
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        responseContent = reader.ReadToEnd();
                    }
                    CLogger.WriteLog(ELogLevel.INFO,"The server at ResponseUri :" + response.ResponseUri);
                    CLogger.WriteLog(ELogLevel.INFO,"returned StatusCode:" + response.StatusCode);
                    CLogger.WriteLog(ELogLevel.INFO,"With headers: ");
                    foreach (var headerKey in response.Headers.AllKeys)
                    {
                        CLogger.WriteLog(ELogLevel.INFO,headerKey + ": " + response.Headers[headerKey]);
                    }
                    CLogger.WriteLog(ELogLevel.INFO,"responseContent: " + responseContent);
                    strResultStreamContent = responseContent;
                    //Procedure to check refresh_key_required
                    bool isRefreshTokenExpired_result = isRefreshTokenExpired(strResultStreamContent);
                    // The refresh is tried only when error.code in the JSON body is exactly
                    // "refresh_key_required"; any other reply is returned as is.
                    if (isRefreshTokenExpired_result == true)
                    {
                        bool refreshTokenResult = refreshToken();
                        //sendRequestToPostData again
                        if (refreshTokenResult == true)
                        {
                            // The retry reads ThisAddIn.userKey afresh, which refreshToken has
                            // just replaced, so the new key goes in the header.
                            return sendRequestToPostData(url, dataToPost);
                        }
                    }

                }
            }
            catch (Exception x)
            {
                CLogger.WriteLog(ELogLevel.ERROR,"web.cs - sendRequestToPostData: ERROR Message: " + x.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR,"web.cs - sendRequestToPostData - StackTrace" + x.StackTrace.ToString());
                // The exception text becomes the return value, so callers must tell it apart from
                // a JSON reply themselves.
                strResultStreamContent = x.Message;
            }
            CLogger.WriteLog(ELogLevel.INFO,"web.cs - sendRequestToPostData: END");
            return strResultStreamContent;
        }

        /// <summary>
        /// Despite returning a Task, all work runs on the calling thread; the result is wrapped in
        /// an already finished Task. It does no key-refresh check.
        /// </summary>
        public static Task<string> sendRequestToPostDataSync(string url, string dataToPost)
        {
            string strResultStreamContent = string.Empty;

            try
            {
                byte[] data = Encoding.UTF8.GetBytes(dataToPost);

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";

                req.Headers["X-api-key"] = ThisAddIn.userKey;
                req.Headers["x-api-channel"] = "outlook";

                req.ContentLength = data.Length;

                using (var stream = req.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                WebResponse res = req.GetResponse();

                using (var resStream = res.GetResponseStream())
                {
                    StreamReader rdr = new StreamReader(resStream);
                    strResultStreamContent = rdr.ReadToEnd();
                }

            }
            catch (Exception x)
            {
                strResultStreamContent = x.Message;
            }
            // Task.FromResult gives a completed task, so awaiting it never waits.
            return Task.FromResult(strResultStreamContent);
        }

        /// <summary>
        /// GET version of sendRequestToPostData: same headers, same refresh-and-retry on
        /// "refresh_key_required", and a failed call returns the exception message.
        /// </summary>
        public static string sendRequestToGETtData(string url)
        {
            string strResultStreamContent = string.Empty;

            try
            {
                WebRequest req = WebRequest.Create(url);
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                req.ContentType = "application/x-www-form-urlencoded";

                req.Headers["X-api-key"] = ThisAddIn.userKey;
                req.Headers["x-api-channel"] = "outlook";

                // Disposing the response frees its connection for the next request to the
                // server, also when reading it fails.
                using (var response = req.GetResponse())
                using (StreamReader rdr = new StreamReader(response.GetResponseStream()))
                {
                    strResultStreamContent = rdr.ReadToEnd();
                }

                //Procedure to check refresh_key_required
                bool isRefreshTokenExpired_result = isRefreshTokenExpired(strResultStreamContent);
                if (isRefreshTokenExpired_result == true)
                {
                    bool refreshTokenResult = refreshToken();
                    //sendRequestToGETtData again
                    if (refreshTokenResult == true)
                    {
                        // Repeats the GET with the new key; if the refresh fails the first reply
                        // is returned unchanged.
                        return sendRequestToGETtData(url);
                    }
                }

            }
            catch (Exception x)
            {
                strResultStreamContent = x.Message;
            }
            return strResultStreamContent;
        }

       /// <summary>
       /// Runs synchronously like sendRequestToPostDataSync and skips both the key-refresh check
       /// and the TLS setting.
       /// </summary>
       public static Task<string> sendRequestToGETtDataSync(string url)
        {
            string strResultStreamContent = string.Empty;

            try
            {
                WebRequest req = WebRequest.Create(url);
                req.ContentType = "application/x-www-form-urlencoded";

                req.Headers["X-api-key"] = ThisAddIn.userKey;
                req.Headers["x-api-channel"] = "outlook";

                using (var response = req.GetResponse())
                using (StreamReader rdr = new StreamReader(response.GetResponseStream()))
                {
                    strResultStreamContent = rdr.ReadToEnd();
                }

            }
            catch (Exception x)
            {
                 strResultStreamContent = x.Message;
            }
            return Task.FromResult(strResultStreamContent);
        }

       /// <summary>
       /// Returns the text of the top-level "success" member; if that member is missing or not a
       /// JSON object the cast throws to the caller.
       /// </summary>
       public static string serializeJson(string json)
        {
            dynamic dynObj = JsonConvert.DeserializeObject(json);
            return ((JObject)dynObj.success).ToString();
        }

        /// <summary>
        /// Returns the text of the top-level "error" member, under the same rule: it must be a JSON
        /// object or the cast throws.
        /// </summary>
        public static string deserializeJson(string json)
        {
            dynamic dynObj = JsonConvert.DeserializeObject(json);
            return ((JObject)dynObj.error).ToString();
        }

        /// <summary>
        /// Tests FTP credentials by listing the directory at url; only a WebException yields false,
        /// so other failures, such as a non-ftp URL failing the cast, reach the caller.
        /// </summary>
        public static bool isValidConnection(string url, string user, string password)
        {
            try
            {
                FtpWebRequest ftpRequest;
                ftpRequest = (FtpWebRequest)FtpWebRequest.Create(url);
                ftpRequest.Method = WebRequestMethods.Ftp.ListDirectory;
                ftpRequest.Credentials = new NetworkCredential(user, password);
                FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                ftpResponse.Close();

                return true;
            }
            catch (WebException ex)
            {
                // Any WebException, such as bad credentials or an unreachable host, counts as an
                // invalid connection.
                return false;
            }
        }

        /// <summary>
        /// Returns true only for a JSON object whose error.code is "refresh_key_required". Non-JSON
        /// text, a reply without "error", or an "error" that is a plain string all throw inside the
        /// try and give false.
        /// </summary>
        public static bool isRefreshTokenExpired(string response)
        {
            bool isRefreshTokenExpired = false;

            try
            {
                CLogger.WriteLog(ELogLevel.INFO,"Web.cs - isRefreshTokenExpired - START");
                // An exception message passed in from a failed request is not JSON, so parsing
                // throws here and the result stays false.
                dynamic result = JObject.Parse(response);
                string error_result = result["error"]["code"];
                string error_message_result = result["error"]["msg"];
                if (error_result == "refresh_key_required")
                {
                    isRefreshTokenExpired = true;
                }

                CLogger.WriteLog(ELogLevel.INFO, Convert.ToString(result["error"]));
                CLogger.WriteLog(ELogLevel.INFO,"Web.cs - isRefreshTokenExpired - END");
            }
            catch (Exception x)
            {
                CLogger.WriteLog(ELogLevel.ERROR,"Web.cs - isRefreshTokenExpired - Error:" + x.Message);//Error if the JSON string is = success. We continue.
            }

            return isRefreshTokenExpired;
        }

        /// <summary>
        /// Asks the server for a new API key using the current one. On success it writes the key to
        /// ThisAddIn.pathXMLFile and to ThisAddIn.userKey and returns true; any failure returns
        /// false and leaves the key as it was.
        /// </summary>
        private static bool refreshToken()
        {
            bool refreshTokenResult = false;
            string strResultStreamContent = string.Empty;

            CLogger.WriteLog(ELogLevel.INFO,"Web cs - refreshToken - START");
            try
            {
                // The base URL comes from the App4LegalURL node of the config file, while the new
                // key is written to a different file, ThisAddIn.pathXMLFile.
                string url = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "App4LegalURL", false);
                string urlAndAction = url + "modules/api/users/refresh_api_key";

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(urlAndAction);
                req.Method = "POST";
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                req.ContentType = "application/x-www-form-urlencoded";

                req.Headers["X-api-key"] = ThisAddIn.userKey;
                req.Headers["x-api-channel"] = "outlook";
                // The POST has no body; its length is sent as 0.
                req.ContentLength = 0;

                // As with the other POSTs, an error status throws here, is logged in the catch,
                // and the method returns false.
                HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                if (response != null)
                {
                    string responseContent = "";
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        responseContent = reader.ReadToEnd();
                    }

                    CLogger.WriteLog(ELogLevel.INFO,"responseContent received, length: " + responseContent.Length);
                    strResultStreamContent = responseContent;

                    // Deserialization of json object
                    dynamic result = JObject.Parse(strResultStreamContent);
                    // Success is signalled by an "error" member equal to the empty string. A
                    // missing "error" gives null and takes the else branch; an object there throws
                    // on conversion and is caught.
                    string error = result["error"];
                    if (error == "")
                    {
                        dynamic success = result["success"]["data"];
                        string myNewKey = success["key"];
                        // The key is saved to the XML file first, so it outlasts the session; the
                        // in-memory key is set after that.
                        XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", myNewKey, false);
                        // The retrying caller reads this static field for its next X-api-key
                        // header, so it must be set before refreshTokenResult reports success.
                        ThisAddIn.userKey = myNewKey;
                        refreshTokenResult = true;
                    }
                    else
                    {
                        CLogger.WriteLog(ELogLevel.ERROR,"web.cs - refreshToken: ERROR API -responseContent : " + responseContent);
                    }

                }
            }
            catch (Exception x)
            {
                CLogger.WriteLog(ELogLevel.ERROR,"web.cs - refreshToken: ERROR Message: " + x.Message.ToString());
                CLogger.WriteLog(ELogLevel.ERROR,"web.cs - refreshToken - StackTrace" + x.StackTrace.ToString());
                strResultStreamContent = x.Message;
            }
            CLogger.WriteLog(ELogLevel.INFO,"web.cs - refreshToken: END");
            return refreshTokenResult;
        }


    }
}
