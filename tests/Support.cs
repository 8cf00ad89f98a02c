// Test support: the host's part as the tests play it (a controller that records what the plug-in
// tells it), a fresh modem, folders and settings for each test, and what a user does with forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ClientInterfaces;
using CommonInterfaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyreZo.Tests
{
    /// <summary>
    /// Plays the host as a shown MDI container that records, rather than acts on, the network
    /// events, unread-mail count, contact acts and settings-menu state the plug-in reports.
    /// </summary>
    public class TestHost : Form, IGUIPluginController
    {
        public readonly List<int> NetworkEvents = new List<int>();
        public readonly List<Form> Clients = new List<Form>();
        /// <summary>
        /// UnreadMails starts at -1 and SettingsMenu at null, so a test can tell a value the
        /// plug-in set from one it never touched.
        /// </summary>
        public int UnreadMails = -1, ContactActs;
        public bool? SettingsMenu;

        public event ToolbarInitDelegate ToolbarInitialized;

        public TestHost()
        {
            IsMdiContainer = true;
            Show();
        }

        /// <summary>
        /// Hands an empty list by reference to the ToolbarInitialized subscribers to fill with Main
        /// toolbar buttons, then returns it.
        /// </summary>
        public ArrayList InitializeToolbar()
        {
            ArrayList buttons = new ArrayList();
            ToolbarInitialized(MainPluginToolButtons.Main, ref buttons);
            return buttons;
        }

        public void ShowMDIClient(Form client)
        {
            // The client is shown and recorded before a Pump, so its startup work has run and
            // Clients.Last() is this form when the caller gets control back.
            client.MdiParent = this;
            client.Show();
            Clients.Add(client);
            PluginTest.Pump();
        }

        public void onNetworkEventOccurred(NetworkType networkType, int eventCode, int eventValue, object arg1, object arg2) { NetworkEvents.Add(eventCode); }
        public int UnReadMails { set { UnreadMails = value; } }
        public void PerformGUIAct(MainPluginActs act) { ContactActs++; }
        public void checkSettingsMenu(bool enable) { SettingsMenu = enable; }
    }

    /// <summary>
    /// Each test gets a new host, plug-in and modem, empty message folders, default SMS settings
    /// and one contact. The active device, the settings store, DisplayMessage.Answer and Console
    /// are shared statics, which is why the assembly runs tests one at a time.
    /// </summary>
    public abstract class PluginTest : IDisposable
    {
        protected static readonly string MessagesFolder = Path.Combine(Application.StartupPath, "Messages");
        protected static readonly string ContactsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Contacts.txt");
        protected readonly TestHost host = new TestHost();
        protected readonly SimPlugin plugin = new SimPlugin();
        protected readonly Modem modem;
        /// <summary>What DisplayMessage showed, and the answers it gives in turn (OK when none is left).</summary>
        protected readonly List<string> shown = new List<string>();
        protected readonly Queue<DialogResult> answers = new Queue<DialogResult>();
        protected readonly StringWriter output = new StringWriter(), errors = new StringWriter();
        /// <summary>
        /// The real Console writers, kept so Dispose can restore them and Record can write past the
        /// capture.
        /// </summary>
        private readonly TextWriter stdout = Console.Out, stderr = Console.Error;

        protected PluginTest()
        {
            if (Directory.Exists(MessagesFolder))
                Directory.Delete(MessagesFolder, true);
            // The modem is built from a temporary start file; tests rely on its PIN, PUK and SMSC
            // and change its flags through the modem afterwards.
            string start = Path.GetTempFileName();
            File.WriteAllText(start, "Device=Test Modem\nReady=true\nRadio=true\nNetwork=true\nPDU=true\nSMSC=+447700900000\n"
                + "CardPresent=true\nPIN=1234\nPUK=12345678\nPinLock=true\nWaitsForPin=false\nPhonebook=Alice;+447700900001\n");
            modem = new Modem(start);
            GUIFuncLib.GUIFuncLib.ActiveDevice = modem;
            // Each key=value pair is split at = and stored; the empty signature and telephone
            // overwrite whatever an earlier test saved.
            foreach (string key in new[] { "KeySMSClass=1", "KeySMSValidity=167", "FlagReqSMSStatus=False", "FlagUseDefaultSMSC=False", "KeySIMSignature=", "KeySMSTelephone=" })
                GUIFuncLib.GUIFuncLib.DataHandler.WriteKey(key.Split('=')[0], key.Split('=')[1]);
            File.WriteAllText(ContactsFile, "Carol\t+44 (7700) 900-101\t\t\tSIMANDPHONE\n");
            DisplayMessage.Answer = delegate (string text, MessageBoxButtons buttons)
            {
                shown.Add(text);
                return answers.Count > 0 ? answers.Dequeue() : DialogResult.OK;
            };
            Console.SetOut(output);
            Console.SetError(errors);
            // Exceptions raised on the UI thread go to the real standard output, so they are seen
            // without landing in output.
            Application.ThreadException += Record;
            plugin.SetControllerRef(host);
        }

        private void Record(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            stdout.WriteLine("THREADEX " + e.Exception);
        }

        public void Dispose()
        {
            // Undoes the constructor's global changes, then disposes every open form, the host
            // included.
            Application.ThreadException -= Record;
            DisplayMessage.Answer = null;
            Console.SetOut(stdout);
            Console.SetError(stderr);
            // OpenForms is copied first because disposing a form removes it from that collection,
            // which would break the enumeration.
            foreach (Form form in new ArrayList(Application.OpenForms))
                form.Dispose();
        }

        public static void Pump(Func<bool> until = null)
        {
            // Always runs at least 5 rounds of DoEvents and a 10 ms sleep, and until is not called
            // in those rounds. After that it stops as soon as until returns true, or at once when
            // there is no until. It never runs more than 300 rounds, about 3 seconds of sleep.
            for (int i = 0; i < 300 && (i < 5 || (until != null && !until())); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        protected static T Find<T>(Control root, string name) where T : Control
        {
            // Searches all descendants; the first match is taken, and a missing name throws at the
            // [0] index.
            return (T)root.Controls.Find(name, true)[0];
        }

        /// <summary>The window manager's part, which Xvfb has none of: tells a shown form it is active.</summary>
        protected static void Activate(Form form)
        {
            typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { EventArgs.Empty });
        }

        /// <summary>Presses a key in a control; gives whether the control refused it.</summary>
        protected static bool Press(Control control, char key)
        {
            KeyPressEventArgs e = new KeyPressEventArgs(key);
            // OnKeyPress runs the control's KeyPress handlers; Handled set by them means the key
            // was refused.
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
            return e.Handled;
        }

        /// <summary>Runs open, which shows a modal dialog, hands the dialog to drive while it is up, then closes it.</summary>
        protected static Form WhileModal(Action open, Action<Form> drive)
        {
            Form dialog = null;
            // A Windows Forms timer ticks on this thread, so it still fires while open blocks
            // inside the modal dialog's message loop.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                    if (form.Modal && dialog == null)
                    {
                        timer.Stop();
                        dialog = form;
                        drive(form);
                        // Closing the dialog ends its modal loop so open can return; a dialog
                        // drive already closed is left alone.
                        if (!form.IsDisposed)
                            form.Close();
                        return;
                    }
            };
            timer.Start();
            try
            {
                open();
            }
            finally
            {
                // The timer is disposed even when open throws; dialog stays null if no modal form
                // appeared.
                timer.Dispose();
            }
            return dialog;
        }

        protected static SMSManager Folder(SMSFolderType folder)
        {
            // A new manager per call, pointed at the test Messages folder and the given folder
            // type.
            SMSManager manager = new SMSManager();
            manager.SMSFolderPath = MessagesFolder;
            manager.MessagesFolder = folder;
            return manager;
        }

        protected static ShortMessage Seed(SMSFolderType folder, string number, string text, int read = 1, string ctid = "")
        {
            ShortMessage message = new ShortMessage();
            // Inbox and Deleted messages take the number as sender, and every folder but Inbox
            // takes it as recipient, so a Deleted message carries both.
            message.From = folder == SMSFolderType.Inbox || folder == SMSFolderType.Deleted ? number : "";
            message.To = folder == SMSFolderType.Inbox ? "" : number;
            message.SMSMessage = text;
            message.Read = read;
            message.CTID = ctid;
            // The PDU is built with the default coding scheme and class 1 whatever the folder.
            message.PDUMessage = SMSInfo.ConvertToPDU(number, text, DCScheme.def, MsgClass.Class1);
            Folder(folder).SaveMessage(message);
            // Returns the saved object, whose ID tests compare with what the folders hold.
            return message;
        }

        protected static ArrayList Messages(SMSFolderType folder)
        {
            return Folder(folder).GetMessagesArray();
        }
    }
}
