/*
 * Plain holder of eight string properties with no logic, so version values such as
 * resource_version are kept as text, not numbers.
 */
namespace GameDownLoad
{
	public class MD5Json
	{
		public string notice 
		{
			get;
			set;
		}
		public string cdn
		{
			get;
			set;
        }
		public string server
		{
			get;
			set;
		}
		public string audit_versions
		{
			get;
			set;
		}
		public string version
		{
			get;
			set;
        }
		public string audit_servers
		{
			get;
			set;
		}
		public string resource_version
		{
			get;
			set;
		}
		public string custom
		{
			get;
			set;
		}
	}
}
