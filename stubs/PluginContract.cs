// Stand-in for the host program's plug-in contract (the interfaces a plug-in implements
// and the controller the host hands it). The real host is not available here.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using ClientInterfaces;
using Crownwood.DotNetMagic.Menus;

namespace CyreZo
{
    public enum MainPluginToolButtons { Main }

    public enum MainPluginActs { Contacts }

    public enum ContactSourceType { SIM, SIMANDPHONE }

    public delegate void ToolbarInitDelegate(MainPluginToolButtons parent, ref ArrayList buttons);

    /// <summary>What the host offers its plug-ins.</summary>
    public interface IGUIPluginController
    {
        event ToolbarInitDelegate ToolbarInitialized;
        void ShowMDIClient(Form client);
        void onNetworkEventOccurred(NetworkType networkType, int eventCode, int eventValue, object arg1, object arg2);
        int UnReadMails { set; }
        void PerformGUIAct(MainPluginActs act);
        void checkSettingsMenu(bool enable);
    }

    public interface IGUIPlugin
    {
        GUIPluginMenus LoadMenus();
        void UnloadMenus();
        void SetControllerRef(IGUIPluginController refToController);
        bool IsActSupported(int actCode);
        object[] PerformAct(int actCode, object[] arguments);
    }

    public interface IGUIPluginExtension
    {
        object[] PerformAct(int actCode, object[] arguments, out string flag);
    }

    public interface IGUIPluginImpExp
    {
        bool IsContactTypeSupported(int actCode, ContactSourceType contactSourceType);
    }

    /// <summary>A menu a plug-in puts on the host's menu bar.</summary>
    public class GUIPluginMenu
    {
        public readonly MenuCommand Command;

        public GUIPluginMenu(MenuCommand command)
        {
            Command = command;
        }
    }

    public class GUIPluginMenus : List<GUIPluginMenu>
    {
    }
}
