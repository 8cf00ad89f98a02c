/*
 * Drives the SIM PIN dialog in its Enter, Enter PUK, Enable, Disable and Change modes against the
 * test modem, whose start file in PluginTest sets PIN 1234, PUK 12345678 and the lock on. Each
 * test fills the boxes and clicks the one button through Submit. It then checks the messages
 * collected in shown, whether the dialog disposed itself, and the modem's resulting state.
 */
using System.Linq;
using System.Windows.Forms;
using ApplicationConstants;
using ClientInterfaces;
using Xunit;

namespace CyreZo.Tests
{
    public class SIMPinTests : PluginTest
    {
        /// <summary>
        /// Shows the dialog without blocking, so the test can set its controls and click its button
        /// directly on the same thread.
        /// </summary>
        private FrmSIMPin Open(string option)
        {
            FrmSIMPin dialog = new FrmSIMPin(option);
            dialog.Show();
            return dialog;
        }

        /// <summary>Fills the boxes that are given, ticks the box when asked, and clicks the dialog's button.</summary>
        private static void Submit(FrmSIMPin dialog, string pin, string confirm = null, string newPin = null, bool tick = true)
        {
            // The tick is set on every call and defaults to true, so the Enable and Disable
            // confirmations pass unless a test passes false.
            Find<CheckBox>(dialog, "chkSIMPin").Checked = tick;
            Find<TextBox>(dialog, "txtSIMPin").Text = pin;
            // A null argument leaves the box untouched, so it keeps whatever an earlier call typed
            // into it.
            if (confirm != null)
                Find<TextBox>(dialog, "txtSIMPinConf").Text = confirm;
            if (newPin != null)
                Find<TextBox>(dialog, "txtNewPin").Text = newPin;
            Find<Button>(dialog, "imgButtonOption").PerformClick();
        }

        [Fact]
        public void RightPINUnlocksTheCardAndClosesAWrongOneStays()
        {
            // Puts the card in the state where it waits for its PIN; 1111 below is wrong against
            // the configured 1234.
            modem.WaitsForPin = true;
            FrmSIMPin dialog = Open(Common.Enter);
            Submit(dialog, "1111");
            Assert.Equal("Invalid PIN.", shown.Last());
            Assert.False(dialog.IsDisposed);
            Submit(dialog, "1234");
            Assert.True(dialog.IsDisposed);
            Assert.True(modem.SIMStatus.getStatus(SIMStateType.Ready));
            // SettingsMenu is null until the plug-in calls checkSettingsMenu, so True here means
            // the unlock enabled the host's settings menu.
            Assert.True(host.SettingsMenu);
        }

        [Fact]
        public void ThirdWrongPINTurnsTheDialogIntoThePUKForm()
        {
            modem.WaitsForPin = true;
            FrmSIMPin dialog = Open(Common.Enter);
            Submit(dialog, "1111");
            Submit(dialog, "2222");
            // After two wrong PINs the form is still in Enter mode; only the third switches it to
            // the PUK form with the second box shown.
            Assert.Equal("&Enter", Find<Button>(dialog, "imgButtonOption").Text);
            Submit(dialog, "3333");
            Assert.Equal("&Enter PUK", Find<Button>(dialog, "imgButtonOption").Text);
            Assert.True(Find<TextBox>(dialog, "txtSIMPinConf").Visible);
            Assert.False(dialog.IsDisposed);
            Assert.True(modem.SIMStatus.getStatus(SIMStateType.SIM_STATE_PIN_LOCKED));
        }

        [Fact]
        public void RightPUKSetsTheNewPINAndAWrongOneIsRefused()
        {
            // Three wrong PINs given straight to the modem block the card before the dialog opens
            // in PUK mode.
            for (int i = 0; i < 3; i++)
                modem.EnterCredentials("0000", "");
            FrmSIMPin dialog = Open(Common.Enter_PUK);
            // In PUK mode the first box carries the new PIN and the second the PUK: 11111111 is
            // not the configured 12345678, and after the right PUK the modem's PIN becomes 4321.
            Submit(dialog, "4321", "11111111");
            Assert.Equal("Invalid PUK.", shown.Last());
            Assert.False(dialog.IsDisposed);
            Submit(dialog, "4321", "12345678");
            Assert.True(dialog.IsDisposed);
            Assert.True(modem.SIMStatus.getStatus(SIMStateType.Ready));
            Assert.Equal("4321", modem.Pin);
        }

        [Fact]
        public void EnableChecksTheBoxAndThePINsBeforeTheCardDoes()
        {
            modem.PinLock = false;
            FrmSIMPin dialog = Open(Common.Enable);
            // Each attempt fails on one condition: box not ticked, a two-digit PIN, PINs that
            // differ, and a PIN the card rejects because it is not 1234. Comparing the whole list
            // proves each attempt showed exactly one message and none turned the lock on.
            Submit(dialog, "1234", "1234", tick: false);
            Submit(dialog, "12", "12");
            Submit(dialog, "1234", "1243");
            Submit(dialog, "9999", "9999");
            Assert.Equal(new[] { "Tick the box to confirm enabling the SIM PIN.", "The PIN must have at least 4 digits.",
                                 "The two PINs differ. Enter a valid PIN.", "Enabling the SIM PIN failed." }, shown);
            Assert.False(modem.PinLock);
            Submit(dialog, "1234", "1234");
            Assert.Equal("The SIM PIN has been enabled.", shown.Last());
            Assert.True(modem.PinLock && dialog.IsDisposed);
        }

        [Fact]
        public void DisableTurnsThePINLockOff()
        {
            FrmSIMPin dialog = Open(Common.Disable);
            Submit(dialog, "1234", "1234", tick: false);
            Assert.Equal("Tick the box to confirm disabling the SIM PIN.", shown.Last());
            Submit(dialog, "1234", "1234");
            Assert.Equal("The SIM PIN has been disabled.", shown.Last());
            Assert.False(modem.PinLock);
        }

        [Fact]
        public void ChangeSetsTheNewPINTheCardThenAsksFor()
        {
            FrmSIMPin dialog = Open(Common.Change);
            // A two-digit new PIN is refused, and the next attempt shows the current PIN was still
            // 1234.
            Submit(dialog, "1234", "1234", "99");
            Assert.Equal("The PIN must have at least 4 digits.", shown.Last());
            Submit(dialog, "1234", "1234", "5678");
            Assert.Equal("The SIM PIN has been changed.", shown.Last());

            // Reopening in Enter mode proves the change reached the card: the old 1234 is refused
            // and 5678 unlocks it.
            modem.WaitsForPin = true;
            FrmSIMPin enter = Open(Common.Enter);
            Submit(enter, "1234");
            Assert.Equal("Invalid PIN.", shown.Last());
            Submit(enter, "5678");
            Assert.True(enter.IsDisposed);
        }
    }
}
