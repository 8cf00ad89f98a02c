/*
 * Checks what the plug-in hands the host: one SMS toolbar button that opens the SMS window, four
 * menus whose commands each open a dialog, and which act codes and contact sources it accepts.
 * Each command is clicked through WhileModal, and the title of the modal dialog that opens is
 * compared.
 */
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Menus;
using Xunit;

namespace CyreZo.Tests
{
    public class PluginTests : PluginTest
    {
        [Fact]
        public void HostGetsTheSMSButtonAndMenusJoinedToTheirHandlers()
        {
            // The toolbar comes back as a list with a single element, the SMS image button.
            ArrayList buttons = host.InitializeToolbar();
            ImgButton sms = Assert.IsType<ImgButton>(Assert.Single(buttons));
            Assert.Equal("SMS", sms.Caption);
            host.Controls.Add(sms);
            sms.PerformClick();
            Assert.IsType<FrmSMS>(Assert.Single(host.Clients));

            // SMS Settings is itself the command; Export and Import each hold one sub-command, and
            // SIM PIN holds three: Enable, Disable, Change.
            GUIPluginMenus menus = plugin.LoadMenus();
            Assert.Equal(new[] { "Export", "Import", "SMS Settings", "SIM PIN" }, menus.Select(m => m.Command.Text));
            MenuCommand[] commands = { menus[0].Command.MenuCommands[0], menus[1].Command.MenuCommands[0], menus[2].Command,
                                       menus[3].Command.MenuCommands[0], menus[3].Command.MenuCommands[1], menus[3].Command.MenuCommands[2] };
            // Each click opens a modal dialog; WhileModal, given an empty action, returns that
            // dialog so that its title can be kept.
            string[] dialogs = commands.Select(c => WhileModal(c.PerformClick, delegate { }).Text).ToArray();
            Assert.Equal(new[] { "Export contacts to SIM", "Import contacts from SIM", "SMS", "SIM PIN Enable", "SIM PIN Disable", "SIM PIN Change" }, dialogs);
        }

        [Fact]
        public void PluginTakesItsOwnActAndSIMContactsOnly()
        {
            // Only code 800 is taken; the contact-source check also depends on the code, accepting
            // both SIM and SIMANDPHONE for 800 and refusing 801.
            Assert.True(plugin.IsActSupported(800));
            Assert.False(plugin.IsActSupported(801));
            Assert.True(plugin.IsContactTypeSupported(800, ContactSourceType.SIM));
            Assert.True(plugin.IsContactTypeSupported(800, ContactSourceType.SIMANDPHONE));
            Assert.False(plugin.IsContactTypeSupported(801, ContactSourceType.SIM));
        }
    }
}
