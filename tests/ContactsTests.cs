using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace CyreZo.Tests
{
    public class ContactsTests : PluginTest
    {
        /// <summary>
        /// Shown modelessly, so the call returns at once and the caller can click the dialog's
        /// buttons itself; true opens it for export, false for import.
        /// </summary>
        private static ImportExportFromSim Open(bool export)
        {
            ImportExportFromSim dialog = new ImportExportFromSim(export);
            dialog.Show();
            return dialog;
        }

        /// <summary>
        /// Each line of the contacts file is one tab-separated contact, name first and number
        /// second; for example "Dan\t+447700900102\t\t\tSIMANDPHONE" gives "Dan +447700900102".
        /// </summary>
        private static string[] HostContacts()
        {
            return File.ReadAllLines(ContactsFile).Select(line => line.Split('\t')[0] + " " + line.Split('\t')[1]).ToArray();
        }

        /// <summary>
        /// The SIM phonebook as "name number" strings, in stored order.
        /// </summary>
        private string[] Phonebook()
        {
            return modem.Phonebook.Select(entry => entry.Key + " " + entry.Value).ToArray();
        }

        [Fact]
        public void ExportCopiesEachHostContactToTheSIM()
        {
            // The SIM already holds Alice, so the expected phonebook is Alice followed by the
            // host's contacts in file order: Carol, then the appended Dan.
            File.AppendAllText(ContactsFile, "Dan\t+447700900102\t\t\tSIMANDPHONE\n");
            ImportExportFromSim dialog = Open(true);
            // One button, named btnCancel, carries the action word (Export here, Import below)
            // until a run starts, and reads Cancel while the run is going on.
            Button button = Find<Button>(dialog, "btnCancel");
            Assert.Equal("Export", button.Text);
            button.PerformClick();
            // A finished run closes the dialog.
            Assert.True(dialog.IsDisposed);
            Assert.Equal(new[] { "Alice +447700900001", "Carol +44 (7700) 900-101", "Dan +447700900102" }, Phonebook());
        }

        [Fact]
        public void ImportAsksAboutANameTheHostHasAndSaysHowManyWereAdded()
        {
            // This Carol has a different number from the host's Carol, so the question is raised
            // by the name alone.
            modem.Phonebook.Add(new DictionaryEntry("Carol", "+447700900555"));
            // Yes to the question skips Carol, so only Alice is imported: one contact added, and
            // Alice appended after Carol in the file.
            answers.Enqueue(DialogResult.Yes);
            ImportExportFromSim dialog = Open(false);
            Assert.Equal("Import", Find<Button>(dialog, "btnCancel").Text);
            Find<Button>(dialog, "btnCancel").PerformClick();
            Assert.Equal(new[] { "Carol: this contact already exists. Skip it?", "Contacts added: 1" }, shown);
            Assert.Equal(new[] { "Carol +44 (7700) 900-101", "Alice +447700900001" }, HostContacts());

            // Now both SIM names are in the file, so two questions come; No to each imports both,
            // giving a second Alice and a Carol with the SIM's number, so No adds a duplicate name
            // rather than replacing the existing one.
            answers.Enqueue(DialogResult.No);
            answers.Enqueue(DialogResult.No);
            Find<Button>(Open(false), "btnCancel").PerformClick();
            Assert.Equal("Contacts added: 2", shown.Last());
            Assert.Equal(new[] { "Carol +44 (7700) 900-101", "Alice +447700900001", "Alice +447700900001", "Carol +447700900555" }, HostContacts());
        }

        [Fact]
        public void CancelStopsTheRunAtTheNextContact()
        {
            // Two more host contacts give the run steps after Carol, so a cancel can land partway
            // through.
            File.AppendAllText(ContactsFile, "Dan\t1\t\t\tSIMANDPHONE\nEve\t2\t\t\tSIMANDPHONE\n");
            ImportExportFromSim dialog = Open(true);
            Button button = Find<Button>(dialog, "btnCancel");
            // The handler sits in a private field, reached by reflection under the name
            // impexpHandler; renaming that field breaks this test.
            ImportExportHandler handler = (ImportExportHandler)typeof(ImportExportFromSim)
                .GetField("impexpHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
            // Fires after each contact, while the button reads Cancel; the click is posted with
            // BeginInvoke so that it runs from the dialog's message loop, after the handler
            // returns, and not inside it.
            handler.TaskCompleted += delegate (byte percent, ref bool cancel)
            {
                Assert.Equal("Cancel", button.Text);
                dialog.BeginInvoke(new MethodInvoker(button.PerformClick));
            };
            button.PerformClick();
            // Carol and Dan are copied and Eve is not: the run stops one contact after the first
            // posted click.
            Assert.Equal(new[] { "Alice +447700900001", "Carol +44 (7700) 900-101", "Dan 1" }, Phonebook());
        }

        [Fact]
        public void SMSWindowSaysWhenThereIsNoSIMOrNoSIMDevice()
        {
            // 800 is the plug-in's own act code; "SHOWSMSFORM" opens the SMS window as the host's
            // single client.
            plugin.PerformAct(800, new object[] { "SHOWSMSFORM" });
            Form window = host.Clients.Single();
            // With no card, both Updates and Send SMS report it, yet Send SMS still opens the
            // compose form modally, which WhileModal hands back.
            modem.CardPresent = false;
            Find<Button>(window, "flexButtonUpdates").PerformClick();
            Form compose = WhileModal(Find<Button>(window, "flexButtonSendSMS").PerformClick, delegate { });
            Assert.IsType<FrmSendSMS>(compose);
            // With no active device, both buttons give the GPRS message instead of the card
            // message.
            GUIFuncLib.GUIFuncLib.ActiveDevice = null;
            Find<Button>(window, "flexButtonUpdates").PerformClick();
            Find<Button>(window, "flexButtonSendSMS").PerformClick();
            Assert.Equal(new[] { "No SIM card is present.", "No SIM card is present.",
                                 "This needs a GPRS capable device with a SIM.", "This needs a GPRS capable device with a SIM." }, shown);
        }

        [Fact]
        public void ComposeListsTheHostContactsAndPhonebookAsksTheHost()
        {
            // The tree lists the host contacts; with only Carol in the file it has one node, whose
            // Tag is a Contact.
            FrmSendSMS compose = new FrmSendSMS();
            compose.Show();
            TreeView tree = Find<TreeView>(compose, "tvwContacts");
            TreeNode carol = tree.Nodes.Cast<TreeNode>().Single();
            Assert.Equal("Carol", ((Contact)carol.Tag).ContactName);
            // OnMouseMove is protected, so it is invoked by reflection at a point two pixels
            // inside Carol's node to stand for a hover; the tooltip, kept in the private field
            // tpContact, then shows her number exactly as written in the file.
            typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.None, 0, carol.Bounds.X + 2, carol.Bounds.Y + 2, 0) });
            ToolTip tip = (ToolTip)typeof(FrmSendSMS).GetField("tpContact", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(compose);
            Assert.Equal("+44 (7700) 900-101", tip.GetToolTip(tree));

            // The Phonebook button leaves the work to the host: it asks the host for its Contacts
            // act, once.
            plugin.PerformAct(800, new object[] { "SHOWSMSFORM" });
            Find<Button>(host.Clients.Single(), "flexButtonPhonebook").PerformClick();
            Assert.Equal(1, host.ContactActs);
        }
    }
}
