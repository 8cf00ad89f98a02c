/*
 * Exercises the SMS window, the compose form and the outbox pass over message folders seeded on
 * disk. The window is opened through the plug-in's SHOWSMSFORM act and found as the host's last
 * MDI client. Helpers move the folder grid's current row, click into it through the protected
 * mouse handler, and press buttons followed by a Pump. Compose forms are shown non-modally and
 * filled directly, except where a host act opens one modally and WhileModal drives it. Outcomes
 * are read back from the folder files, from captured Console output and from what the test host
 * recorded.
 */
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonInterfaces;
using Xunit;

namespace CyreZo.Tests
{
    public class SMSTests : PluginTest
    {
        private FrmSMS OpenSMSWindow()
        {
            plugin.PerformAct(800, new object[] { "SHOWSMSFORM" });
            // ShowMDIClient appends every form it shows, so the last entry is the window this act
            // just opened.
            return (FrmSMS)host.Clients.Last();
        }

        private static DataGrid Grid(FrmSMS window) { return Find<DataGrid>(window, "dgFolder"); }

        private static int Rows(FrmSMS window)
        {
            // Anything other than a DataView as the data source counts as no rows.
            DataView view = Grid(window).DataSource as DataView;
            return view == null ? 0 : view.Count;
        }

        private static void Select(FrmSMS window, int row)
        {
            // The column alternates between 1 and 2 against the current cell, so every call moves
            // the current cell even when the row is already current; from (0, 1), Select(window,
            // 0) goes to (0, 2).
            Grid(window).CurrentCell = new DataGridCell(row, Grid(window).CurrentCell.ColumnNumber == 1 ? 2 : 1);
        }

        private static void ClickRow(FrmSMS window, int row)
        {
            // Sends a left-button mouse-down 2 pixels inside the row's second column through the
            // protected OnMouseDown, so the grid resolves the row from the point as for a real
            // click instead of being told it as Select does.
            Rectangle cell = Grid(window).GetCellBounds(row, 1);
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Grid(window), new object[] { new MouseEventArgs(MouseButtons.Left, 1, cell.X + 2, cell.Y + 2, 0) });
        }

        private static void Click(FrmSMS window, string button)
        {
            Find<Button>(window, button).PerformClick();
            // Pumps after the click so work the click queued has run before the test looks.
            Pump();
        }

        private FrmSendSMS Compose(string numbers, string text, bool concatenate)
        {
            FrmSendSMS compose = new FrmSendSMS();
            compose.Show();
            Find<CheckBox>(compose, "chkConcMsg").Checked = concatenate;
            Find<TextBox>(compose, "txtPhoneNo").Text = numbers;
            Find<TextBox>(compose, "txtMessage").Text = text;
            return compose;
        }

        private static void Send(FrmSendSMS compose, string button = "imgButtonSend")
        {
            Find<Button>(compose, button).PerformClick();
            // Waits, up to Pump's limit, for the form to close itself after sending; it does not
            // fail if the form stays open.
            Pump(() => compose.IsDisposed);
        }

