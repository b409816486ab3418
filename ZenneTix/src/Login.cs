/*
 * Sends a channel login request and returns the server's response text. Fields from Macro and the
 * MAC address are logged as compact JSON, encoded into a query string, and posted with an empty
 * body.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

namespace ZenneTix
{
    class Login
    {
        internal static string Channel(string channel_param)
        {

            JObject info = new JObject()
            {
                {"channel_code", Macro.channel_code},
                {"game_code", Macro.game_code},
                {"pid", Macro.pid},
                {"extend", new JObject() { { "mac", Request.GetMacByNetworkInterface() } } },
                {"channel_param", channel_param}
            };

            // The inner pattern matches the literal text backslash-r-backslash-n, not actual line
            // breaks.
            Console.WriteLine(Regex.Replace(Regex.Replace(info.ToString(), " ", ""), @"\\r\\n", ""));

            var strData = "";

            Console.WriteLine("-----------------------");

            // Each top-level property becomes name=escaped-value&, leaving a trailing &. The
            // nested extend object renders as indented JSON, so its escaped form contains %0D%0A
            // and %20.
            foreach (JToken child in info.Children())
            {

                JProperty prop = child as JProperty;
                strData += prop.Name + "=" + Uri.EscapeDataString(prop.Value.ToString()) + "&";
            }

            // When encoded line breaks occur, all encoded spaces are also stripped from the whole
            // string, including spaces inside other values.
            if (strData.Contains("%0D%0A"))
            {
                strData = Regex.Replace(strData, "%0D%0A", "");
                strData = Regex.Replace(strData, "%20", "");
            }


            // Request.Post exceptions are not caught here.
            return Request.Post("https://api.channel-login.example/dy/channel/login?" + strData, "");
        }
    }

}
