/*
 * Exercises the feed read. Serve writes JSON that the AP Media server script returns, a FormMain
 * reads it when Read Now is clicked, and the test checks the story, story_topic and agent_status
 * tables. The shared Serve overload maps the Top News and Sports product ids to item arrays and
 * always adds Elections as the only followed topic. The tests cover a first sync, a second read
 * that reorders, updates and deletes, filing new topics under a hub, and a wrong key that leaves
 * the stored stories alone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using dummyReader;
using ReaderUtils;
using Telerik.WinControls.UI;
using Xunit;

namespace ReaderTests
{
    public class ReadFeedTests : Reader
    {
        /// <summary>
        /// Yields one row per story as topic|itemid|header|text|priority, ordered by topic ID and
        /// then priority, so expected arrays follow the order in which topics were created.
        /// </summary>
        private const string Stories = "SELECT t.name, s.datafeedChar, s.header, s.storyText, s.priority FROM story s JOIN story_topic t ON t.ID = s.topicID ORDER BY t.ID, s.priority";
        /// <summary>
        /// A single followed topic with one item, served on every read whether or not a topic is
        /// checked.
        /// </summary>
        private static readonly object[] Elections = { new { id = 7, name = "Elections", items = new[] { Item("e", "E") } } };

        private static void Serve(object[] topNews, object[] sports)
        {
            // Product ids are taken from Globals.topics so that they match what the form requests
            // for each checked topic name.
            Serve(new Dictionary<string, object[]> { [Globals.topics["Top News"]] = topNews, [Globals.topics["Sports"]] = sports }, Elections);
        }

        private static string Read(FormMain form)
        {
            // Clicks Read Now, waits for bgWorkerDatafeed and its completion handler, then returns
            // the status text for assertions.
            Field<RadButton>(form, "radButtonReadNow").PerformClick();
            WaitFor(form, "bgWorkerDatafeed");
            return Field<TextBox>(form, "textBoxStatus").Text;
        }

        [Fact]
        public void ReadNowSyncsTheCheckedTopicsAndTheFollowedTopics()
        {
            Serve(new[] { Item("a", "A"), Item("b", "B"), Item("c", "C") }, new[] { Item("s", "S") });
            FormMain form = Open(Settings("Desk R", "Top News|Sports|", enabled: true));

            Assert.EndsWith("Feed read successfully.", Read(form));
            // Priority is each item's 1-based position in its served array, and storyText is
            // headline_extended. For example, Item("b", "B") stored second gives "Top
            // News|b|B|B.|2".
            Assert.Equal(new[] { "Top News|a|A|A.|1", "Top News|b|B|B.|2", "Top News|c|C|C.|3", "Sports|s|S|S.|1", "Elections|e|E|E.|1" }, Rows(Stories));
            Assert.Equal(new[] { "1|Feed read successfully." }, Rows("SELECT ok, message FROM agent_status"));
            // A successful read resets the countdown to the full 15-minute interval.
            Assert.Equal("15:00", Field<TextBox>(form, "textBoxClock").Text);
        }

        [Fact]
        public void TheNextReadUpdatesRanksAndDeletesButKeepsAnEmptyTopic()
        {
            // "a" comes first without an extended headline, so its storyText is stored as NULL.
            Serve(new[] { new { itemid = "a", headline = "A" }, Item("b", "B"), Item("c", "C") }, new[] { Item("s", "S") });
            FormMain form = Open(Settings("Desk R", "Top News|Sports|", enabled: true));
            Read(form);
            string idOfA = Rows("SELECT id FROM story WHERE datafeedChar='a'").Single();

            // Top News drops "b" and moves "c" ahead of a renamed "a", and Sports is served empty.
            // The expected result deletes b, ranks c 1 and a 2, and leaves Sports' story in place.
            Serve(new[] { Item("c", "C"), Item("a", "A2") }, new object[0]);
            Assert.EndsWith("Feed read successfully.", Read(form));

            Assert.Equal(new[] { "Top News|c|C|C.|1", "Top News|a|A2|A2.|2", "Sports|s|S|S.|1", "Elections|e|E|E.|1" }, Rows(Stories));
            // The renamed story keeps its row id, so it was updated rather than deleted and
            // inserted again.
            Assert.Equal(new[] { idOfA }, Rows("SELECT id FROM story WHERE datafeedChar='a'"));
        }

        [Fact]
        public void AContentGroupFilesNewTopicsUnderItsHub()
        {
            Exec("INSERT INTO sr_users_hub (hub_name) VALUES ('North')");
            // A Top News topic with no hub exists already. The read must add a second Top News
            // under hub 1 instead of reusing the first one; a NULL hubID prints as empty.
            Exec("INSERT INTO story_topic (name, broadcastName, sourceID) VALUES ('Top News', 'Top News', 0)");
            Serve(new[] { Item("a", "A") }, new object[0]);
            FormMain form = Open(Settings("Desk H", "Top News|", enabled: true, group: "North"));

            Assert.EndsWith("Feed read successfully.", Read(form));

            Assert.Equal(new[] { "Top News|", "Top News|1", "Elections|1" }, Rows("SELECT name, hubID FROM story_topic ORDER BY ID"));
            // The stories land in the new topics 2 and 3, which relies on TRUNCATE having
            // restarted AUTO_INCREMENT at 1.
            Assert.Equal(new[] { "2", "3" }, Rows("SELECT topicID FROM story ORDER BY topicID"));
        }

        [Fact]
        public void AWrongKeyLeavesTheErrorAndTheStories()
        {
            Serve(new[] { Item("a", "A") }, new object[0]);
            FormMain form = Open(Settings("Desk K", "Top News|", enabled: true));
            Read(form);
            // The server script was started with Reader.Key, so any other key makes the request
            // fail.
            Field<TextBox>(form, "textBoxApikey").Text = "wrong-key";

            string status = Read(form);

            Assert.DoesNotContain("Feed read successfully.", status);
            string error = Rows("SELECT message FROM agent_status WHERE ok=0").Single();
            // The status text ends with the same error message that the failing heartbeat stored
            // with ok=0.
            Assert.EndsWith(error, status);
            Assert.Equal(new[] { "Top News|a|A|A.|1", "Elections|e|E|E.|1" }, Rows(Stories));
        }
    }
}