        [Fact]
        public void SMSWindowListsEachFolderAndMarksTheSelectedInboxMessageRead()
        {
            // Two unread Inbox messages; row 1 is used to watch its first-column font before and
            // after it is selected.
            Seed(SMSFolderType.Inbox, "+447700900101", "Lunch at one?", read: 0);
            Seed(SMSFolderType.Inbox, "+447700900102", "Meeting moved", read: 0);
            Seed(SMSFolderType.Outbox, "+447700900103", "Out");
            Seed(SMSFolderType.Sent, "+447700900104", "Sent one");
            Seed(SMSFolderType.Sent, "+447700900105", "Sent two");
            FrmSMS window = OpenSMSWindow();
            Assert.Equal("Inbox", Find<Label>(window, "label1").Text);
            Assert.Equal(2, Rows(window));
            Font painted = null;
            DataGridFlatTextBoxColumn from = (DataGridFlatTextBoxColumn)Grid(window).TableStyles[0].GridColumnStyles[0];
            // The handler keeps the font chosen for row 1 only; Refresh plus Pump repaints the
            // grid so the event fires.
            from.FormatCellEvent += delegate (object sender, DataGridFlatTextBoxEventArgs e) { if (e.Row == 1) painted = e.CellFont; };
            Grid(window).Refresh();
            Pump(() => painted != null);
            Assert.True(painted.Bold);

            // Selecting row 1 shows its text and number, marks only it read (Read values become 0,
            // 1), leaves one unread mail for the host and records event 50409.
            Select(window, 1);
            Assert.Equal("Meeting moved", Find<TextBox>(window, "txtMessage").Text);
            Assert.Equal("+447700900102", Find<Label>(window, "txtPhoneNos").Text);
            Assert.True(Find<Button>(window, "imgButtonReply").Visible && Find<Button>(window, "imgButtonDelete").Visible);
            Assert.Equal(new[] { 0, 1 }, Messages(SMSFolderType.Inbox).Cast<ShortMessage>().Select(m => m.Read));
            Assert.Equal(1, host.UnreadMails);
            Assert.Contains(50409, host.NetworkEvents);
            painted = null;
            Grid(window).Refresh();
            Pump(() => painted != null);
            Assert.False(painted.Bold);

            // Clicks the folder buttons in this order and records each list's size: Outbox 1,
            // Draft 0, Sent Items 2, Deleted Items 0.
            int[] counts = new[] { "flexButtonOutbox", "flexButtonDraft", "flexButtonSentItems", "flexButtonDeleteItems" }
                .Select(b => { Click(window, b); return Rows(window); }).ToArray();
            Assert.Equal(new[] { 1, 0, 2, 0 }, counts);
            Click(window, "flexButtonSentItems");
            Select(window, 0);
            Assert.False(Find<Button>(window, "imgButtonReply").Visible);
            Assert.Equal("&Forward", Find<Button>(window, "imgButtonForward").Text);
        }

        [Fact]
        public void ClickInAShorterFolderListedAfterALowRowWasSelectedShowsTheClickedMessage()
        {
            foreach (string text in new[] { "one", "two", "three", "four" })
                Seed(SMSFolderType.Inbox, "+447700900101", text);
            Seed(SMSFolderType.Sent, "+447700900102", "sent");
            FrmSMS window = OpenSMSWindow();
            // Row 3 is current in the four-row Inbox when the one-row Sent Items list replaces it;
            // the click on row 0 must then show that list's message.
            Select(window, 3);
            Click(window, "flexButtonSentItems");
            ClickRow(window, 0);
            Assert.Equal("sent", Find<TextBox>(window, "txtMessage").Text);
        }

        [Fact]
        public void EmptyFolderListTakesFocusTabAndEscapeAndTheNextFolderStillShowsTheClickedMessage()
        {
            Seed(SMSFolderType.Inbox, "+447700900101", "one");
            FrmSMS window = OpenSMSWindow();
            Click(window, "flexButtonOutbox");
            Assert.Equal(0, Rows(window));
            Assert.True(Grid(window).Focus());
            foreach (Keys key in new[] { Keys.Tab, Keys.Escape })
            {
                // 0x100 is WM_KEYDOWN; Tab and Escape go to the empty grid through
                // PreProcessMessage, and the Inbox list shown afterwards must still answer a click
                // on its row.
                Message down = Message.Create(Grid(window).Handle, 0x100, (System.IntPtr)(int)key, System.IntPtr.Zero);
                Grid(window).PreProcessMessage(ref down);
            }
            Find<Button>(window, "flexButtonInbox").Focus();
            Click(window, "flexButtonInbox");
            ClickRow(window, 0);
            Assert.Equal("one", Find<TextBox>(window, "txtMessage").Text);
        }

