/*
 * Shared test harness. A collection fixture launches the AP Media and Flow Python server scripts
 * once for the "reader" collection and kills them at its end. The abstract Reader base resets
 * files and tables before each test and disposes the forms it opened afterwards. Its helpers open
 * forms the way the program does, reach private fields and methods by reflection, and pump the
 * message loop until background workers finish. They also read and write the MySQL test database
 * and the JSON file the AP Media script serves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using dummyReader;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using ReaderUtils;
using Xunit;

namespace ReaderTests
{
    /// <summary>
    /// As an ICollectionFixture, StandIns is built once before the first test in the collection and
    /// disposed after the last.
    /// </summary>
    [CollectionDefinition("reader")]
    public class ReaderCollection : ICollectionFixture<StandIns> { }

    /// <summary>
    /// Starts the AP Media API stand-in (port 8301, as App.config says) and the Flow stand-in
    /// (port 8302) on data files of the tests' own.
    /// </summary>
    public class StandIns : IDisposable
    {
        private readonly List<Process> servers = new List<Process>();

        public StandIns()
        {
            // Points the Flow script's reply at the superticker_test database on localhost.
            File.WriteAllText(Reader.FlowData, "{\"DBLocation\": \"localhost\", \"DBName\": \"superticker_test\"}");
            // Writes an empty product set first, so the data file exists before the AP Media
            // script starts reading it.
            Reader.Serve(new { }, new object[0]);
            Start("apmedia.py", 8301, Reader.Key + " " + Reader.ApData);
            Start("flow.py", 8302, Reader.FlowData);
        }

        /// <summary>
        /// Starts the stand-in on this port and waits until it answers.
        /// </summary>
        private void Start(string script, int port, string args)
        {
            // The scripts sit in a stubs folder four directories above the test output directory.
            string path = Path.Combine(Reader.Dir, "..", "..", "..", "..", "stubs", script);
            servers.Add(Process.Start(new ProcessStartInfo("python3", path + " " + port + " " + args) { UseShellExecute = false }));
            // Tries to connect every 100 ms. After attempt 100 (i from 0 to 100, about ten
            // seconds) the SocketException is rethrown instead of waiting forever.
            for (int i = 0; ; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); break; }
                catch (SocketException) { if (i == 100) throw; Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            foreach (Process p in servers) p.Kill();
        }
    }

    /// <summary>
    /// Opens the reader's windows as the program does, against the superticker_test database, and
    /// closes them after each test.
    /// </summary>
    [Collection("reader")]
    public abstract class Reader : IDisposable
    {
        public const string Key = "test-key";
        private const string ConnString = "server=localhost;user id=Updater;password=<db-password>;database=superticker_test";
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string ApData = Path.Combine(Dir, "apmedia-test.json");
        public static readonly string FlowData = Path.Combine(Dir, "flow-test.json");
        private readonly List<Form> forms = new List<Form>();

        protected Reader()
        {
            // BackgroundWorker completion events are posted to this context, so they run on the
            // test thread during Application.DoEvents.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Globals.exit = false;
            // Deleting the settings file and error log means assertions only see what the current
            // test wrote.
            File.Delete(FormContainer.settingsFile);
            File.Delete(ErrorLog.file);
            // TRUNCATE also restarts AUTO_INCREMENT, which the tests rely on for ids such as hub 1
            // and topics 2 and 3.
            foreach (string table in new[] { "story", "story_topic", "sr_users_hub", "source", "agent_status" })
                Exec("TRUNCATE " + table);
        }

        public void Dispose()
        {
            Globals.exit = true;
            foreach (Form f in forms) f.Dispose();
        }

        public static Instance Settings(string name, string feeds = "", bool enabled = false, string group = "Global")
        {
            // Defaults give a disabled instance with no feeds in group Global, a 15-minute
            // interval, the Flow script on port 8302, and the key the AP Media script accepts.
            return new Instance
            {
                name = name, MySQLServer = "localhost", MySQLUserid = "Updater", MySQLPassword = "<db-password>",
                DatabaseName = "superticker_test", clockInterval = 15, enabled = enabled, flowURL = "localhost:8302/chameleon",
                contentGroup = group, apikey = Key, feeds = feeds,
            };
        }

        protected FormMain Open(Instance instance)
        {
            FormMain form = new FormMain();
            // The form is registered before anything else runs, so Dispose closes it even if a
            // later step throws.
            forms.Add(form);
            form.Settings(instance);
            form.Show();
            // Returns only after the form's loading worker, with its database check, has
            // completed.
            WaitFor(form, "bgWorkerLoading");
            return form;
        }

        /// <summary>
        /// Starts the main window on these saved instances and waits for their database checks.
        /// </summary>
        protected FormContainer Start(params Instance[] saved)
        {
            // The container reads the settings file when it opens, so the file must be written
            // first.
            File.WriteAllText(FormContainer.settingsFile, JsonConvert.SerializeObject(saved));
            FormContainer main = new FormContainer();
            forms.Add(main);
            main.Show();
            foreach (Form f in main.MdiChildren) WaitFor(f, "bgWorkerLoading");
            return main;
        }

        protected static List<Instance> Saved()
        {
            return JsonConvert.DeserializeObject<List<Instance>>(File.ReadAllText(FormContainer.settingsFile));
        }

        /// <summary>
        /// Pumps messages until the worker is done and its RunWorkerCompleted has run.
        /// </summary>
        public static void WaitFor(Form form, string worker)
        {
            BackgroundWorker w = Field<BackgroundWorker>(form, worker);
            // Gives up after 60 seconds; the assertion then names the worker that is still busy.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (w.IsBusy && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.False(w.IsBusy, worker + " is still busy");
            // One more pass processes messages that the completion handler itself queued.
            Application.DoEvents();
        }

        public static T Field<T>(object o, string name)
        {
            // Searches the object's runtime type for public and non-public instance fields; a
            // wrong T makes the cast throw.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        public static void Call(object o, string name, params object[] args)
        {
            // Only non-public instance methods are found, and a name with several overloads would
            // make GetMethod throw AmbiguousMatchException.
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        public static void Exec(string sql)
        {
            // Each call opens its own connection and closes it when done.
            using (MySqlConnection c = new MySqlConnection(ConnString))
            using (MySqlCommand cmd = new MySqlCommand(sql, c))
            {
                c.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Each row of the query, its columns joined by '|'.
        /// </summary>
        public static List<string> Rows(string sql)
        {
            List<string> rows = new List<string>();
            using (MySqlConnection c = new MySqlConnection(ConnString))
            using (MySqlCommand cmd = new MySqlCommand(sql, c))
            {
                c.Open();
                using (MySqlDataReader r = cmd.ExecuteReader())
                    while (r.Read()) rows.Add(string.Join("|", Enumerable.Range(0, r.FieldCount).Select(i => r[i])));
            }
            return rows;
        }

        /// <summary>
        /// What the AP Media API stand-in serves from now on: products maps product ids to items.
        /// </summary>
        public static void Serve(object products, object[] followedtopics)
        {
            // Replaces the whole file, so the next request to the AP Media script sees only these
            // products and followed topics.
            File.WriteAllText(ApData, JsonConvert.SerializeObject(new { products, followedtopics }));
        }

        public static object Item(string id, string headline)
        {
            // headline_extended is the headline plus a period, so Item("a", "A") is stored with
            // header A and text "A.".
            return new { itemid = id, headline, headline_extended = headline + "." };
        }
    }
}
