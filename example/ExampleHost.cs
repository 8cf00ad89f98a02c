// Example host: a short stand-in for the host program that loads SimPlugin. It is the plug-in's
// IGUIPluginController, shows its toolbar button, menus and windows, pumps the Outbox every few
// seconds, and performs the act named on its command line once its window is up.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ClientInterfaces;
using Crownwood.DotNetMagic.Menus;

namespace CyreZo.Example
{
    public class ExampleHost : Form, IGUIPluginController
    {
        /// <summary>
        /// Every PerformAct call in this host passes this act code, with the command string as the
        /// only argument.
        /// </summary>
        private const int SimPluginAct = 800;
        private readonly SimPlugin plugin = new SimPlugin();
        private readonly MenuStrip menuBar = new MenuStrip();
        private readonly ToolStripMenuItem settingsMenu = new ToolStripMenuItem("Settings");
        private readonly FlowLayoutPanel toolbar = new FlowLayoutPanel();
        private readonly ToolStripStatusLabel statusLine = new ToolStripStatusLabel("Ready");
        private readonly Timer outboxPump = new Timer();

        public event ToolbarInitDelegate ToolbarInitialized;

        public ExampleHost(string act)
        {
            Text = "CyreZo (example host)";
            Size = new Size(1000, 700);
            // Setting MdiParent to a form that is not an MDI container throws, so ShowMDIClient
            // depends on this line.
            IsMdiContainer = true;
            StatusStrip statusBar = new StatusStrip();
            statusBar.Items.Add(statusLine);
            toolbar.Dock = DockStyle.Top;
            toolbar.AutoSize = true;
            MainMenuStrip = menuBar;
            menuBar.Items.Add(settingsMenu);
            Controls.AddRange(new Control[] { toolbar, menuBar, statusBar });

            // The modem file is resolved next to the executable rather than the working directory,
            // so launching from another folder still finds it.
            GUIFuncLib.GUIFuncLib.ActiveDevice = new Modem(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modem.txt"));
            plugin.SetControllerRef(this);
            foreach (GUIPluginMenu menu in plugin.LoadMenus())
                menuBar.Items.Add(ToMenuItem(menu.Command));
            // The event is raised after SetControllerRef, so any handler attached during that call
            // fills this list. With no handler, the list stays empty and the toolbar shows no
            // buttons.
            ArrayList buttons = new ArrayList();
            if (ToolbarInitialized != null)
                ToolbarInitialized(MainPluginToolButtons.Main, ref buttons);
            foreach (Control button in buttons)
                toolbar.Controls.Add(button);
            Report("SMS configured: " + SMSThread.ConfigureSMS());

            outboxPump.Interval = 5000;
            // Each tick, every 5000 ms, re-sends "SMSTHREADSTART", so the pump repeats until the
            // form closes.
            outboxPump.Tick += delegate { plugin.PerformAct(SimPluginAct, new object[] { "SMSTHREADSTART" }); };
            Shown += delegate
            {
                outboxPump.Start();
                // BeginInvoke queues the act on the UI thread to run after this Shown handler
                // returns, so the window is fully painted first. A null act, meaning no
                // command-line arguments, skips it.
                if (act != null)
                    BeginInvoke(new MethodInvoker(delegate { plugin.PerformAct(SimPluginAct, new object[] { act }); }));
            };
            // "STOPSMSTHREAD" is sent while closing, but the timer is not stopped here.
            FormClosing += delegate { plugin.PerformAct(SimPluginAct, new object[] { "STOPSMSTHREAD" }); };
        }

        /// <summary>
        /// Recurses through submenus, so a command with two children that each have one child
        /// becomes a three-level drop-down. Each click forwards to the original command.
        /// </summary>
        private static ToolStripMenuItem ToMenuItem(MenuCommand command)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(command.Text);
            item.Click += delegate { command.PerformClick(); };
            foreach (MenuCommand child in command.MenuCommands)
                item.DropDownItems.Add(ToMenuItem(child));
            return item;
        }

        /// <summary>
        /// Writes to both the status bar and the console, so messages also appear when no window is
        /// visible.
        /// </summary>
        private void Report(string text)
        {
            statusLine.Text = text;
            Console.WriteLine("Host: " + text);
        }

        public void ShowMDIClient(Form client)
        {
            client.MdiParent = this;
            client.Show();
        }

        public void onNetworkEventOccurred(NetworkType networkType, int eventCode, int eventValue, object arg1, object arg2)
        {
            Report("network event " + eventCode + " (" + networkType + ", " + eventValue + ")");
        }

        /// <summary>
        /// This property is write-only; the host just reports the count.
        /// </summary>
        public int UnReadMails
        {
            set { Report("unread messages: " + value); }
        }

        /// <summary>
        /// A new window is built on every call from the contacts current at that moment; later
        /// changes to the contacts do not refresh it.
        /// </summary>
        public void PerformGUIAct(MainPluginActs act)
        {
            Form contactsWindow = new Form();
            contactsWindow.Text = "Contacts";
            ListBox list = new ListBox();
            list.Dock = DockStyle.Fill;
            foreach (Contact contact in GUIFuncLib.GUIFuncLib.DataHandler.ContactsHandler.CyreZoContacts.Values)
            {
                list.Items.Add(contact.ContactName + "  " + contact.PhoneNumber);
                Console.WriteLine("Host: contact " + contact.ContactName + " " + contact.PhoneNumber);
            }
            contactsWindow.Controls.Add(list);
            ShowMDIClient(contactsWindow);
        }

        public void checkSettingsMenu(bool enable)
        {
            settingsMenu.Enabled = enable;
            Report("settings menu " + (enable ? "enabled" : "disabled"));
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // All arguments are joined with single spaces, e.g. ["SEND", "now"] becomes "SEND
            // now"; no arguments give null.
            Application.Run(new ExampleHost(args.Length > 0 ? string.Join(" ", args) : null));
        }
    }
}