        [Fact]
        public void FolderFileKeepsTheFieldOrderAndTheIDOfAMovedMessage()
        {
            ShortMessage seeded = Seed(SMSFolderType.Inbox, "+447700900101", "Hi");
            Seed(SMSFolderType.Inbox, "+447700900102", "Hi again", ctid: "x|1|1");
            DataSet folder = new DataSet();
            // Reads the folder file back as XML; the chosen columns hold, in order, the number, an
            // empty field, 1 as Seed's default read value, the text, the ID, an empty field, the
            // string def and the empty CTID.
            folder.ReadXml(Folder(SMSFolderType.Inbox).GetMessagesXML());
            object[] fields = folder.Tables[0].Rows[0].ItemArray;
            Assert.Equal(new object[] { "+447700900101", "", "1", "Hi", seeded.ID, "", "def", "" },
                         new[] { 0, 1, 3, 4, 5, 6, 8, 10 }.Select(i => fields[i]));
            // Each saved message gets its own ID, and index 10 carries the CTID given to Seed.
            Assert.NotEqual(seeded.ID, folder.Tables[0].Rows[1].ItemArray[5]);
            Assert.Equal("x|1|1", folder.Tables[0].Rows[1].ItemArray[10]);

            FrmSMS window = OpenSMSWindow();
            Select(window, 0);
            Click(window, "imgButtonDelete");
            // Deleting moves the message into Deleted Items with the ID it had in the Inbox.
            Assert.Equal(seeded.ID, ((ShortMessage)Assert.Single(Messages(SMSFolderType.Deleted))).ID);
        }

        [Fact]
        public void ComposeFromTheHostPutsTheMessageIntoTheOutbox()
        {
            List<Thread> threads = new List<Thread>();
            // The OpenSendSMS_ act with a number opens the compose form modally with that number
            // filled in; the drive step types the text, records each change of the Send button's
            // Enabled flag and sends.
            Form dialog = WhileModal(() => plugin.PerformAct(800, new object[] { "OpenSendSMS_+447700900123" }), delegate (Form compose)
            {
                Assert.Equal("+447700900123", Find<TextBox>(compose, "txtPhoneNo").Text);
                Find<TextBox>(compose, "txtMessage").Text = "See you at six";
                Assert.Equal("736 ", Find<Label>(compose, "lblLeft").Text);
                Find<Button>(compose, "imgButtonSend").EnabledChanged += delegate { threads.Add(Thread.CurrentThread); };
                Send((FrmSendSMS)compose);
            });
            Assert.IsType<FrmSendSMS>(dialog);
            // Exactly two Enabled changes happen during the send, both on the test's own thread,
            // which is also the thread running the modal loop.
            Assert.Equal(new[] { Thread.CurrentThread, Thread.CurrentThread }, threads);
            ShortMessage sent = (ShortMessage)Assert.Single(Messages(SMSFolderType.Outbox));
            Assert.Equal("+447700900123", sent.To);
            Assert.Equal("See you at six", sent.SMSMessage);
        }

        [Fact]
        public void ContactTreeAndNumberBoxTakeOnlyNumbers()
        {
            FrmSendSMS compose = new FrmSendSMS();
            compose.Show();
            TreeView contacts = Find<TreeView>(compose, "tvwContacts");
            // The tree holds the single contact from the Contacts file PluginTest writes; Enter on
            // it puts the number into the box without the spaces, parentheses and hyphen it is
            // stored with.
            TreeNode carol = Assert.Single(contacts.Nodes.Cast<TreeNode>());
            Assert.Equal("Carol", carol.Text);
            contacts.SelectedNode = carol;
            Press(contacts, '\r');
            Assert.Equal("+447700900101", Find<TextBox>(compose, "txtPhoneNo").Text);
            // Press returns true when the box refused the key: digits, the ; separator, + and
            // Backspace are accepted, a letter and a space are refused.
            Assert.Equal(new[] { false, false, false, false, true, true },
                         new[] { '7', ';', '+', '\b', 'a', ' ' }.Select(key => Press(Find<TextBox>(compose, "txtPhoneNo"), key)));
        }

        [Fact]
        public void LongMessageIsSplitIntoPartsWithTheSignatureForEachNumber()
        {
            GUIFuncLib.GUIFuncLib.DataHandler.WriteKey("KeySIMSignature", "Ann");
            // A hundred characters go to two numbers without concatenation. Each number gets its
            // own three parts, each starting with an (n of 3) header and the signature. The first
            // part carries 45 of the characters and the three together all 100.
            string text = new string('a', 100);
            FrmSendSMS compose = Compose("111;222", text, false);
            Assert.Equal("650(3)", Find<Label>(compose, "lblLeft").Text);
            Send(compose);
            ShortMessage[] parts = Messages(SMSFolderType.Outbox).Cast<ShortMessage>().ToArray();
            Assert.Equal(new[] { "111", "111", "111", "222", "222", "222" }, parts.Select(p => p.To));
            Assert.Equal("(1 of 3)->From: (Ann)  " + new string('a', 45), parts[0].SMSMessage);
            Assert.Equal(100, parts.Take(3).Sum(p => p.SMSMessage.Count(c => c == 'a')));
            // Parts of a message that is not concatenated carry no CTID.
            Assert.All(parts, p => Assert.Equal("", p.CTID));
        }

