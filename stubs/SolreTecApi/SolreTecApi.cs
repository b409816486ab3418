// Stand-in for the maker's platform SDK (sign-in, payment, reporting): Report only prints its arguments.
using System;

namespace NS_SolreTecApi
{
	public class SolreTecApi
	{
		public SolreTecApi(string game_code, string login_key, string payurl_key, string actor_key)
		{
		}

		public void Report(string uid, int type, string pf)
		{
			Console.WriteLine("SolreTecApi.Report " + uid + " " + type + " " + pf);
		}
	}
}
