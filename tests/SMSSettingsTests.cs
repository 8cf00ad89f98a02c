/*
 * Drives the SMS settings dialog. Values are stored through the shared DataHandler before it opens
 * and checked in its controls, and the default service-centre tick fills the number from the
 * modem. OK passes the choices to the modem's settings and to GUIData.txt, while Cancel leaves
 * both alone. The last test follows saved values through to a text-mode send.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonInterfaces;
using Xunit;

namespace CyreZo.Tests
{
    public class SMSSettingsTests : PluginTest
    {
        /// <summary>
        /// Writes through the same DataHandler the dialog reads from, so a value must be stored
        /// before Open to appear in the controls.
        /// </summary>
        private static void Store(string key, string value)
        {
            GUIFuncLib.GUIFuncLib.DataHandler.WriteKey(key, value);
        }

        private static FrmSMSSettings Open()
        {
            FrmSMSSettings dialog = new FrmSMSSettings();
            dialog.Show();
            // Activation is raised by hand so any work the dialog does on activation has run
            // before a test reads its controls.
            Activate(dialog);
            return dialog;
        }

        private static string Selected(FrmSMSSettings dialog, string combo)
        {
            // Compares by ItemValue, the code stored under keys such as KeySMSValidity.
            return ((FlexListItem)Find<ComboBox>(dialog, combo).SelectedItem).ItemValue;
        }

        private static void Choose(FrmSMSSettings dialog, string combo, string value)
        {
            ComboBox box = Find<ComboBox>(dialog, combo);
            // Single throws when no item, or more than one, carries the value, so a missing code
            // fails the test instead of leaving the old selection.
            box.SelectedItem = box.Items.Cast<FlexListItem>().Single(item => item.ItemValue == value);
        }

        [Fact]
        public void DialogOpensOnTheStoredSettingsAndTicksTheDefaultServiceCentre()
        {
            Store("KeySIMSignature", "Ann");
            Store("KeySMSTelephone", "+447700900999");
            Store("FlagReqSMSStatus", "True");
            Store("KeySMSValidity", "193");
            Store("KeySMSClass", "2");
            Store("FlagUseDefaultSMSC", "True");
            FrmSMSSettings dialog = Open();
            Assert.Equal("Ann", Find<TextBox>(dialog, "txtSig").Text);
            Assert.Equal("+447700900999", Find<TextBox>(dialog, "txtSIMTelNo").Text);
            Assert.True(Find<CheckBox>(dialog, "chkReqStatus").Checked);
            Assert.Equal("193", Selected(dialog, "flexComboBoxMsgValid"));
            Assert.Equal("2", Selected(dialog, "flexComboBoxMsgClass"));
            // The default-service-centre tick is polled with Pump rather than read at once; the
            // number it brings is the SMSC from the modem's start file.
            Pump(() => Find<CheckBox>(dialog, "chkDefSMSC").Checked);
            Assert.Equal("+447700900000", Find<TextBox>(dialog, "txtSMSCNo").Text);
        }

        [Fact]
        public void UseDefaultServiceCentreFillsAndClearsTheNumber()
        {
            FrmSMSSettings dialog = Open();
            CheckBox useDefault = Find<CheckBox>(dialog, "chkDefSMSC");
            // Ticking copies the modem's service-centre number in, and unticking empties the box.
            useDefault.Checked = true;
            Assert.Equal("+447700900000", Find<TextBox>(dialog, "txtSMSCNo").Text);
            useDefault.Checked = false;
            Assert.Equal("", Find<TextBox>(dialog, "txtSMSCNo").Text);
        }

        [Fact]
        public void OKHandsTheSettingsToTheModemAndSavesThemCancelChangesNothing()
        {
            FrmSMSSettings dialog = Open();
            Find<TextBox>(dialog, "txtSMSCNo").Text = "+441234567";
            Find<CheckBox>(dialog, "chkReqStatus").Checked = true;
            Choose(dialog, "flexComboBoxMsgValid", "11");
            Choose(dialog, "flexComboBoxMsgClass", "3");
            Find<TextBox>(dialog, "txtSig").Text = "Bob";
            Find<Button>(dialog, "imgButtonOk").PerformClick();
            Assert.Equal("The SMS settings have been saved.", shown.Last());
            Assert.True(dialog.IsDisposed);
            // Object arrays compare element by element with their runtime types, so this also pins
            // the message class to an int and the validity period to a byte converted from the
            // chosen codes.
            Assert.Equal(new object[] { "+441234567", 3, true, (byte)11 },
                         new object[] { modem.Settings.ServiceCentreNo, modem.Settings.MessageClass, modem.Settings.RequestSMSDelivery, modem.Settings.ValidityPeriod });
            // Reading GUIData.txt from disk checks that OK wrote the settings out.
            string saved = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GUIData.txt"));
            Assert.Contains("KeySIMSignature=Bob", saved);
            Assert.Contains("KeySMSClass=3", saved);

            // A second dialog whose edits are cancelled must leave both the stored signature and
            // the modem's settings as OK left them.
            FrmSMSSettings cancelled = Open();
            Find<TextBox>(cancelled, "txtSig").Text = "Changed";
            Find<Button>(cancelled, "imgButtonCancel").PerformClick();
            Assert.True(cancelled.IsDisposed);
            Assert.Equal("Bob", GUIFuncLib.GUIFuncLib.DataHandler.ReadKey("KeySIMSignature"));
            Assert.Equal("+441234567", modem.Settings.ServiceCentreNo);
        }

        [Fact]
        public void SavedValidityAndClassComeBackAndSendingUsesThem()
        {
            FrmSMSSettings dialog = Open();
            Choose(dialog, "flexComboBoxMsgValid", "196");
            Choose(dialog, "flexComboBoxMsgClass", "0");
            Find<CheckBox>(dialog, "chkReqStatus").Checked = true;
            Find<Button>(dialog, "imgButtonOk").PerformClick();

            FrmSMSSettings reopened = Open();
            Assert.Equal("196", Selected(reopened, "flexComboBoxMsgValid"));
            Assert.Equal("0", Selected(reopened, "flexComboBoxMsgClass"));

            // Text mode makes the modem write the class and delivery-report flag to Console, which
            // PluginTest redirects into output.
            modem.PDUMode = false;
            Seed(SMSFolderType.Outbox, "+447700900123", "Hi");
            plugin.PerformAct(800, new object[] { "SMSTHREADSTART" });
            Assert.Contains("class 0, delivery report True: Hi", output.ToString());
        }
    }
}
