namespace ReaderUtils
{
    /// <summary>
    /// The saved settings of one reader instance; feeds holds the checked topics joined by '|'.
    /// </summary>
    public class Instance
    {
        public string name;
        public string MySQLServer;
        public string MySQLUserid;
        public string MySQLPassword;
        public string DatabaseName;
        public int clockInterval;
        public bool enabled;
        public string flowURL;
        public string contentGroup;
        public string apikey;
        public string feeds;
    }
}
