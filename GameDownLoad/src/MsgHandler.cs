/*
 * Reports device data and launch events, then starts the game client. The constructor reads
 * -key=value command-line arguments into the shared uid and the instance fields, then posts the
 * JSON from GetCPUInfo through ReportInfos. LaunchGame reports through ReportToServer, starts
 * publish.exe with the stored values, reports any failure and ends the process. Each network call
 * is synchronous with a 3000 ms timeout, so a report can block its caller.
 */
using NS_SolreTecApi;
using System;
using System.IO;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Timer = System.Timers.Timer;
namespace GameDownLoad
{
	internal class MsgHandler
	{
		/// <summary>
		/// Static, so one parsed uid is shared by every instance and by the static report methods;
		/// it stays empty until a constructor finds -uid.
		/// </summary>
		private static string uid = "";
        public static string TYPE_DEVICE_INFO = "device_information/";
        public static string TYPE_EXCEPTION = "downloader_exception/";
		private Timer aTimer;
		[DllImport("kernel32.dll")]
		public static extern int WinExec(string cmdLine, int cmdShow);
		private string token = "";
		public string pf = "";
		private string extend = "";
		public MsgHandler()
		{
			// Only arguments that split into exactly two parts are used: -uid=42 sets uid, but
			// -token=a=b gives three parts and is ignored. A repeated key keeps its last value.
			foreach (string arg in Environment.GetCommandLineArgs())
			{
				string[] pair = arg.Split('=');
				if (pair.Length == 2)
				{
					if (pair[0] == "-uid")
					{
						MsgHandler.uid = pair[1];
					}
					else if (pair[0] == "-token")
					{
						this.token = pair[1];
					}
					else if (pair[0] == "-pf")
					{
						this.pf = pair[1];
					}
					else if (pair[0] == "-extend")
					{
						this.extend = pair[1];
					}
				}
			}
			MsgHandler.ReportInfos(MsgHandler.TYPE_DEVICE_INFO, MsgHandler.GetCPUInfo());
			this.aTimer = new Timer(50.0);
			this.aTimer.AutoReset = true;
			this.aTimer.Enabled = true;
		}
		public static string GetCPUInfo()
		{
			try
			{
				string text = "{\"data\": [{\"openId\":\"" + MsgHandler.uid + "\",";
				text = text + "\"Memory\":\"" + DownLoadForm.GetSize(SystemUtil.GetPhysicalMemory()) + "\",";
				text = text + "\"DiskSize\":\"" + DownLoadForm.GetSize(SystemUtil.GetDiskSize()) + "\",";
				// Each processor instance adds its Name and AddressWidth, so a machine reporting
				// two instances repeats both keys.
				foreach (ManagementObject managementObject in new ManagementClass("Win32_Processor").GetInstances())
				{
					foreach (PropertyData propertyData in managementObject.Properties)
					{
						if (propertyData.Name.Equals("Name") || propertyData.Name.Equals("AddressWidth"))
						{
							text = text + "\"" + propertyData.Name + "\":\"" + managementObject[propertyData.Name]?.ToString() + "\",";
						}
					}
				}
				// Drops the comma after the last field, giving e.g. {"data":
				// [{"openId":"42","Memory":"…","DiskSize":"…","Name":"…","AddressWidth":"64"}]}.
				text = text.Remove(text.Length - 1, 1);
				text += "}]}";
				return text;
			}
			catch (Exception)
			{
			}
			// Any failure while querying yields an empty string, which the constructor still
			// posts.
			return "";
		}
		/// <summary>
		/// Some action types also send a different code through SolreTecApi: 9 sends 7 and 12 sends
		/// 6. Types 2, 4 and any unlisted value skip that call but still reach the HTTP endpoint.
		/// </summary>
		public void ReportToServer(int actionType)
		{
            SolreTecApi solreTecApi = new SolreTecApi(GameConfig.game_code, GameConfig.login_key, GameConfig.payurl_key, GameConfig.actor_key);

            switch (actionType)
			{
                // Action 1 sends code 4, 3 sends 5 and 5 sends 11 to SolreTecApi.
                case 1:
                    solreTecApi.Report(MsgHandler.uid, 4, pf);
                    break;
                case 3:
                    solreTecApi.Report(MsgHandler.uid, 5, pf);
                    break;
                case 5:
                    solreTecApi.Report(MsgHandler.uid, 11, pf);
                    break;
				case 12:
					solreTecApi.Report(MsgHandler.uid, 6, pf);
					break;
				case 9:
					solreTecApi.Report(MsgHandler.uid, 7, pf);
					break;
				case 2:
					break;
				case 4:
					break;
			}
			HttpWebRequest httpWebRequest = null;
			HttpWebResponse httpWebResponse = null;
			StreamReader streamReader = null;
			try
			{
                // The action type goes in the query string as login_type; the POST has no body and
                // uses HTTP 1.0.
                httpWebRequest = (WebRequest.Create("https://report.example/api/qqconvert?account="+Uri.EscapeDataString(uid)+"&ieme=0&login_type="+actionType.ToString()+"&player_id=0") as HttpWebRequest);

                httpWebRequest.ProtocolVersion = HttpVersion.Version10;
				httpWebRequest.Method = "POST";
				httpWebRequest.ContentType = "application/x-www-form-urlencoded";
				httpWebRequest.Timeout = 3000;
				// Only a WebException from GetResponse is caught; earlier failures reach the
				// caller after the finally block.
				try
				{
					httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				}
				catch (WebException ex)
				{
					Console.WriteLine(ex.Message);
				}
				if (httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.OK)
				{
					streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
					streamReader.ReadToEnd();
				}
			}
			finally
			{
				if (httpWebRequest != null)
				{
					httpWebRequest.Abort();
				}
				if (streamReader != null)
				{
					streamReader.Close();
					streamReader.Dispose();
				}
				if (httpWebResponse != null)
				{
					httpWebResponse.Close();
				}
			}
		}
		public static void ReportInfos(string apiType, string jsonData)
		{
			// Exception reports pass a bare fragment that is wrapped with the uid, so
			// "WinExec_Fail":"2" becomes {"openId":"42","WinExec_Fail":"2"}.
			if (apiType.Equals(MsgHandler.TYPE_EXCEPTION))
			{
				jsonData = "{\"openId\":\"" + MsgHandler.uid + "\"," + jsonData + "}";
			}
			HttpWebRequest httpWebRequest = null;
			HttpWebResponse httpWebResponse = null;
			StreamReader streamReader = null;
			try
			{
				// These process-wide settings are reapplied on each call and affect all later
				// requests.
				ServicePointManager.DefaultConnectionLimit = 500;
				ServicePointManager.Expect100Continue = false;
				httpWebRequest = (WebRequest.Create("http://stats.example:8001/api/" + apiType) as HttpWebRequest);
				httpWebRequest.Method = "POST";
				httpWebRequest.ContentType = "application/json";
				httpWebRequest.Timeout = 3000;
				byte[] bytes = Encoding.UTF8.GetBytes(jsonData);
				using (Stream requestStream = httpWebRequest.GetRequestStream())
				{
					requestStream.Write(bytes, 0, bytes.Length);
				}
				try
				{
					httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				}
				catch (WebException ex)
				{
					Console.WriteLine(ex.Message);
				}
				if (httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.OK)
				{
					streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
					streamReader.ReadToEnd();
				}
			}
			catch (WebException ex)
			{
				Console.WriteLine(ex.Message);
			}
			finally
			{
				if (httpWebRequest != null)
				{
					httpWebRequest.Abort();
				}
				if (streamReader != null)
				{
					streamReader.Close();
					streamReader.Dispose();
				}
				if (httpWebResponse != null)
				{
					httpWebResponse.Close();
				}
			}
		}
		public void LaunchGame()
		{
			this.ReportToServer(9);
			// The four values are joined into one quoted argument, e.g.
			// "uid=42,token=t,pf=p,extend=e".
			string arguments = "uid=" + MsgHandler.uid + ",token=" + this.token + ",pf=" + this.pf + ",extend=" + this.extend;
			string exeName;
			// A publish.exe under sg_tmp takes precedence over the one under sg.
			if (File.Exists(Application.StartupPath + "/sg_tmp/publish.exe"))
			{
				exeName = "\"" + Application.StartupPath + "/sg_tmp/publish.exe\" ";
			}
			else
			{
				exeName = "\"" + Application.StartupPath + "/sg/publish.exe\" ";
			}
			int result = MsgHandler.WinExec(exeName + "\"" + arguments + "\"", 1);
			string text = "";
			// WinExec returns a value above 31 on success; only codes 0 to 3 get a message, so
			// other codes report just the number.
			if (result < 32)
			{
				switch (result)
				{
				case 0:
					text = "系统内存或资源不够";
					break;
				case 1:
					text = "非法的exe程序";
					break;
				case 2:
					text = "文件未找到";
					break;
				case 3:
					text = "路径未找到";
					break;
				}
				// Action 11 is not in ReportToServer's switch, so it only reaches the HTTP
				// endpoint.
				this.ReportToServer(11);
				MsgHandler.ReportInfos(MsgHandler.TYPE_EXCEPTION, "\"WinExec_Fail\":\"" + result + text + "\"");
				if (MessageBox.Show("游戏启动失败：" + text, "", MessageBoxButtons.OK) == DialogResult.OK)
				{
					Environment.Exit(0);
				}
			}
			// The process exits whether or not the launch succeeded, so this method never returns.
			Environment.Exit(0);
		}
    }
}
