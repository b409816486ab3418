/*
 * Checks the installed game's version against the server's version file and, when they differ,
 * downloads and unpacks the game before launching it. When the form is first shown, the server's
 * JSON is fetched and its version is compared with appVersion in sg/publish.json; on a match the
 * game is launched at once. Otherwise the zip is downloaded asynchronously to the startup folder
 * while the progress bar and label update. The completion handler extracts the zip into sg/,
 * deletes it, then reports and launches. zipPath links the two steps, and any failure reports the
 * exception and ends the process.
 */
using Ionic.Zip;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
namespace GameDownLoad
{
	/// <summary>
	/// Checks the game's version against the server's version file, downloads and unpacks the game
	/// into sg/ when it is out of date, then launches it.
	/// </summary>
	public class DownLoadForm : Form
	{
		private ProgressBar progressBar;
		private Label label;
		private MsgHandler msgHandler;
		private string zipPath;
		public DownLoadForm()
		{
			this.InitializeComponent();
		}
		private void InitializeComponent()
		{
			this.progressBar = new ProgressBar();
			this.label = new Label();
			this.SuspendLayout();
			this.progressBar.Location = new Point(12, 12);
			this.progressBar.Size = new Size(360, 23);
			this.label.Location = new Point(12, 44);
			this.label.Size = new Size(360, 20);
			this.label.Text = "正在检查版本";
			this.ClientSize = new Size(384, 76);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.label);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "GameDownLoad";
			this.Shown += new EventHandler(this.DownLoadForm_Shown);
			this.ResumeLayout(false);
		}
		public static string GetSize(long size)
		{
			string[] units = new string[] { "B", "KB", "MB", "GB" };
			double num = size;
			int i = 0;
			// The loop stops at GB, so 1536 gives 1.50KB and 2 TiB gives 2048.00GB.
			while (num >= 1024 && i < units.Length - 1)
			{
				num /= 1024;
				i++;
			}
			return num.ToString("0.00") + units[i];
		}
		private void DownLoadForm_Shown(object sender, EventArgs e)
		{
			this.msgHandler = new MsgHandler();
			this.msgHandler.ReportToServer(1);
			try
			{
				WebClient webClient = new WebClient();
				MD5Json md5Json = JsonConvert.DeserializeObject<MD5Json>(webClient.DownloadString(GameConfig.md5_url));
				string publishPath = Application.StartupPath + "/sg/publish.json";
				// A missing publish.json leaves this null, which always forces a download.
				PublishJson publishJson = File.Exists(publishPath) ? JsonConvert.DeserializeObject<PublishJson>(File.ReadAllText(publishPath)) : null;
				if (publishJson != null && publishJson.appVersion == md5Json.version)
				{
					this.msgHandler.LaunchGame();
					return;
				}
				this.msgHandler.ReportToServer(3);
				this.zipPath = Application.StartupPath + "/" + md5Json.version + ".zip";
				// The handlers are attached before the download starts, so no event is missed.
				webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(this.WebClient_DownloadProgressChanged);
				webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(this.WebClient_DownloadFileCompleted);
				webClient.DownloadFileAsync(new Uri(md5Json.cdn + md5Json.version + ".zip"), this.zipPath);
			}
			catch (Exception ex)
			{
				this.DownLoadFail(ex.Message);
			}
		}
		private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			this.progressBar.Value = e.ProgressPercentage;
			this.label.Text = e.ProgressPercentage + "%  " + DownLoadForm.GetSize(e.BytesReceived) + "/" + DownLoadForm.GetSize(e.TotalBytesToReceive);
		}
		private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			try
			{
				if (e.Error != null)
				{
					// Rethrowing sends download errors to the same failure path as unzip errors.
					throw e.Error;
				}
				using (ZipFile zipFile = ZipFile.Read(this.zipPath))
				{
					// The extracted publish.json carries the new version, so the next run skips
					// the download.
					zipFile.ExtractAll(Application.StartupPath + "/sg", ExtractExistingFileAction.OverwriteSilently);
				}
				File.Delete(this.zipPath);
			}
			catch (Exception ex)
			{
				this.DownLoadFail(ex.Message);
			}
			this.msgHandler.ReportToServer(5);
			this.msgHandler.LaunchGame();
		}
		private void DownLoadFail(string message)
		{
			MsgHandler.ReportInfos(MsgHandler.TYPE_EXCEPTION, "\"Download_Fail\":" + JsonConvert.ToString(message));
			MessageBox.Show("下载失败，请重试");
			// Ending the process here keeps a failed update from reaching the report and launch
			// that follow the catch.
			Environment.Exit(0);
		}
	}
}