        [Fact]
        public void ConcatenatedMessageIsSavedAsPDUPartsMarkedWithOneCTID()
        {
            FrmSendSMS compose = Compose("+447700900123", new string('b', 150), true);
            Send(compose);
            ShortMessage[] parts = Messages(SMSFolderType.Outbox).Cast<ShortMessage>().ToArray();
            Assert.Equal(3, parts.Length);
            // The CTID joins the shared id, the part count and the part's number with |, and the
            // 150 characters come back whole from the parts with nothing added.
            string id = parts[0].CTID.Split('|')[0];
            Assert.Equal(new[] { id + "|3|1", id + "|3|2", id + "|3|3" }, parts.Select(p => p.CTID));
            Assert.Equal(new string('b', 150), string.Concat(parts.Select(p => p.SMSMessage)));
            Assert.All(parts, p => Assert.StartsWith("0041000C9144770009103200", p.PDUMessage));
        }

        [Fact]
        public void MessageThatCantBeBuiltIsNotSavedAndTheFormStaysOpen()
        {
            // An empty message class makes building the message fail; the ArgumentException ends
            // up in the redirected Console.Error and the form stays open.
            GUIFuncLib.GUIFuncLib.DataHandler.WriteKey("KeySMSClass", "");
            FrmSendSMS compose = Compose("+447700900123", "Hello", false);
            Button send = Find<Button>(compose, "imgButtonSend");
            send.PerformClick();
            // Waits for Send to be enabled again, then pumps once more so any close that would
            // follow has had its chance.
            Pump(() => send.Enabled);
            Pump();
            Assert.False(compose.IsDisposed);
            Assert.Null(Folder(SMSFolderType.Outbox).GetMessages());
            Assert.Contains("ERROR [CyreZo] System.ArgumentException", errors.ToString());
        }

        [Fact]
        public void SaveKeepsTheMessageInDraft()
        {
            // The Save button stores the message in Draft, not the Outbox; the stored text is
            // trimmed before comparison.
            Send(Compose("111", "later", false), "imgButtonSave");
            Assert.Equal("later", ((ShortMessage)Assert.Single(Messages(SMSFolderType.Draft))).SMSMessage.Trim());
            Assert.Null(Folder(SMSFolderType.Outbox).GetMessages());
        }

        [Fact]
        public void OutboxIsSentThroughTheModemIntoSentItems()
        {
            ShortMessage waiting = Seed(SMSFolderType.Outbox, "+447700900123", "Hello");
            ShortMessage next = Seed(SMSFolderType.Outbox, "+447700900124", "Hello again");
            // The assertions follow the act directly, so the outbox pass has finished by the time
            // PerformAct returns.
            plugin.PerformAct(800, new object[] { "SMSTHREADSTART" });
            Assert.Empty(Messages(SMSFolderType.Outbox));
            // Each sent message takes the modem's reference as its MSGID, 1 and 2 in sending
            // order, and the modem is given the PDU stored at seeding.
            Assert.Equal(new[] { "1", "2" }, Messages(SMSFolderType.Sent).Cast<ShortMessage>().Select(m => m.MSGID));
            Assert.Contains("Modem: sent PDU " + waiting.PDUMessage + " (reference 1)", output.ToString());
            Assert.Contains("Modem: sent PDU " + next.PDUMessage + " (reference 2)", output.ToString());
            Assert.Equal(1, SMSThread.OutboxStatus);
            Assert.Contains(50408, host.NetworkEvents);
        }

