/*
 * Tests FlowConnect directly, and through the form's Get DB Info button. Both tests expect a Flow
 * server at localhost:8302/chameleon that answers DBName as superticker_test.
 */
using System.IO;
using System.Windows.Forms;
using BLSoft;
using dummyReader;
using ReaderUtils;
using Telerik.WinControls.UI;
using Xunit;

namespace ReaderTests
{
    public class FlowTests : Reader
    {
        [Fact]
        public void GetDBInfoFillsTheServerAndDatabaseFromTheFlowServer()
        {
            FormMain form = Open(Settings("Desk F"));
            // PerformClick raises Click only when the button can be selected, which needs its tab
            // page shown.
            Field<RadPageView>(form, "radPageViewMain").SelectedTab = Field<RadPageViewPage>(form, "radPageSetup");
            // These values differ from what the server gives, so the asserts show they were
            // overwritten.
            Field<TextBox>(form, "textBoxMysqlServer").Text = "elsewhere";
            Field<TextBox>(form, "textBoxMysqlDatabase").Text = "other";
            // The connection test that follows shows a message box, which would block the test.
            Field<RadButton>(form, "radButtonTestDBConnect").Enabled = false;

            Field<RadButton>(form, "radButtonGetDBInfo").PerformClick();

            Assert.Equal("localhost", Field<TextBox>(form, "textBoxMysqlServer").Text);
            Assert.Equal("superticker_test", Field<TextBox>(form, "textBoxMysqlDatabase").Text);
        }

        [Fact]
        public void PreferencesAreEmptyWhereNothingAnswersAndAMissingKeyIsEmpty()
        {
            Assert.Equal("", new FlowConnect("localhost:1/chameleon").GetPreferences().GetValue("DBLocation"));
            Assert.Contains("Could not get the Flow preferences from http://localhost:1/chameleon", File.ReadAllText(ErrorLog.file));

            // The constructor trims the trailing slash before it appends /preferences.
            FlowPreferences prefs = new FlowConnect("http://localhost:8302/chameleon/").GetPreferences();
            Assert.Equal("superticker_test", prefs.GetValue("DBName"));
            Assert.Equal("", prefs.GetValue("Language"));
        }
    }
}
