/*
 * Builds telemetry event records about this machine and session and posts them as JSON to an
 * analytics endpoint. Send and UcLoginInfo each fill a JObject from Macro's shared static fields,
 * host details from Request and an address from ClientIpAddress, then pass it to DoSend. DoSend
 * wraps the record in a queue envelope and posts it. Failures raised as WebException are printed
 * to the console and not rethrown, so callers carry on whether or not the event was delivered.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace ZenneTix
{
    class Dssp
    {

        /// <summary>
        /// Picks one address string to report. A non-empty remote lookup response wins, then the
        /// first locally resolved address, then the second one or the fallback text.
        /// </summary>
        [Obsolete]

        static string ClientIpAddress()
        {
            var interNetIP = "";
            var otherIP = "";
            // Resolves addresses for the local host name. If the list is empty, indexing element 0
            // in the else branch throws IndexOutOfRangeException, which is not caught here.
            IPAddress[] addressList = Dns.GetHostByName(Dns.GetHostName()).AddressList;
            if (addressList.Length > 1)
            {
                interNetIP = addressList[0].ToString();
                otherIP = addressList[1].ToString();
            }
            else
            {
                interNetIP = addressList[0].ToString();
                otherIP = "没有可用的连接";
            }

            var remoteIp = "";
            try
            {
                // The remote service's response body is taken as the client address. Only
                // WebException is caught, and in that case remoteIp stays empty so a local address
                // is used instead.
                remoteIp = Request.Get("https://service.games-portal.example/api/host");
            }
            catch (WebException ex)
            {
                Console.WriteLine(ex.Message);
            }
            if (remoteIp != "") {
                return remoteIp;
            }else if (interNetIP.Length > 0)
            {
                return interNetIP;
            }

            return otherIP;

        }

        /// <summary>
        /// Records a launcher event under the given action_type. Launch.Run passes 15 after
        /// starting the game and 16 when the start fails.
        /// </summary>
        [Obsolete]
        internal static void Send(int action_type)
        {
            JObject info = new JObject();
            // Derives bitness from pointer size: 4 bytes gives 32, anything else 64. On a 64-bit
            // Windows process os becomes "Win32NT-64".
            int arc = 64;
            if (IntPtr.Size == 4)
            {
                arc = 32;
            }

            info["gid"] = Macro.gid;
            info["mac"] = Request.GetMacByNetworkInterface();
            info["pcname"] = Dns.GetHostName();
            info["bootid"] = Macro.bootid;
            info["os_type"] = 7;
            info["os"] = Environment.OSVersion.Platform.ToString() + "-" + arc;
            info["os_ver"] = Environment.OSVersion.Version?.ToString() ?? "";
            info["ua"] = "";
            info["client_ip"] = ClientIpAddress();
            info["pid"] = Macro.pid;
            info["qtd"] = "";
            info["business"] = "solretec";
            info["business_type"] = "";
            info["gamecode"] = Macro.game_code;
            info["action_mode"] = "1";
            info["action_type"] = action_type;
            info["action_source"] = 2;
            info["client_ver"] = "1.0.5";
            info["remark_ext"] = new JObject() { { "channel_code", Macro.channel_code } };
            // Whole seconds since the Unix epoch, from Request.GetTimestamp.
            info["send_time"] = Request.GetTimestamp();
            DoSend("solretec_initiator_event", info);
        }

        /// <summary>
        /// Sends a login event for uid to the "uc_login_info" queue. It uses the same host fields
        /// as Send plus fixed or empty device and page fields.
        /// </summary>
        [Obsolete]
        internal static void UcLoginInfo(string uid)
        {
            JObject info = new JObject();
            info["gid"] = Macro.gid;
            info["mac"] = Request.GetMacByNetworkInterface();
            info["pcname"] = Dns.GetHostName();
            info["bootid"] = Macro.bootid;
            info["os_type"] = 7;
            info["os_ver"] = Environment.OSVersion.Version?.ToString() ?? "";

            info["dev_id"] = "";
            info["dev_uuid"] = "";
            info["dev_type"] = 3;
            info["ua"] = "";
            info["client_ip"] = ClientIpAddress();
            info["uid"] = uid;
            info["pid"] = Macro.pid;
            info["qtd"] = "";
            info["business"] = "solretec";
            // Here business_type carries the game code, whereas Send leaves it empty.
            info["business_type"] = Macro.game_code;
            info["attr"] = "game";
            info["attr_value"] = Macro.game_code;
            info["attr_ext"] = "";
            info["action_type"] = 1;
            info["uid_type"] = 7;
            info["login_type"] = 1;
            info["show_url"] = "";
            info["refer_url"] = "";
            info["source_page"] = "solretec_pcbox";
            info["company_code"] = "";
            info["app_code"] = Macro.game_code;
            info["sdk_ver"] = "";
            info["send_time"] = Request.GetTimestamp();
            info["idfa"] = "";
            info["imei"] = "";
            info["oaid"] = "";
            info["nua"] = "";
            info["remark_ext"] = new JObject() { { "channel_code", Macro.channel_code } };
            DoSend("uc_login_info", info);
        }

        /// <summary>
        /// Wraps info as {"type":"object","para":[{"mq":mq,"data":[info]}]} and posts it
        /// synchronously.
        /// </summary>
        internal static void DoSend(string mq, JObject info)
        {
            var url = "http://dssp.analytics.example?opt=put&type=json";
            JObject sendData = new JObject() { };
            sendData["type"] = "object";
            JObject jo = new JObject() { };
            jo["mq"] = mq;
            JArray jParam = new JArray() { };
            jParam.Add(jo);
            sendData["para"] = jParam;
            JArray jData = new JArray() { };
            jData.Add(info);
            // jo is already in para when data is set; both are in place before sendData is
            // serialized below.
            jo["data"] = jData;
            try
            {
                // Prints the response body. Post raises WebException on HTTP errors or timeouts,
                // which is caught and printed.
                Console.WriteLine(Request.Post(url, sendData.ToString()));
            }
            catch (WebException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