        [Fact]
        public void TextModeSendsTheNumberAndTextWithTheSavedClassAndReport()
        {
            modem.PDUMode = false;
            GUIFuncLib.GUIFuncLib.DataHandler.WriteKey("KeySMSClass", "2");
            GUIFuncLib.GUIFuncLib.DataHandler.WriteKey("FlagReqSMSStatus", "True");
            Seed(SMSFolderType.Outbox, "+447700900123", "Hello");
            plugin.PerformAct(800, new object[] { "SMSTHREADSTART" });
            // In text mode the modem receives the number and text with the class and report flag
            // read from the stored settings.
            Assert.Contains("Modem: sent to +447700900123, class 2, delivery report True: Hello (reference 1)", output.ToString());
            Assert.Equal("+447700900123", ((ShortMessage)Assert.Single(Messages(SMSFolderType.Sent))).To);
        }

        [Fact]
        public void MessageThatCantBeSentIsMarkedFailedAndTriedOnALaterPass()
        {
            Seed(SMSFolderType.Outbox, "+447700900123", "Hello");
            Seed(SMSFolderType.Outbox, "+447700900124", "Hello again");
            modem.NetworkUp = false;
            plugin.PerformAct(800, new object[] { "SMSTHREADSTART" });
            Assert.Contains("WARNING [CyreZo] Network unavailable", errors.ToString());
            // With the network down each message stays in the Outbox marked Failed and a warning
            // is logged; the next pass, with the network back, sends both.
            Assert.Equal(new[] { "Failed", "Failed" }, Messages(SMSFolderType.Outbox).Cast<ShortMessage>().Select(m => m.MSGID));

            modem.NetworkUp = true;
            plugin.PerformAct(800, new object[] { "SMSTHREADSTART" });
            Assert.Empty(Messages(SMSFolderType.Outbox));
            Assert.Equal(2, Messages(SMSFolderType.Sent).Count);
        }

        [Fact]
        public void MessageIsNotSentWhileTheSIMWaitsForItsPIN()
        {
            Seed(SMSFolderType.Outbox, "+447700900123", "Hello");
            modem.WaitsForPin = true;
            plugin.PerformAct(800, new object[] { "SMSTHREADSTART" });
            // A card waiting for its PIN gets the same Failed mark, and nothing reaches the modem.
            Assert.Equal("Failed", ((ShortMessage)Assert.Single(Messages(SMSFolderType.Outbox))).MSGID);
            Assert.DoesNotContain("Modem: sent", output.ToString());
        }

        [Fact]
        public void ReplyAndForwardOpenComposeAndADraftIsSent()
        {
            Seed(SMSFolderType.Inbox, "+447700900101", "Are you in?");
            FrmSMS window = OpenSMSWindow();
            Select(window, 0);
            string replyTo = null, forwarded = null;
            // Reply fills the number from the selected message's sender, Forward fills the text;
            // WhileModal closes each dialog after its box is read.
            WhileModal(() => Click(window, "imgButtonReply"), compose => replyTo = Find<TextBox>(compose, "txtPhoneNo").Text);
            Select(window, 0);
            WhileModal(() => Click(window, "imgButtonForward"), compose => forwarded = Find<TextBox>(compose, "txtMessage").Text);
            Assert.Equal("+447700900101", replyTo);
            Assert.Equal("Are you in?", forwarded);
            // A message saved with only To set, and no From, must still give Reply a number.
            ShortMessage numberOnly = new ShortMessage();
            numberOnly.To = "+447700900155";
            numberOnly.SMSMessage = "Call me back";
            Folder(SMSFolderType.Inbox).SaveMessage(numberOnly);
            Click(window, "flexButtonInbox");
            Select(window, 1);
            WhileModal(() => Click(window, "imgButtonReply"), compose => replyTo = Find<TextBox>(compose, "txtPhoneNo").Text);
            Assert.Equal("+447700900155", replyTo);

            Seed(SMSFolderType.Draft, "+447700900102", "Draft text");
            Click(window, "flexButtonDraft");
            Select(window, 0);
            // In Draft the Forward button sends: the draft goes to the Outbox and a confirmation
            // is shown, and Pump waits until the Outbox has messages.
            Click(window, "imgButtonForward");
            Pump(() => Folder(SMSFolderType.Outbox).GetMessages() != null);
            Assert.Contains("Draft text", ((ShortMessage)Assert.Single(Messages(SMSFolderType.Outbox))).SMSMessage);
            Assert.Contains("The draft has been put into the Outbox.", shown);
        }

