using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;

namespace EvidencePrace
{
     [Serializable]
    public class ConfigInfo
    {
        #region Main Class Area

        //instance class
        private static ConfigInfo _configInfo;

        #endregion

        private string _server;
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        private string _configDatabase;
        public string ConfigDatabase
        {
            get { return _configDatabase; }
            set { _configDatabase = value; }
        }

        private string _workDatabase;
        public string WorkDatabase
        {
            get { return _workDatabase; }
            set { _workDatabase = value; }
        }

        private string _user;
        public string User
        {
            get { return _user; }
            set { _user = value; }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public ConfigInfo()
        {
            _server = string.Empty;
            _configDatabase = string.Empty;
            _user = string.Empty;
            _password = string.Empty;
            _workDatabase = string.Empty;
        }

        public ConfigInfo(string server, string configDatabase, string user, string password, string workDatabase)
        {
            _server = server;
            _configDatabase = configDatabase;
            _user = user;
            _password = password;
            _workDatabase = workDatabase;
        }

        /// <summary>
        /// Reads BHIT.config from the folder of the running assembly and closes the stream; a
        /// missing file or bad XML throws.
        /// </summary>
        private static ConfigInfo Load()
        {
            string path = System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            // FileMode.Open requires the file to exist already.
            using (Stream stream = new FileStream(path + @"\BHIT.config", FileMode.Open))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ConfigInfo));
                return (ConfigInfo)serializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Loads the configuration the first time it is called and caches it. Later changes to the
        /// file are not seen until the program restarts.
        /// </summary>
        public static ConfigInfo GetInstance()
        {
            if (_configInfo == null)
            {
                //Při konstrukci načtu zda neexistuje soubor XML s uloženou konfigurací
                _configInfo = new ConfigInfo();
                // Load replaces the default instance; when it throws, the default is dropped, so the
                // empty defaults never stay in use and the next call loads again.
                try { _configInfo = Load(); }
                catch { _configInfo = null; throw; }
            }
            return _configInfo;
        }
    }
}
