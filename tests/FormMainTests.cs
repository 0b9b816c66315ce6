/*
 * Drives the reader's windows through their controls and private members, which it reaches by
 * reflection through the Reader helpers. It then checks the results against the settings file, the
 * error log and rows in the superticker_test database. Each test begins with empty tables and no
 * settings or log file, because the Reader constructor resets them. A test either starts the
 * container on saved instances with Start or opens a single FormMain with Open. It then acts on
 * controls or calls handlers directly, and asserts what the form shows and what was written.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using dummyReader;
using ReaderUtils;
using Telerik.WinControls.UI;
using Xunit;

namespace ReaderTests
{
    public class FormMainTests : Reader
    {
        [Fact]
        public void StartOpensSavedInstancesWithTheirSettingsAndChecksTheDatabase()
        {
            // The hubs must exist before Start so the content group list can include them; the
            // expected list puts "Global" ahead of the hub names in insert order.
            Exec("INSERT INTO sr_users_hub (hub_name) VALUES ('North'), ('South')");
            // feeds is a '|'-terminated list of checked topic names, so "Sports|" ticks Sports
            // alone.
            Instance a = Settings("Desk A", "Sports|", group: "North");
            // Start writes both instances to the settings file, and the container is expected to
            // open one MDI child per instance in saved order.
            FormMain[] forms = Start(a, Settings("Desk B")).MdiChildren.Cast<FormMain>().ToArray();

            Assert.Equal(new[] { "Desk A", "Desk B" }, forms.Select(f => f.Text));
            RadGridView grid = Field<RadGridView>(forms[0], "gridTopics");
            // Column 1 of the topic grid holds every key of Globals.topics in key order, and
            // column 0 holds its checkbox.
            Assert.Equal(Globals.topics.Keys, Enumerable.Range(0, grid.RowCount).Select(i => grid.Rows[i].Cells[1].Value));
            Assert.Equal(new[] { "Sports" }, Enumerable.Range(0, grid.RowCount).Where(i => (bool)grid.Rows[i].Cells[0].Value).Select(i => grid.Rows[i].Cells[1].Value));
            ComboBox groups = Field<ComboBox>(forms[0], "comboBoxContentGroup");
            Assert.Equal(new[] { "Global", "North", "South" }, groups.Items.Cast<string>());
            Assert.Equal("North", groups.Text);
            // Comparing the two JSON serializations checks every serialized field of the instance
            // survives a round trip through the form's controls.
            Assert.Equal(Newtonsoft.Json.JsonConvert.SerializeObject(a), Newtonsoft.Json.JsonConvert.SerializeObject(forms[0].GetInstance()));

            // A disabled instance reports ok=1 with an inactive message, and its heartbeat
            // interval equals the clockInterval of 15 from Settings.
            Assert.Equal(new[] { "1|Reader Inactive|15" }, Rows("SELECT ok, message, heartbeatInterval FROM agent_status"));
            // Both windows looked the AP source up: the second found the row the first inserted.
            Assert.Equal(new[] { Field<int>(forms[1], "dataSourceID") + "|AP Media|AP|DataFeed" }, Rows("SELECT ID, name, shortName, type FROM source"));
        }

        [Fact]
        public void ExitKeepsWhatWasTypedForTheNextStart()
        {
            FormContainer main = Start(Settings("Desk A"));
            FormMain form = (FormMain)main.MdiChildren[0];
            Field<TextBox>(form, "textBoxInstance").Text = "Desk C";
            Field<TextBox>(form, "textBoxFlowURL").Text = "flow.local:81/chameleon";
            Field<TextBox>(form, "textBoxApikey").Text = "other-key";
            Field<TextBox>(form, "textBoxMysqlUserid").Text = "Reader";
            Field<NumericUpDown>(form, "numericUpDownDatafeedInterval").Value = 7;
            // Ticking row 2 selects the third key of Globals.topics, so the saved feeds become
            // that key followed by '|'.
            Field<RadGridView>(form, "gridTopics").Rows[2].Cells[0].Value = true;
            // Play on a disabled instance switches enabled to true, which the saved settings must
            // show.
            Field<RadButton>(form, "radButtonPlayPause").PerformClick();

            // The second top-level menu item is expected to dispose the container and write the
            // settings from the controls' current values.
            main.MainMenuStrip.Items[1].PerformClick();

            Assert.True(main.IsDisposed);
            Instance saved = Saved().Single();
            Assert.Equal(new object[] { "Desk C", "flow.local:81/chameleon", "other-key", "Reader", 7, true, Globals.topics.Keys.ElementAt(2) + "|" },
                new object[] { saved.name, saved.flowURL, saved.apikey, saved.MySQLUserid, saved.clockInterval, saved.enabled, saved.feeds });
        }

        [Fact]
        public void ClosingAnInstanceDropsItFromTheSavedSettings()
        {
            FormContainer main = Start(Settings("Desk A"), Settings("Desk B"));

            // The user has answered Yes to the question of FormClosing.
            Call(main.MdiChildren[1], "OnFormClosed", new FormClosedEventArgs(CloseReason.UserClosing));

            // Only the instance still open stays in the settings file, and its closing heartbeat
            // reports ok=0.
            Assert.Equal(new[] { "Desk A" }, Saved().Select(i => i.name));
            Assert.Equal(new[] { "0|Application Closed" }, Rows("SELECT ok, message FROM agent_status"));
        }

        [Fact]
        public void AnUnreachableDatabaseIsLoggedAndRetriedUntilItAnswers()
        {
            // With the wrong password the load check fails, and enabled=true makes the test also
            // check that Read Now stays disabled.
            Instance i = Settings("Desk W", enabled: true);
            i.MySQLPassword = "wrong";
            FormMain form = Open(i);
            Timer retry = Field<Timer>(form, "timerTestDatabase");

            Assert.False(Field<bool>(form, "dbOK"));
            Assert.True(retry.Enabled);
            Assert.False(Field<RadButton>(form, "radButtonReadNow").Enabled);
            Assert.Contains("Desk W: Error connecting to the database", System.IO.File.ReadAllText(ErrorLog.file));
            // No heartbeat can be written while the database is unreachable, so agent_status stays
            // empty.
            Assert.Empty(Rows("SELECT * FROM agent_status"));

            Field<TextBox>(form, "textBoxMysqlPassword").Text = "<db-password>";
            // Firing the tick by hand starts bgWorkerTestDatabase with the corrected password, and
            // WaitFor pumps messages until its completion handler has run.
            Call(form, "timerTestDatabase_Tick", null, EventArgs.Empty);
            WaitFor(form, "bgWorkerTestDatabase");

            Assert.True(Field<bool>(form, "dbOK"));
            Assert.False(retry.Enabled);
            Assert.True(Field<RadButton>(form, "radButtonReadNow").Enabled);
            // agent_status is expected to hold one row that each heartbeat overwrites, not one row
            // per beat.
            Assert.Equal(new[] { "Reader Active" }, Rows("SELECT message FROM agent_status"));
        }

        [Fact]
        public void PlayPauseSwitchesTheReaderAndBeats()
        {
            FormMain form = Open(Settings("Desk P"));
            RadButton play = Field<RadButton>(form, "radButtonPlayPause");

            play.PerformClick();
            Assert.True(Field<RadButton>(form, "radButtonReadNow").Enabled && Field<Timer>(form, "timerDatafeed").Enabled);
            Assert.Equal(new[] { "Reader Active" }, Rows("SELECT message FROM agent_status"));

            play.PerformClick();
            Assert.False(Field<RadButton>(form, "radButtonReadNow").Enabled || Field<Timer>(form, "timerDatafeed").Enabled);
            Assert.Equal(new[] { "Reader Inactive" }, Rows("SELECT message FROM agent_status"));
        }

        [Fact]
        public void ANewIntervalRestartsTheCountdown()
        {
            FormMain form = Open(Settings("Desk I"));
            TextBox clock = Field<TextBox>(form, "textBoxClock");
            // The clock shows minutes:seconds left, starting from clockInterval, so 15 gives
            // "15:00".
            Assert.Equal("15:00", clock.Text);

            Field<NumericUpDown>(form, "numericUpDownDatafeedInterval").Value = 5;
            // Setting the interval to 5 restarts the countdown at "5:00", and a single tick takes
            // one second off, giving "4:59".
            Assert.Equal("5:00", clock.Text);
            Call(form, "timerDatafeed_Tick", null, EventArgs.Empty);
            Assert.Equal("4:59", clock.Text);
        }

        [Fact]
        public void AFailedHeartbeatIsLoggedNotThrown()
        {
            // ModuleName prefixes the logged message. HeartBeat must catch the failed connection
            // itself, since an exception here would fail the test before the log is read.
            new BLSoft.AgentStatus("localhost", 3306, "superticker_test", "Updater", "wrong") { ModuleName = "Custom" }.HeartBeat(true, "Reader Active", 15);

            Assert.Contains("Custom: Heartbeat failed", System.IO.File.ReadAllText(ErrorLog.file));
        }
    }
}
