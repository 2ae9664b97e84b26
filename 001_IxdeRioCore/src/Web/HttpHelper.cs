/*
 * Sends a GET or POST to a URL, with optional basic network credentials, and returns the whole
 * response body as a string. POST sends no request body.
 */
using System.IO;
using System.Net;

namespace IxdeRio.Core.Web
{
	public static class HttpHelper
    {
        public static string Post(string url, string userName = null, string password = null)
        {
            return PerformRequest("POST", url, userName, password);
        }

        public static string Get(string url, string userName = null, string password = null)
        {
            return PerformRequest("GET", url, userName, password);
        }

        private static string PerformRequest(string method, string url, string userName = null, string password = null)
        {
            string responseString = null;

            // Create request and set method type
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;

            // if userName and password aren't null then set credentials for the request
            if (userName != null && password != null)
            {
                // Credentials are attached only when both the name and the password are non-null.
                request.Credentials = new NetworkCredential(userName, password);
            }

            // Perform the request
            WebResponse response = request.GetResponse();
            // GetResponse throws WebException for error statuses, so this line runs only for a
            // successful response.
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                responseString = reader.ReadToEnd();
            }
            
            return responseString;
        }
    }
}
