using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using ReaderUtils;

namespace dummyReader
{
    /// <summary>
    /// The main window: one FormMain for each reader instance saved in instances.json beside the
    /// program, or one new instance when none is saved.
    /// </summary>
    public class FormContainer : Form
    {
        public static readonly string settingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "instances.json");

        public FormContainer()
        {
            Text = "Reader";
            IsMdiContainer = true;
            Size = new Size(1000, 720);
            MenuStrip menu = new MenuStrip();
            menu.Items.Add("New Instance", null, (s, e) => Open(null));
            menu.Items.Add("Exit", null, (s, e) => Exit());
            MainMenuStrip = menu;
            Controls.Add(menu);
            Load += (s, e) =>
            {
                List<Instance> saved = File.Exists(settingsFile) ? JsonConvert.DeserializeObject<List<Instance>>(File.ReadAllText(settingsFile)) : null;
                if (saved == null || saved.Count == 0) Open(null);
                else foreach (Instance instance in saved) Open(instance);
            };
        }

        /// <summary>
        /// Settings runs before the window is shown, since FormMain_Load reads them.
        /// </summary>
        private void Open(Instance instance)
        {
            FormMain form = new FormMain { MdiParent = this };
            if (instance != null) form.Settings(instance);
            // A window closed on its own was confirmed as deleted: the saved settings drop it.
            form.FormClosed += (s, e) => { if (!Globals.exit) Save(form); };
            form.Show();
        }

        private void Save(Form closed)
        {
            IEnumerable<Instance> instances = MdiChildren.Where(f => f != closed).Cast<FormMain>().Select(f => f.GetInstance());
            File.WriteAllText(settingsFile, JsonConvert.SerializeObject(instances, Formatting.Indented));
        }

        private void Exit()
        {
            Globals.exit = true;
            Save(null);
            Close();
        }
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormContainer());
        }
    }
}
