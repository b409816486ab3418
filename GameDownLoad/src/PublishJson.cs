/*
 * Plain holder of five string properties with no logic.
 */
namespace GameDownLoad
{
    public class PublishJson
    {

        public string date
        {
            get;
            set;
        }
        public string appVersion
        {
            get;
            set;
        }
        public string resVersion
        {
            get;
            set;
        }
        /// <summary>
        /// Flags such as isDebug and isAllResPacked are kept as strings, not booleans.
        /// </summary>
        public string isDebug
        {
            get;
            set;
        }
        public string isAllResPacked
        {
            get;
            set;
        }
    }
}
