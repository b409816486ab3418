namespace GameDownLoad
{
	/// <summary>
	/// What the maker's SDK is built with, and the address of the server's version file.
	/// </summary>
	internal static class GameConfig
	{
		public static string game_code = "YOUR_GAME_CODE";
		public static string login_key = "YOUR_LOGIN_KEY";
		public static string payurl_key = "YOUR_PAYURL_KEY";
		public static string actor_key = "YOUR_ACTOR_KEY";
		public static string md5_url = "http://cdn.example/sg/md5.json";
	}
}
