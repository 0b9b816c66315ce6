/*
 * A Windows Forms window that mirrors news headlines from the AP Media content API into MySQL
 * story tables, refetching them on a countdown. Each run reads the product feeds ticked in the
 * topics grid and every topic the account follows, with up to ten items per feed. For each topic
 * it inserts new stories, updates changed ones and deletes stories that are no longer listed. Two
 * separate connection and command pairs are kept: dbConn and dbCommand for the background datafeed
 * worker, and dbConnGUI and dbCommandGUI for status checks driven from the UI thread. Connection
 * settings, the API key and the feed set are read by the worker while UI handlers write them, so
 * they sit behind locker. Settings(Instance) loads a saved instance and GetInstance returns the
 * current one, with feeds stored as a pipe-joined string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using BLSoft;
using System.Data;
using System.Drawing;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Text;
using System.Windows.Forms;
using ReaderUtils;
using RestSharp;
using Newtonsoft.Json.Linq;
using RestSharp.Extensions;
using Telerik.WinControls.UI;

namespace dummyReader
{
    public partial class FormMain : Form
    {
        private const string MYSQL_DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
        private static readonly string API = ConfigurationManager.AppSettings["APMediaAPI"];
        /// <summary>
        /// The {0} slot takes the value Globals.topics holds for a feed name, used as a productid
        /// query. page_size=10 caps each request at ten items.
        /// </summary>
        private static readonly string URL = API + "content/feed?q=productid:{0}&include=*&page_size=10";
        /// <summary>
        /// The {0} slot takes a followed-topic id returned by URL_FOLLOWED_TOPICS.
        /// </summary>
        private static readonly string URL_FOLLOWED_TOPIC = API + "content/feed?q=followedtopicid:{0}&include=*&page_size=10";
        private static readonly string URL_FOLLOWED_TOPICS = API + "account/followedtopics";

        /// <summary>
        /// Set while Load fills the controls, so their change handlers do not copy the values
        /// straight back or reset the countdown.
        /// </summary>
        private bool ignoreEvents = false;
        private AgentStatus agentStatus;
        /// <summary>
        /// Id of the selected content group (hub); null means "Global". ReadFeed uses it to scope
        /// topic lookups and inserts.
        /// </summary>
        private int? hubID = null;
        private bool enabled = false;
        /// <summary>
        /// Each of these properties takes locker because ReadFeed and DBInit read them on the
        /// background worker thread while text box handlers write them on the UI thread.
        /// </summary>
        HashSet<string> feeds { get { lock (locker) { return _feeds; } } set { lock (locker) { _feeds = value; } } }
        string apikey { get { lock (locker) { return _apikey; } } set { lock (locker) { _apikey = value; } } }
        string MySQLServer { get { lock (locker) { return _MySQLServer; } } set { lock (locker) { _MySQLServer = value; } } }
        string MySQLUserid { get { lock (locker) { return _MySQLUserid; } } set { lock (locker) { _MySQLUserid = value; } } }
        string MySQLPassword { get { lock (locker) { return _MySQLPassword; } } set { lock (locker) { _MySQLPassword = value; } } }
        string DatabaseName { get { lock (locker) { return _DatabaseName; } } set { lock (locker) { _DatabaseName = value; } } }
        /// <summary>
        /// Not locked, because the setter writes textBoxClock and so must run on the UI thread. It
        /// shows minutes and seconds, so 75 displays as "1:15".
        /// </summary>
        int clockSeconds { get { return _clockSeconds; } set { _clockSeconds = value; textBoxClock.Text = string.Format("{0}:{1:00}", _clockSeconds / 60, _clockSeconds % 60); } }

        /// <summary>
        /// Maps a hub name to its sr_users_hub ID. "Global" maps to null so it can stand for no
        /// hub.
        /// </summary>
        private Dictionary<string, int?> contentGroups = new Dictionary<string, int?>();
        private string contentGroup = "Global";

        public FormMain()
        {
            InitializeComponent();
        }

        private bool dbOK = false;
        private string instanceName = string.Empty;
        private string originalInstanceName = string.Empty;

        private MySqlConnection dbConn;
        private MySqlConnection dbConnGUI;
        private MySqlCommand dbCommand;
        private MySqlCommand dbCommandGUI;
        /// <summary>
        /// Id of the "AP Media" source from SourceTracking. It stays 0 if that lookup fails, and it
        /// is written into new story_topic and story rows.
        /// </summary>
        private int dataSourceID;
        private HashSet<string> _feeds = new HashSet<string>();
        private string _apikey = string.Empty;
        private string _MySQLServer = "localhost";
        private string _MySQLUserid = "Updater";
        private string _MySQLPassword = "<db-password>";
        private string _DatabaseName = "superticker";
        private string MySQLPort = "3306";
        private string flowURL = "localhost/chameleon";
        /// <summary>
        /// Countdown length in minutes; clockSeconds restarts at clockInterval * 60 after every
        /// read.
        /// </summary>
        private int clockInterval = 15;
        /// <summary>
        /// Shared between ReadFeed and the worker's completion handler. A failing step overwrites
        /// it, so only the last error survives, and an empty value after a run means success.
        /// </summary>
        private string errMsg = string.Empty;

        private int _clockSeconds = 300;
        private readonly object locker = new object();

        private void FormMain_Load(object sender, EventArgs e)
        {
            originalInstanceName = Text;

            ignoreEvents = true;

            // With clockInterval 15 the countdown starts at 900 seconds and shows "15:00".
            clockSeconds = clockInterval * 60;
            numericUpDownDatafeedInterval.Value = clockInterval;

            textBoxMysqlServer.Text = MySQLServer;
            textBoxMysqlDatabase.Text = DatabaseName;
            textBoxMysqlUserid.Text = MySQLUserid;
            textBoxMysqlPassword.Text = MySQLPassword;
            textBoxApikey.Text = apikey;

            ignoreEvents = false;

            dbConn = new MySqlConnection();
            dbCommand = new MySqlCommand();
            dbConnGUI = new MySqlConnection();
            dbCommandGUI = new MySqlCommand();

            textBoxFlowURL.Text = flowURL;

            // Column 0 holds the checkbox and column 1 the topic name. A box is ticked when its
            // name is already in feeds, so feeds merged through Settings before Load appear
            // checked.
            foreach(string t in Globals.topics.Keys)
            {
                gridTopics.Rows.Add(new object[]
                {
                    feeds.Contains(t),
                    t
                });
            }

            // Tries the GUI connection off the UI thread; bgWorkerLoading_RunWorkerCompleted then
            // sets the status and enabled state.
            bgWorkerLoading.RunWorkerAsync();
        }

        private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            // agentStatus exists only after ToggleDBStatus(true), which is why dbOK guards the
            // heartbeat.
            if (dbOK) agentStatus.HeartBeat(false, "Application Closed", 0);
        }

        public Instance GetInstance()
        {
            // feeds is rebuilt from the grid's current checkboxes through WriteFeeds rather than
            // taken from the feeds set, so unsaved ticks are included.
            return new Instance
            {
                name = instanceName,
                MySQLServer = MySQLServer,
                MySQLUserid = MySQLUserid,
                MySQLPassword = MySQLPassword,
                DatabaseName = DatabaseName,
                clockInterval = clockInterval,
                enabled = enabled,
                flowURL = flowURL,
                contentGroup = contentGroup,
                apikey = apikey,
                feeds = WriteFeeds(),
            };
        }

        public void Settings(Instance instance)
        {
            this.instance = instance.name;
            MySQLServer = instance.MySQLServer;
            MySQLUserid = instance.MySQLUserid;
            MySQLPassword = instance.MySQLPassword;
            DatabaseName = instance.DatabaseName;
            clockInterval = instance.clockInterval;
            enabled = instance.enabled;
            flowURL = instance.flowURL;
            contentGroup = instance.contentGroup;
            apikey = instance.apikey;
            // Merges the pipe-joined list into feeds without clearing it first.
            ReadFeeds(instance.feeds);
        }

        public string instance
        {
            // Writing textBoxInstance raises textBoxInstance_TextChanged, which sets instanceName
            // and the caption again to the same value.
            set { textBoxInstance.Text = Text = instanceName = value; }
        }

        /// <summary>
        /// Rebuilds feeds from the ticked grid rows. The timer tick calls it on the UI thread just
        /// before starting the worker, so ReadFeed sees the current selection.
        /// </summary>
        private void ReadFeeds()
        {
            feeds.Clear();
            for(int i = 0; i < gridTopics.RowCount; i++)
            {
                if((bool)gridTopics.Rows[i].Cells[0].Value)
                {
                    feeds.Add((string)gridTopics.Rows[i].Cells[1].Value);
                }
            }
        }

        private void ReadFeeds(string f)
        {
            // A trailing pipe yields an empty last token, which the length check drops: "A|B|"
            // adds "A" and "B".
            foreach(string tok in f.Split('|'))
            {
                if(!feeds.Contains(tok) && tok.Length > 0)
                {
                    feeds.Add(tok);
                }
            }
        }

        /// <summary>
        /// Each ticked name is followed by a pipe, so ticked rows "A" and "B" give "A|B|", and no
        /// ticks give an empty string.
        /// </summary>
        private string WriteFeeds()
        {
            string f = string.Empty;
            for (int i = 0; i < gridTopics.RowCount; i++)
            {
                if ((bool)gridTopics.Rows[i].Cells[0].Value)
                {
                    f += string.Format("{0}|", gridTopics.Rows[i].Cells[1].Value);
                }
            }
            return f;
        }

        private void DBInit()
        {
            // Rebuilt on every datafeed run from the current settings, so edits made between runs
            // take effect on the next read. Connect timeout is 30 seconds, command timeout 60, and
            // utf8mb4 allows any Unicode headline text.
            string connString = "data source=" + MySQLServer + ";user id=" + MySQLUserid +
                ";password=" + MySQLPassword + ";database=" + DatabaseName +
                ";port=" + MySQLPort + ";Connect Timeout=30;Default Command Timeout=60;CharSet=utf8mb4";
            dbConn = new MySqlConnection(connString);

            // The same dbCommand object is reused and only pointed at the new connection.
            dbCommand.CommandType =  CommandType.Text;
            dbCommand.Connection = dbConn;
        }

        /// <summary>
        /// Returns false instead of throwing. The reason goes to the error log and errMsg.
        /// </summary>
        private bool DBConnect()
        {
            try
            {
                // Opens only when not already open, so a second call on an open connection
                // succeeds without reopening.
                if (dbConn.State != ConnectionState.Open) dbConn.Open();
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                ErrorLog.Log(ErrorLogType.Error, instanceName + ": Error connecting to the database: " + ex.Message);
                return false;
            }

            return true;
        }

        public bool DBDisconnect()
        {
            try
            {
                // Returns false and logs if Close throws, without affecting the caller's data.
                dbConn.Close();
            }
            catch (Exception ex)
            {
                ErrorLog.Log(ErrorLogType.Error, instanceName + ": Error disconnecting to the database: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the UI-side connection from the same settings as DBInit, kept apart so status
        /// checks do not share dbConn with a running feed read.
        /// </summary>
        private void DBInitGUI()
        {
            string connString = "data source=" + MySQLServer + ";user id=" + MySQLUserid +
                ";password=" + MySQLPassword + ";database=" + DatabaseName +
                ";port=" + MySQLPort + ";Connect Timeout=30;Default Command Timeout=60;CharSet=utf8mb4";
            dbConnGUI = new MySqlConnection(connString);

            dbCommandGUI.CommandType = CommandType.Text;
            dbCommandGUI.Connection = dbConnGUI;
        }

        /// <summary>
        /// Unlike DBConnect, a failure here is only logged and errMsg is left alone, so datafeed
        /// status is not overwritten by a UI check.
        /// </summary>
        private bool DBConnectGUI()
        {
            try
            {
                if (dbConnGUI.State != ConnectionState.Open) dbConnGUI.Open();
            }
            catch (Exception ex)
            {
                ErrorLog.Log(ErrorLogType.Error, instanceName + ": Error connecting to the database: " + ex.Message);
                return false;
            }

            return true;
        }

        public bool DBDisconnectGUI()
        {
            try
            {
                dbConnGUI.Close();
            }
            catch (Exception ex)
            {
                ErrorLog.Log(ErrorLogType.Error, instanceName + ": Error disconnecting to the database: " + ex.Message);
                return false;
            }

            return true;
        }

        private void ToggleEnabledStatus(bool ok)
        {
            enabled = ok;

            if (ok)
            {
                // Image index 3 is shown while the reader runs and index 0 while it is paused.
                radButtonPlayPause.ImageIndex = 3;
                if (dbOK) agentStatus.HeartBeat(true, "Reader Active", clockInterval);
            }
            else
            {
                radButtonPlayPause.ImageIndex = 0;
                if (dbOK) agentStatus.HeartBeat(true, "Reader Inactive", clockInterval);
            }

            // Timed reads and Read Now need both a working database and the enabled flag.
            timerDatafeed.Enabled = radButtonReadNow.Enabled = (dbOK && enabled);
        }

        /// <summary>
        /// Callers pass true only while dbConnGUI is open, because SourceTracking and the hub query
        /// below both run on that connection. The callers close it afterwards.
        /// </summary>
        private void ToggleDBStatus(bool ok)
        {
            dbOK = ok;
            if (ok)
            {
                int port = 3306;
                int.TryParse(MySQLPort, out port);
                // A fresh AgentStatus is built from the current settings each time the database is
                // found, and it replaces any earlier one.
                agentStatus = new AgentStatus(MySQLServer, port, DatabaseName, MySQLUserid, MySQLPassword);
                agentStatus.ModuleName = "Custom";
                pictureBoxDBStatus.Image = imageListStatus.Images[0];
                if (enabled) agentStatus.HeartBeat(true, "Reader Active", clockInterval);
                else agentStatus.HeartBeat(true, "Reader Inactive", clockInterval);

                dataSourceID = 0;
                try
                {
                    // A failed lookup is logged and leaves dataSourceID at 0; the hub list below
                    // still loads.
                    SourceTracking t = new SourceTracking(dbConnGUI, "");
                    dataSourceID = t.GetSourceId("AP Media", "AP", SourceTracking.SourceType.DataFeed, "https://ap.org", null);
                }
                catch (Exception exS)
                {
                    ErrorLog.Log(ErrorLogType.Error, instanceName + ": " + exS.Message);
                }

                // Both lists are cleared and refilled together, so the combo box entries and
                // contentGroups keys stay in step, with "Global" first.
                comboBoxContentGroup.Items.Clear();
                contentGroups.Clear();

                comboBoxContentGroup.Items.Add("Global");
                contentGroups.Add("Global", null);

                dbCommandGUI.CommandText = "SELECT ID, hub_name FROM sr_users_hub";
                using (MySqlDataReader r = dbCommandGUI.ExecuteReader())
                {
                    while (r.Read())
                    {
                        string s = r.GetString(1);
                        contentGroups.Add(s, r.GetInt32(0));
                        comboBoxContentGroup.Items.Add(s);
                    }
                }

                // A saved group that matches an entry selects it, which raises
                // SelectedIndexChanged and so sets hubID. A name that is not in the list leaves no
                // selection, and the code falls back to "Global".
                comboBoxContentGroup.Text = contentGroup;
                if (comboBoxContentGroup.SelectedIndex < 0) comboBoxContentGroup.Text = "Global";
            }
            else
            {
                pictureBoxDBStatus.Image = imageListStatus.Images[1];
            }

            // The retry timer runs only while the database is down.
            timerTestDatabase.Enabled = !dbOK;
            comboBoxContentGroup.Enabled = dbOK;
            timerDatafeed.Enabled = radButtonReadNow.Enabled = (dbOK && enabled);
        }

        private void buttonTestDBConnect_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            // Copies the text boxes into the settings before testing, so a successful test also
            // becomes the configuration the datafeed worker uses.
            MySQLServer = textBoxMysqlServer.Text;
            DatabaseName = textBoxMysqlDatabase.Text;
            MySQLUserid = textBoxMysqlUserid.Text;
            MySQLPassword = textBoxMysqlPassword.Text;
            DBInitGUI();

            if (!DBConnectGUI())
            {
                ToggleDBStatus(false);
                MessageBox.Show("Could not connect to database.");
            }
            else
            {
                ToggleDBStatus(true);
                MessageBox.Show("Successful connection to database.");
                // Closed only after ToggleDBStatus(true), which still needs the connection open.
                DBDisconnectGUI();
            }
            Cursor = Cursors.Default;
        }

        private void timerDatafeed_Tick(object sender, EventArgs e)
        {
            // Each tick takes one second off the countdown. Reaching 0 starts a read, and the
            // completion handler later restarts both the countdown and the timer.
            clockSeconds--;

            if (clockSeconds == 0)
            {
                timerDatafeed.Stop();
                // The timer and both buttons stay off until bgWorkerDatafeed finishes, so a second
                // read cannot start while one is running.
                radButtonPlayPause.Enabled = radButtonReadNow.Enabled = false;
                errMsg = "Reading Feed";

                textBoxStatus.Text = DateTime.Now.ToLongTimeString() + "  " + errMsg;
                // Cleared after it is shown so that the completion handler treats only errors
                // raised during this run as failures.
                errMsg = string.Empty;
                ReadFeeds();
                bgWorkerDatafeed.RunWorkerAsync();
            }
        }

        private void backgroundWorkerDatafeed_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after ReadFeed. An empty errMsg reports success; otherwise the
            // last error is sent as a failed heartbeat and logged.
            if (errMsg.Length == 0)
            {
                errMsg = "Feed read successfully.";
                if (dbOK) agentStatus.HeartBeat(true, errMsg, clockInterval);
            }
            else
            {
                if (dbOK) agentStatus.HeartBeat(false, errMsg, clockInterval);
                ErrorLog.Log(ErrorLogType.Error, instanceName + ": " + errMsg);
            }

            textBoxStatus.Text = DateTime.Now.ToLongTimeString() + "  " + errMsg;
            clockSeconds = clockInterval * 60;
            // If the reader was paused or the database lost during the run, the timer stays
            // stopped and the countdown just shows the full interval.
            if (dbOK && enabled)
            {
                timerDatafeed.Start();
                radButtonPlayPause.Enabled = radButtonReadNow.Enabled = true;
            }
        }

        private void backgroundWorkerDatafeed_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread using only dbConn and dbCommand. If the connection fails,
            // ReadFeed is skipped and DBConnect's message is left in errMsg.
            DBInit();
            if (DBConnect())
            {
                ReadFeed();
                DBDisconnect();
            }
        }

        /// <summary>
        /// One item from an API response. id is the item's altids.itemid and is stored in
        /// story.datafeedChar to match items across runs.
        /// </summary>
        class Headline
        {
            public string id = null;
            public string headline = string.Empty;
            public string story = string.Empty;
        }

        /// <summary>
        /// A story row already in the database for a topic. keep is set when the current fetch
        /// still lists that row; rows left false are deleted.
        /// </summary>
        public class CurrentHeadline
        {
            public int id = 0;
            public bool keep = false;
            public int priority = -1;
            public string headline = string.Empty;
            public string story = string.Empty;
        }

        /// <summary>
        /// Builds a topic-name to headline-list map from the ticked product feeds and then from the
        /// account's followed topics. A followed topic whose name equals a feed name adds to the
        /// same list. Each topic is then synced to the database.
        /// </summary>
        private void ReadFeed()
        {
            Dictionary<string, List<Headline>> topics = new Dictionary<string, List<Headline>>();

            foreach (string feed in feeds)
            {
                try
                {
                    // A list is added before the request, so a feed whose request fails still has
                    // an entry. It stays empty and is skipped below, which keeps its stored
                    // stories.
                    if (!topics.ContainsKey(feed)) topics.Add(feed, new List<Headline>());

                    var client = new RestClient(string.Format(URL, Globals.topics[feed]));
                    // Timeout is in milliseconds, so each request waits at most five seconds.
                    client.Timeout = 5000;
                    var request = new RestRequest(Method.GET);
                    request.AddHeader("apikey", apikey);
                    IRestResponse response = client.Execute(request);
                    // An empty or non-JSON response makes Parse throw, and the catch records that
                    // feed as failed.
                    JObject j = JObject.Parse(response.Content);

                    JArray a = (JArray)j["data"]["items"];

                    foreach (JObject o in a)
                    {
                        Headline h = new Headline();
                        h.id = (string)o["item"]["altids"]["itemid"];
                        h.headline = (string)o["item"]["headline"];
                        // Items from product feeds are kept even when headline or
                        // headline_extended is missing, in which case null is stored.
                        h.story = (string)o["item"]["headline_extended"];
                        topics[feed].Add(h);
                    }
                }
                catch (Exception ex)
                {
                    errMsg = ex.Message;
                    ErrorLog.Log(ErrorLogType.Error, instanceName + ": Exception reading feed: " + feed + " - " + ex.Message);
                }
            }

            // Keyed by followed-topic id, so an id repeated in the response is requested only
            // once.
            Dictionary<int, string> ids = new Dictionary<int, string>();

            try
            {
                var client = new RestClient(URL_FOLLOWED_TOPICS);
                client.Timeout = 5000;
                var request = new RestRequest(Method.GET);
                request.AddHeader("apikey", apikey);
                IRestResponse response = client.Execute(request);
                JObject j = JObject.Parse(response.Content);

                JArray a = (JArray)j["data"]["followedtopics"];

                foreach (JObject o in a)
                {
                    int id = (int)o["id"];
                    string name = (string)o["name"];
                    if (!ids.ContainsKey(id))
                    {
                        ids.Add(id, name);
                    }
                }
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                ErrorLog.Log(ErrorLogType.Error, instanceName + ": Exception reading followed topics - " + ex.Message);
            }


            foreach (KeyValuePair<int, string> k in ids)
            {
                try
                {
                    if (!topics.ContainsKey(k.Value)) topics.Add(k.Value, new List<Headline>());

                    var client = new RestClient(string.Format(URL_FOLLOWED_TOPIC, k.Key));
                    client.Timeout = 5000;
                    var request = new RestRequest(Method.GET);
                    request.AddHeader("apikey", apikey);
                    IRestResponse response = client.Execute(request);
                    JObject j = JObject.Parse(response.Content);

                    JArray a = (JArray)j["data"]["items"];

                    foreach (JObject o in a)
                    {
                        Headline h = new Headline();
                        h.id = (string)o["item"]["altids"]["itemid"];

                        h.headline = (string)o["item"]["headline"];
                        // Items from followed topics without both a headline and an extended
                        // headline are skipped entirely.
                        if (h.headline == null) continue;
                        h.story = (string)o["item"]["headline_extended"];
                        if (h.story == null) continue;
                        topics[k.Value].Add(h);
                    }
                }
                catch (Exception ex)
                {
                    errMsg = ex.Message;
                    ErrorLog.Log(ErrorLogType.Error, instanceName + ": Exception reading followed topic: " + k.Value + " - " + ex.Message);
                }
            }

            foreach (KeyValuePair<string, List<Headline>> pair in topics)
            {
                // A topic that returned nothing is not touched, so a failed or empty fetch does
                // not delete its existing stories.
                if (pair.Value.Count == 0) continue;

                Dictionary<string, CurrentHeadline> existingHeadlines = new Dictionary<string, CurrentHeadline>();

                int topicId = 0;

                try
                {
                    dbCommand.Parameters.Clear();
                    dbCommand.Parameters.AddWithValue("@topicName", pair.Key);
                    // Topics are looked up by name within the selected hub. "Global" matches only
                    // rows whose hubID is NULL.
                    if (hubID == null) dbCommand.CommandText = "SELECT ID FROM story_topic WHERE name=@topicName " + "AND hubID IS NULL";
                    else dbCommand.CommandText = string.Format("SELECT ID FROM story_topic WHERE name=@topicName AND hubID={0}", hubID);
                    using (MySqlDataReader r = dbCommand.ExecuteReader())
                    {
                        if (r.Read())
                            topicId = r.GetInt32(0);
                    }
                }
                catch (Exception exST)
                {
                    errMsg = exST.Message;
                    ErrorLog.Log(ErrorLogType.Error, instanceName + ": " + exST.Message);
                }

                // 0 means no matching topic, or a failed lookup. A new topic is inserted and there
                // are no existing stories to load for it.
                if (topicId == 0)
                {
                    try
                    {
                        dbCommand.Parameters.Clear();
                        dbCommand.Parameters.AddWithValue("@topicName", pair.Key);
                        if (hubID == null) dbCommand.CommandText = string.Format("INSERT INTO story_topic (name, broadcastName, sourceID) " +
                                                                                "VALUES (@topicName, @topicName, {0})", dataSourceID);
                        else dbCommand.CommandText = string.Format("INSERT INTO story_topic (name, broadcastName, hubID, sourceID) " +
                                                                    "VALUES (@topicName, @topicName, {0}, {1})", hubID, dataSourceID);
                        dbCommand.ExecuteNonQuery();
                        // The new row's auto-increment id. If the insert fails, topicId stays 0
                        // and this topic is skipped below.
                        topicId = (int)dbCommand.LastInsertedId;
                    }
                    catch (Exception exSTI)
                    {
                        errMsg = exSTI.Message;
                        ErrorLog.Log(ErrorLogType.Error, instanceName + ": " + exSTI.Message);
                    }
                }
                else
                {
                    try
                    {
                        // Only stories that carry a feed item id are loaded, so rows added by
                        // other means are never updated or deleted here.
                        dbCommand.CommandText = string.Format("SELECT id, datafeedChar, priority, header, storyText FROM story WHERE topicID={0} " +
                                                                "AND datafeedChar IS NOT NULL", topicId);
                        using (MySqlDataReader r = dbCommand.ExecuteReader())
                        {
                            while (r.Read())
                            {
                                if (!r.IsDBNull(1))
                                {
                                    CurrentHeadline h = new CurrentHeadline();
                                    h.id = r.GetInt32(0);
                                    string f = r.GetString(1);
                                    h.priority = r.GetInt32(2);
                                    if (!r.IsDBNull(3)) h.headline = r.GetString(3);
                                    if (!r.IsDBNull(4)) h.story = r.GetString(4);
                                    // Only the first row for a repeated item id is kept. Later
                                    // rows with that id are not tracked, so they are neither
                                    // updated nor deleted.
                                    if (!existingHeadlines.ContainsKey(f))
                                        existingHeadlines.Add(f, h);
                                }
                            }
                        }
                    }
                    catch (Exception exF)
                    {
                        errMsg = exF.Message;
                        ErrorLog.Log(ErrorLogType.Error, instanceName + ": " + exF.Message);
                    }
                }

                if (topicId > 0)
                {
                    // Priority follows the order the API returned, starting at 1. Each headline
                    // takes the next number even if its write fails, so the third item always gets
                    // 3.
                    int priority = 1;

                    using (MySqlTransaction t = dbConn.BeginTransaction())
                    {
                        foreach (Headline h in pair.Value)
                        {
                            if (existingHeadlines.ContainsKey(h.id))
                            {
                                // Updated only when the text or position changed. For example, a
                                // stored story with priority 3 that now comes second is rewritten
                                // with priority 2.
                                if (existingHeadlines[h.id].headline != h.headline ||
                                    existingHeadlines[h.id].story != h.story ||
                                    existingHeadlines[h.id].priority != priority)
                                {
                                    try
                                    {
                                        dbCommand.CommandText = "UPDATE story SET priority=@priority, storyText=@story, " +
                                            "header=@headline WHERE id=@id";
                                        dbCommand.Parameters.Clear();
                                        dbCommand.Parameters.AddWithValue("@priority", priority);
                                        dbCommand.Parameters.AddWithValue("@story", h.story);
                                        dbCommand.Parameters.AddWithValue("@headline", h.headline);
                                        dbCommand.Parameters.AddWithValue("@id", existingHeadlines[h.id].id);
                                        dbCommand.ExecuteNonQuery();
                                    }
                                    catch (Exception exSU)
                                    {
                                        errMsg = exSU.Message;
                                        ErrorLog.Log(ErrorLogType.Error, instanceName + ": " + exSU.Message);
                                    }
                                }
                                // Marked whether or not the update succeeded, so a story the feed
                                // still lists is never deleted in the cleanup pass.
                                existingHeadlines[h.id].keep = true;
                            }
                            else
                            {
                                try
                                {
                                    dbCommand.CommandText = "INSERT INTO story (header, storyText, topicID, datafeedChar, priority, output, sourceID) " +
                                        "VALUES (@headline, @story, @topicID, @datafeedChar, @priority, 1, @sourceID)";
                                    dbCommand.Parameters.Clear();
                                    dbCommand.Parameters.AddWithValue("@priority", priority);
                                    dbCommand.Parameters.AddWithValue("@headline", h.headline);
                                    dbCommand.Parameters.AddWithValue("@story", h.story);
                                    dbCommand.Parameters.AddWithValue("@topicID", topicId);
                                    dbCommand.Parameters.AddWithValue("@datafeedChar", h.id);
                                    dbCommand.Parameters.AddWithValue("@sourceID", dataSourceID);
                                    dbCommand.ExecuteNonQuery();
                                }
                                catch (Exception exSI)
                                {
                                    errMsg = exSI.Message;
                                    ErrorLog.Log(ErrorLogType.Error, instanceName + ": " + exSI.Message);
                                }
                            }
                            priority++;
                        }

                        // Any stored story with a feed id that did not appear in this fetch is
                        // removed.
                        foreach (CurrentHeadline h in existingHeadlines.Values)
                        {
                            try
                            {
                                if (!h.keep)
                                {
                                    dbCommand.CommandText = string.Format("DELETE FROM story WHERE id={0}", h.id);
                                    dbCommand.ExecuteNonQuery();
                                }
                            }
                            catch (Exception exSD)
                            {
                                errMsg = exSD.Message;
                                ErrorLog.Log(ErrorLogType.Error, instanceName + ": " + exSD.Message);
                            }
                        }
                        // Each statement catches its own errors, so the commit runs even when some
                        // writes failed; those failures show up in errMsg.
                        t.Commit();
                    }
                }
            }
        }

        private void buttonReadNow_Click(object sender, EventArgs e)
        {
            // Setting the countdown to 1 means the tick below decrements it to 0 and starts a read
            // at once.
            clockSeconds = 1;
            timerDatafeed_Tick(null, null);
        }

        private void bgWorkerLoading_DoWork(object sender, DoWorkEventArgs e)
        {
            DBInitGUI();
            // The outcome is judged by the connection state in the completion handler, not by this
            // return value.
            DBConnectGUI();
        }

        private void bgWorkerLoading_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (dbConnGUI.State == ConnectionState.Open)
            {
                ToggleDBStatus(true);
                DBDisconnectGUI();
            }
            else
            {
                ToggleDBStatus(false);
            }

            // Applies the enabled flag from Settings now that dbOK is known, which sets the button
            // image, heartbeat and timer.
            ToggleEnabledStatus(enabled);
        }

        private void numericUpDownDatafeedInterval_ValueChanged(object sender, EventArgs e)
        {
            if (ignoreEvents) return;
            // Changing the interval restarts the countdown at the new full length, for example 10
            // gives 600 seconds.
            clockInterval = (int)numericUpDownDatafeedInterval.Value;
            clockSeconds = clockInterval * 60;
        }

        private void textBoxInstance_TextChanged(object sender, EventArgs e)
        {
            // Not gated by ignoreEvents, so setting the instance property also ends up here.
            instanceName = Text = textBoxInstance.Text;
        }

        private void radButtonGetDBInfo_Click(object sender, EventArgs e)
        {
            if (textBoxFlowURL.Text.Length == 0)
            {
                MessageBox.Show("Please enter a Flow URL");
                return;
            }

            flowURL = textBoxFlowURL.Text;
            var fl = new FlowConnect(flowURL);

            if (fl != null)
            {
                var prefs = fl.GetPreferences();
                string dbServer = prefs.GetValue("DBLocation");
                string dbName = prefs.GetValue("DBName");

                // Both preferences must be non-empty. The text box handlers copy them into the
                // settings, and the simulated click then tests the connection and refreshes the
                // status.
                if (dbServer.Length > 0 && dbName.Length > 0)
                {
                    textBoxMysqlServer.Text = dbServer;
                    textBoxMysqlDatabase.Text = dbName;
                    radButtonTestDBConnect.PerformClick();
                }
                else
                {
                    MessageBox.Show("Couldn't get attributes from that url");
                }
            }
            else
            {
                MessageBox.Show("Couldn't get attributes from that url");
            }
        }

        private void comboBoxContentGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            contentGroup = comboBoxContentGroup.Text;
            // TryGetValue sets hubID to null both for "Global" and for a name not in
            // contentGroups.
            contentGroups.TryGetValue(contentGroup, out hubID);
        }

        private void textBoxMysqlServer_TextChanged(object sender, EventArgs e)
        {
            if (ignoreEvents) return;
            MySQLServer = textBoxMysqlServer.Text;
        }

        private void textBoxMysqlDatabase_TextChanged(object sender, EventArgs e)
        {
            if (ignoreEvents) return;
            DatabaseName = textBoxMysqlDatabase.Text;
        }

        private void textBoxMysqlUserid_TextChanged(object sender, EventArgs e)
        {
            if (ignoreEvents) return;
            MySQLUserid = textBoxMysqlUserid.Text;
        }

        private void textBoxMysqlPassword_TextChanged(object sender, EventArgs e)
        {
            if (ignoreEvents) return;
            MySQLPassword = textBoxMysqlPassword.Text;
        }

        private void timerTestDatabase_Tick(object sender, EventArgs e)
        {
            // IsBusy stops a slow connection attempt from overlapping the next tick.
            if (!bgWorkerTestDatabase.IsBusy) bgWorkerTestDatabase.RunWorkerAsync();
        }

        private void bgWorkerTestDatabase_DoWork(object sender, DoWorkEventArgs e)
        {
            DBInitGUI();
            DBConnectGUI();
        }

        private void bgWorkerTestDatabase_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only success is handled here. On failure the retry timer keeps running until a later
            // attempt connects.
            if (dbConnGUI.State == ConnectionState.Open)
            {
                ToggleDBStatus(true);
                DBDisconnectGUI();
            }
        }

        private void textBoxFlowURL_TextChanged(object sender, EventArgs e)
        {
            if (ignoreEvents) return;
            flowURL = textBoxFlowURL.Text;
        }

        private void textBoxApikey_TextChanged(object sender, EventArgs e)
        {
            if (ignoreEvents) return;
            apikey = textBoxApikey.Text;
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Unless the application is exiting, closing this window means deleting the instance,
            // so the user must confirm and "No" cancels the close.
            if (Globals.exit) return;
            if (MessageBox.Show("Are you sure you want to delete this instance?", "Delete Instance", MessageBoxButtons.YesNo) == DialogResult.No)
                e.Cancel = true;
        }

        private void radButtonPlayPause_Click(object sender, EventArgs e)
        {
            ToggleEnabledStatus(!enabled);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        private GroupBox groupBox3;
        private TextBox textBoxMysqlDatabase;
        private Label label8;
        public TextBox textBoxMysqlPassword;
        public TextBox textBoxMysqlUserid;
        private TextBox textBoxMysqlServer;
        private Label label4;
        private Label label6;
        private Label label7;
        private Label label10;
        private PictureBox pictureBoxDBStatus;
        private Timer timerDatafeed;
        private NumericUpDown numericUpDownDatafeedInterval;
        private Label label16;
        private Label label15;
        private TextBox textBoxStatus;
        private TextBox textBoxClock;
        private BackgroundWorker bgWorkerDatafeed;
        private BackgroundWorker bgWorkerLoading;
        private GroupBox groupBox1;
        private ToolTip toolTip;
        private GroupBox groupBox5;
        private TextBox textBoxInstance;
        private Label label1;
        private RadPageView radPageViewMain;
        private RadPageViewPage radPageRun;
        private RadPageViewPage radPageSetup;
        private RadButton radButtonTestDBConnect;
        private RadButton radButtonReadNow;
        private RadButton radButtonPlayPause;
        private ImageList imageListControls;
        private ImageList imageListStatus;
        private RadGroupBox radGroupBox2;
        private RadGroupBox radGroupBox1;
        private RadButton radButtonGetDBInfo;
        private TextBox textBoxFlowURL;
        private Label label2;
        private ComboBox comboBoxContentGroup;
        private Label label3;
        private Timer timerTestDatabase;
        private BackgroundWorker bgWorkerTestDatabase;
        private RadPageViewPage radPageAP;
        /// <summary>
        /// In gridTopics, column 0 holds the bool checkbox read by ReadFeeds and WriteFeeds, and
        /// column 1 holds the topic name used as a key into Globals.topics.
        /// </summary>
        private RadGridView gridTopics;
        private TextBox textBoxApikey;
        private Label label5;
    }
}
