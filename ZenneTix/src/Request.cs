/*
 * Provides host and HTTP helpers: a MAC lookup, Unix-time seconds, and synchronous POST and GET
 * calls returning the response body as UTF-8 text. Network failures surface to callers as
 * exceptions.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Net.NetworkInformation;

namespace ZenneTix
{
    class Request
    {
        /// <summary>
        /// Returns the first non-loopback interface that is up, formatted by BitConverter as
        /// dash-separated hex such as "00-1A-2B-3C-4D-5E". An interface with no physical address
        /// gives an empty string. No match or any exception gives the colon-separated constant.
        /// </summary>
        public static string GetMacByNetworkInterface()
        {
            try
            {
                NetworkInterface[] fNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                for (int i = 0; i < fNetworkInterfaces.Length; i++)
                {
                    if (fNetworkInterfaces[i].NetworkInterfaceType == NetworkInterfaceType.Loopback || fNetworkInterfaces[i].OperationalStatus != OperationalStatus.Up) continue;
                    return BitConverter.ToString(fNetworkInterfaces[i].GetPhysicalAddress().GetAddressBytes());
                }
            }
            catch (Exception)
            {

            }
            return "00:00:00:00:00:00";

        }

        public static long GetTimestamp()
        {
            // Local time is converted to UTC before subtracting the epoch; fractional seconds are
            // truncated.
            TimeSpan ts = DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1);
            return (long)ts.TotalSeconds;
        }

        /// <summary>
        /// Sends postData as UTF-8 with a JSON content type and an 8-second timeout. An empty
        /// postData gives ContentLength 0. A non-success status makes GetResponse throw
        /// WebException.
        /// </summary>
        internal static string Post(string url, string postData)
        {
            var result = "";
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = "POST";
            httpWebRequest.Timeout = 8000;
            httpWebRequest.ContentType = "application/json";

            var bytes = Encoding.UTF8.GetBytes(postData);
            httpWebRequest.ContentLength = bytes.Length;
            using (var writeStream = httpWebRequest.GetRequestStream())
            {
                writeStream.Write(bytes, 0, bytes.Length);
                writeStream.Close();
            }

            using (var responseStream = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream(), Encoding.UTF8))
            {
                result = responseStream.ReadToEnd();
            }
            return result;

        }

        /// <summary>
        /// Sets a fixed Referer header and no explicit timeout, so the default applies.
        /// </summary>
        internal static string Get(string url)
        {
            var result = "";
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = "GET";
            httpWebRequest.Referer = "https://www.games-portal.example/";
            using (var responseStream = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream(), Encoding.UTF8))
            {
                result = responseStream.ReadToEnd();
            }
            return result;
        }
    }
}