        [Fact]
        public void DeleteMovesToDeletedItemsWhereItIsRemovedForGood()
        {
            Seed(SMSFolderType.Inbox, "+447700900101", "one");
            Seed(SMSFolderType.Inbox, "+447700900102", "two");
            FrmSMS window = OpenSMSWindow();
            Select(window, 0);
            // A delete in the Inbox moves the message to Deleted Items; a delete there removes it
            // for good.
            Click(window, "imgButtonDelete");
            Assert.Equal(1, Rows(window));
            Click(window, "flexButtonDeleteItems");
            Assert.Equal(1, Rows(window));
            Select(window, 0);
            Click(window, "imgButtonDelete");
            Assert.Empty(Messages(SMSFolderType.Deleted));

            Seed(SMSFolderType.Deleted, "+447700900103", "three");
            Seed(SMSFolderType.Deleted, "+447700900104", "four");
            Click(window, "flexButtonDeleteItems");
            Select(window, 0);
            // In Deleted Items the Forward button empties the folder after a confirmation: No
            // keeps both rows, Yes removes them all.
            answers.Enqueue(DialogResult.No);
            Click(window, "imgButtonForward");
            Assert.Equal(2, Rows(window));
            answers.Enqueue(DialogResult.Yes);
            Click(window, "imgButtonForward");
            Assert.Equal("Delete all messages in Deleted Items?", shown.Last());
            Assert.Empty(Messages(SMSFolderType.Deleted));
        }

        [Fact]
        public void DeleteAllLeavesNoDeletedMessageDrawnInTheEmptiedList()
        {
            Seed(SMSFolderType.Deleted, "+447700900103", "three");
            FrmSMS window = OpenSMSWindow();
            Click(window, "flexButtonDeleteItems");
            Select(window, 0);
            // The first row's bounds are taken while it is still drawn; after the folder is
            // emptied, a pixel 2 pixels inside them must be the grid's background colour.
            Rectangle firstRow = Grid(window).GetCellBounds(0, 0);
            Bitmap list = new Bitmap(Grid(window).Width, Grid(window).Height);
            Grid(window).DrawToBitmap(list, Grid(window).ClientRectangle);
            answers.Enqueue(DialogResult.Yes);
            Click(window, "imgButtonForward");
            Grid(window).DrawToBitmap(list, Grid(window).ClientRectangle);
            Assert.Equal(Grid(window).BackgroundColor.ToArgb(), list.GetPixel(firstRow.X + 2, firstRow.Y + 2).ToArgb());
        }

        [Fact]
        public void PartsOfAConcatenatedMessageAreDeletedTogetherAndAnIncompleteSetIsRefused()
        {
            Seed(SMSFolderType.Inbox, "+447700900101", "first ", ctid: "m1|2|1");
            Seed(SMSFolderType.Inbox, "+447700900101", "second", ctid: "m1|2|2");
            Seed(SMSFolderType.Inbox, "+447700900102", "lonely", ctid: "m2|2|1");
            FrmSMS window = OpenSMSWindow();
            // Row 2 is the only part present of a two-part message, so the delete is refused and
            // all three rows stay.
            Select(window, 2);
            answers.Enqueue(DialogResult.Yes);
            Click(window, "imgButtonDelete");
            Assert.Equal("Some parts of this concatenated message are missing: it can't be deleted.", shown.Last());
            Assert.Equal(3, Rows(window));

            // Row 0 is one part of a complete pair: both parts go to Deleted Items together,
            // leaving the lone part in the Inbox.
            Select(window, 0);
            answers.Enqueue(DialogResult.Yes);
            Click(window, "imgButtonDelete");
            Assert.Equal(new[] { "m2|2|1" }, Messages(SMSFolderType.Inbox).Cast<ShortMessage>().Select(m => m.CTID));
            Assert.Equal(new[] { "m1|2|1", "m1|2|2" }, Messages(SMSFolderType.Deleted).Cast<ShortMessage>().Select(m => m.CTID));
        }
    }
}
