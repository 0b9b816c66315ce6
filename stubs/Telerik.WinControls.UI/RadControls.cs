// Stand-in for the Telerik.WinControls.UI controls, which can't be had here: each is the
// Windows Forms control it resembles, with only what the reader's form uses.
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class RadPageView : TabControl { }

    public class RadPageViewPage : TabPage { }

    public class RadButton : Button { }

    public class RadGroupBox : GroupBox { }

    /// <summary>
    /// RowCount counts the data rows only, and a ticked check box is committed at once, so
    /// Cells[j].Value holds what the user sees.
    /// </summary>
    public class RadGridView : DataGridView
    {
        public RadGridView()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            CurrentCellDirtyStateChanged += (s, e) => { if (IsCurrentCellDirty) CommitEdit(DataGridViewDataErrorContexts.Commit); };
        }
    }
}
