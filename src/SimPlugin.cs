/*
 * Extends the host application with SIM card and SMS features through menus, a toolbar button and
 * a dispatcher for text commands. The host passes its controller to SetControllerRef, which keeps
 * it in a static field used as the owner of every dialog and subscribes to toolbar setup. That
 * must happen before any SMS window opens, since those are handed to the controller. LoadMenus
 * builds the menu tree, and its click handlers open the SIM PIN, SMS settings and import/export
 * dialogs. PerformAct and IsActSupported answer only the act code in INT_ACT_PLUGINCODE and choose
 * an action from the text of the first argument.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Menus;
using ApplicationConstants;

namespace CyreZo
{
    using GUIFuncLib = global::GUIFuncLib.GUIFuncLib;
    using AppDataHandler = global::AppDataHandler.AppDataHandler;
    public class SimPlugin : IGUIPluginExtension, IGUIPluginImpExp, IGUIPlugin
    {
        #region PrivateMembers
        /// <summary>
        /// Static, so every SimPlugin instance shares the last controller passed to
        /// SetControllerRef; it stays null until then.
        /// </summary>
        internal static IGUIPluginController simPluginController = null;
        
        /// <summary>
        /// The only act code for which IsActSupported, PerformAct and IsContactTypeSupported do
        /// anything.
        /// </summary>
        private const int INT_ACT_PLUGINCODE = 800;
        private GUIPluginMenus simPluginMenus = null;
        /// <summary>
        /// Top-level entries handed to the host; each wraps one of the MenuCommand trees built in
        /// LoadMenus.
        /// </summary>
        private GUIPluginMenu mnuSimExport, mnuSimImport, mnuSMSSettings, mnuSimPin;
        private MenuCommand mnuCommandSimExport = null,mnuCommandSimImport = null, mnuCommandSMSSettings = null,mnuCommandSimPin=null;
        private MenuCommand mnuCommandExportToSim = null, mnuCommandImportToSim = null;
        private MenuCommand mnuCommandEnableSimPin = null, mnuCommandDisableSimPin = null, mnuCommandChangeSimPin = null;
        private BugsHandler errorHandler = null;
        private MelsatiaPrefs melsatiaPrefs;
        private AppDataHandler dataHandler = null;
        /// <summary>
        /// Holds the latest SMS toolbar button, created anew on each Main toolbar setup.
        /// </summary>
        private ImgButton imgButtonSMS;
        #endregion

        #region PublicMethods
        /// <summary>
        /// Only fetches shared singletons and preferences; menus and the controller arrive later
        /// through LoadMenus and SetControllerRef.
        /// </summary>
        public SimPlugin()
        {
            melsatiaPrefs = new MelsatiaPrefs();
            errorHandler = BugsHandler.Instance;
            dataHandler = AppDataHandler.Instance;
        }

        /// <summary>
        /// Builds four top-level menus in a fixed order: Export with Contacts to SIM Card, Import
        /// with Contacts from SIM Card, SMS Settings, and SIM Pin with Enable, Disable and Change.
        /// Captions come from the active language, except the fixed SMS Settings text.
        /// </summary>
        public GUIPluginMenus LoadMenus()
        {
            try
            {
                simPluginMenus = new GUIPluginMenus();

                // Only leaf commands get click handlers; the parent commands created next just
                // group them.
                mnuCommandExportToSim = new MenuCommand(GUIFuncLib.ActiveLang.getString(Common.Contacts_To_SIM_Card), new EventHandler(mnuCommandExportToSim_Click));
                mnuCommandSimExport = new MenuCommand(GUIFuncLib.ActiveLang.getString(Common.Export));
                mnuCommandSimExport.MenuCommands.Add(mnuCommandExportToSim);
                mnuSimExport = new GUIPluginMenu(mnuCommandSimExport);

                mnuCommandImportToSim = new MenuCommand(GUIFuncLib.ActiveLang.getString(Common.Contacts_From_SIM_Card), new EventHandler(mnuCommandImportToSim_Click));
                mnuCommandSimImport = new MenuCommand(GUIFuncLib.ActiveLang.getString(Common.Import));
                mnuCommandSimImport.MenuCommands.Add(mnuCommandImportToSim);
                mnuSimImport = new GUIPluginMenu(mnuCommandSimImport);

                mnuCommandSMSSettings = new MenuCommand("SMS Settings", new EventHandler(mnuCommandSMSSettings_Click));
                mnuSMSSettings = new GUIPluginMenu(mnuCommandSMSSettings);

                mnuCommandEnableSimPin = new MenuCommand(GUIFuncLib.ActiveLang.getString(Common.Enable), new EventHandler(mnuCommandEnableSimPin_Click));
                mnuCommandDisableSimPin = new MenuCommand(GUIFuncLib.ActiveLang.getString(Common.Disable), new EventHandler(mnuCommandDisableSimPin_Click));
                mnuCommandChangeSimPin = new MenuCommand(GUIFuncLib.ActiveLang.getString(Common.Change), new EventHandler(mnuCommandChangeSimPin_Click));
                mnuCommandSimPin = new MenuCommand(GUIFuncLib.ActiveLang.getString(Common.SIM_Pin));
                mnuCommandSimPin.MenuCommands.Add(mnuCommandEnableSimPin);
                mnuCommandSimPin.MenuCommands.Add(mnuCommandDisableSimPin);
                mnuCommandSimPin.MenuCommands.Add(mnuCommandChangeSimPin);
                mnuSimPin = new GUIPluginMenu(mnuCommandSimPin);

                simPluginMenus.Add(mnuSimExport);
                simPluginMenus.Add(mnuSimImport);
                simPluginMenus.Add(mnuSMSSettings);
                simPluginMenus.Add(mnuSimPin);
            }
            catch (Exception)
            {

            }
            finally
            {
            }            
            // Any exception above is swallowed, so the result may be partly filled; if creating
            // the collection itself failed, the field's earlier value is returned, which is null
            // on a first call.
            return simPluginMenus;
        }

        /// <summary>
        /// A null reference is ignored and leaves any earlier controller in place. Each non-null
        /// call adds another ToolbarInitialized subscription, so calling twice with the same
        /// controller adds the SMS button twice per toolbar setup.
        /// </summary>
        public void SetControllerRef(IGUIPluginController refToController)
        {
            try
            {
                if (refToController != null)
                {
                    simPluginController = refToController;
                    simPluginController.ToolbarInitialized += new ToolbarInitDelegate(simPluginController_ToolbarInitialized);
                }
            }
            catch (Exception ex)
            {
                errorHandler.Log(ex,"CyreZo");
            }
        }

        public void UnloadMenus()
        {

        }

        /// <summary>
        /// Returns true only for INT_ACT_PLUGINCODE: 800 gives true, 801 gives false.
        /// </summary>
        public bool IsActSupported(int actCode)
        {
            bool retVal = false;
            try
            {
                if (actCode == INT_ACT_PLUGINCODE)
                    retVal = true;
            }
            catch (Exception e)
            {
                GUIFuncLib.ActiveBugsHandler.Log(e, false);
            }
            return retVal;
        }

        /// <summary>
        /// Dispatches on arguments[0].ToString() when actCode matches and arguments is not null, so
        /// the array must hold at least one non-null element. Exact matches against Common
        /// constants and fixed words are tried in order, then prefix matches with StartsWith; the
        /// first match wins.
        /// </summary>
        public object[] PerformAct(int actCode, object[] arguments)
        {
            if (actCode == INT_ACT_PLUGINCODE && arguments != null)
            {
                // Starts the SMS worker through SMSThread; a later branch, STOPSMSTHREAD, stops
                // it.
                if (arguments[0].ToString() == "SMSTHREADSTART")
                    SMSThread.Start();
                else
                    if (arguments[0].ToString() == Common.Enter)
                    {
                        // FrmSIMPin gets the same Common constant that matched; the four branches
                        // that follow differ only in that constant.
                        FrmSIMPin dlg = new FrmSIMPin(Common.Enter);
                        if(GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
                            dlg.TopMost = true;
                        // If the controller is not a Form, the cast gives null and the dialog is
                        // shown without an explicit owner.
                        dlg.ShowDialog(simPluginController as Form);
                        // A form shown with ShowDialog is hidden, not disposed, when it closes, so
                        // it is disposed here explicitly.
                        dlg.Dispose();
                    }
                    else
                        if (arguments[0].ToString() == Common.Enter_PUK)
                        {
                            FrmSIMPin dlg = new FrmSIMPin(Common.Enter_PUK);
                            if(GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
                                dlg.TopMost = true;
                            dlg.ShowDialog(simPluginController as Form);                            
                            dlg.Dispose();
                        }
                        else
                            if (arguments[0].ToString() == Common.Disable)
                            {
                                FrmSIMPin dlg = new FrmSIMPin(Common.Disable);
                                if(GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
                                    dlg.TopMost = true;
                                dlg.ShowDialog(simPluginController as Form);                                
                                dlg.Dispose();
                            }
                    else
                        if (arguments[0].ToString() == Common.Change)
                        {
                            FrmSIMPin dlg = new FrmSIMPin(Common.Change);
                            if(GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
                                dlg.TopMost = true;
                            dlg.ShowDialog(simPluginController as Form);                           
                            dlg.Dispose();
                        }
                    else
                        if (arguments[0].ToString() == Common.Enable)
                        {
                            FrmSIMPin dlg = new FrmSIMPin(Common.Enable);
                            if(GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
                                dlg.TopMost = true;
                            dlg.ShowDialog(simPluginController as Form);                            
                            dlg.Dispose();
                        }
                        else
                            if (arguments[0].ToString() == "STOPSMSTHREAD")
                                SMSThread.Stop();
                            else       
                                if (arguments[0].ToString().StartsWith("OpenSendSMS"))
                                {   
                                   
                                    try
                                    {
                                        // The number follows an underscore: OpenSendSMS_12345
                                        // splits into OpenSendSMS and 12345, and phone[1] fills
                                        // the number box, ignoring any later parts. Without an
                                        // underscore phone[1] throws, and the empty catch drops
                                        // the request without a message.
                                        String[] phone = Regex.Split(arguments[0].ToString(), "_");
                                        FrmSendSMS dlg = new FrmSendSMS();
                                        dlg.txtPhoneNo.Text = phone[1];
                                        if (GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
                                            dlg.TopMost = true;
                                        dlg.ShowDialog(simPluginController as Form);
                                        dlg.Dispose();

                                    }
                                    catch (Exception e)
                                    {

                                    }
                                }
                                else
                                    if (arguments[0].ToString() == "SHOWSMSFORM")
                                    {
                                        FrmSMS frmSMS = new FrmSMS();
                                        if(GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
                                            frmSMS.TopMost = true;
                                        // Not modal like the other windows; the controller hosts
                                        // it as an MDI child, so simPluginController must already
                                        // be set.
                                        simPluginController.ShowMDIClient(frmSMS);
                                    }
                                    else
                                        if (arguments[0].ToString().StartsWith("MenuImportExport"))
                                        {
                                            try
                                            {

                                            }
                                            catch (Exception e)
                                            {

                                            }
                                        }
                            else
                                if (arguments[0].ToString().StartsWith("SIMANDSMS"))
                                {
                                    try
                                    {

                                    }
                                    catch (Exception e)
                                    {

                                    }
                                }
                                else
                                    if (arguments[0].ToString().StartsWith("ENABLESIMPIN"))
                                    {
                                        try
                                        {

                                        }
                                        catch (Exception e)
                                        {

                                        }
                                    }
                                    else
                                        if (arguments[0].ToString().StartsWith("DISABLESIMPIN"))
                                        {
                                            try
                                            {

                                            }
                                            catch (Exception e)
                                            {

                                            }
                                        }
                                        else
                                            if (arguments[0].ToString().StartsWith("CHANGESIMPIN"))
                                            {
                                                try
                                                {

                                                }
                                                catch (Exception e)
                                                {

                                                }
                                            }
                                                    else
                                                        if (arguments[0].ToString().StartsWith("SHOWIMPEXPSIM"))
                                                        {
                                                            // SHOWIMPEXPSIM opens the dialog in import mode, the
                                                            // same as OPENIMPTOSIM below.
                                                            ImportExportFromSim frmImpExpSIM = new ImportExportFromSim(false);
                                                            frmImpExpSIM.TopMost = GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop;
                                                            frmImpExpSIM.ShowDialog(simPluginController as Form);
                                                            frmImpExpSIM.Dispose();
                                                        }
                                                        else
                                                            if (arguments[0].ToString().StartsWith("OPENEXPTOSIM"))
                                                            {
                                                                // true puts the dialog in export mode, sending
                                                                // contacts to the SIM.
                                                                ImportExportFromSim frmImpExpSIM = new ImportExportFromSim(true);
                                                                frmImpExpSIM.TopMost = GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop;
                                                                frmImpExpSIM.ShowDialog(simPluginController as Form);
                                                                frmImpExpSIM.Dispose();
                                                            }
                                                            else
                                                                if (arguments[0].ToString().StartsWith("OPENIMPTOSIM"))
                                                                {
                                                                    ImportExportFromSim frmImpExpSIM = new ImportExportFromSim(false);
                                                                    frmImpExpSIM.TopMost = GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop;
                                                                    frmImpExpSIM.ShowDialog(simPluginController as Form);
                                                                    frmImpExpSIM.Dispose();
                                                                }
                                                                else
                                                                    if (arguments[0].ToString().StartsWith("OPENSMSSETTINGS"))
                                                                    {
                                                                        FrmSMSSettings frmSMSSettings = new FrmSMSSettings();
                                                                        if(GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
                                                                            frmSMSSettings.TopMost = true;
                                                                        frmSMSSettings.ShowDialog(simPluginController as Form);
                                                                        frmSMSSettings.Dispose();
                                                                    }

            }
            // Every path, including unmatched commands and other act codes, ends here with null.
            return null;
        }

        /// <summary>
        /// Sets flag to the empty string and returns null without looking at actCode or arguments.
        /// </summary>
        public object[] PerformAct(int actCode, object[] arguments, out string flag)
        {
            flag = "";

            return null;
        }

        /// <summary>
        /// True only for INT_ACT_PLUGINCODE combined with a SIM or SIMANDPHONE source; any other
        /// act code or source type gives false.
        /// </summary>
        public bool IsContactTypeSupported(int actCode, ContactSourceType contactSourceType)
        {
            bool retVal = false;
            try
            {
                if (actCode == INT_ACT_PLUGINCODE)
                {
                    if (contactSourceType == ContactSourceType.SIM)
                        retVal = true;

                    if (contactSourceType == ContactSourceType.SIMANDPHONE)
                        retVal = true;
                }
            }
            catch (Exception e)
            {
                GUIFuncLib.ActiveBugsHandler.Log(e, false);
            }
            return retVal;
        }
        #endregion

        #region MenuEventHandlers
        /// <summary>
        /// Export mode; TopMost copies the AlwaysOnTop preference, and ShowDialog blocks until the
        /// form closes so it can be disposed right after.
        /// </summary>
        private void mnuCommandExportToSim_Click(object sender, EventArgs e)
        {
            ImportExportFromSim frmImpExpSIM = new ImportExportFromSim(true);
            frmImpExpSIM.TopMost = GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop;
            frmImpExpSIM.ShowDialog(simPluginController as Form);
            frmImpExpSIM.Dispose();
        }

        /// <summary>
        /// Import mode: SIM contacts are merged into the application's contact list.
        /// </summary>
        private void mnuCommandImportToSim_Click(object sender, EventArgs e)
        {
            ImportExportFromSim frmImpExpSIM = new ImportExportFromSim(false);
            frmImpExpSIM.TopMost = GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop;
            frmImpExpSIM.ShowDialog(simPluginController as Form);
            frmImpExpSIM.Dispose();
        }

        /// <summary>
        /// Same modal pattern as the import/export handlers, showing the SMS settings form.
        /// </summary>
        private void mnuCommandSMSSettings_Click(object sender, EventArgs e)
        {
            FrmSMSSettings frmSMSSettings = new FrmSMSSettings();
            frmSMSSettings.TopMost = GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop;
            frmSMSSettings.ShowDialog(simPluginController as Form);
            frmSMSSettings.Dispose();
        }

        /// <summary>
        /// The three SIM Pin handlers differ only in the Common constant passed to FrmSIMPin, the
        /// same mode values PerformAct uses for Enable, Disable and Change.
        /// </summary>
        private void mnuCommandEnableSimPin_Click(object sender, EventArgs e)
        {
            FrmSIMPin frmSIMPin = new FrmSIMPin(Common.Enable);
            frmSIMPin.TopMost = GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop;
            frmSIMPin.ShowDialog(simPluginController as Form);
            frmSIMPin.Dispose();
        }

        private void mnuCommandDisableSimPin_Click(object sender, EventArgs e)
        {
            FrmSIMPin frmSIMPin = new FrmSIMPin(Common.Disable);
            frmSIMPin.TopMost = GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop;
            frmSIMPin.ShowDialog(simPluginController as Form);
            frmSIMPin.Dispose();
        }

        private void mnuCommandChangeSimPin_Click(object sender, EventArgs e)
        {
            FrmSIMPin frmSIMPin = new FrmSIMPin(Common.Change);
            frmSIMPin.TopMost = GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop;
            frmSIMPin.ShowDialog(simPluginController as Form);
            frmSIMPin.Dispose();
        }
        #endregion

        #region EventHandlers
       
        /// <summary>
        /// Adds the SMS button only when the host builds the Main toolbar and leaves other toolbars
        /// alone; buttons is the host's list. Errors are logged, and the list keeps whatever was
        /// added before the failure.
        /// </summary>
        private void simPluginController_ToolbarInitialized(MainPluginToolButtons parent, ref ArrayList buttons)
        {
            try
            {
                if (MainPluginToolButtons.Main == parent)
                {
                    // Created with the caption SMS and no images passed in.
                    imgButtonSMS = new ImgButton("SMS", null, null);
                    imgButtonSMS.Click += new EventHandler(imgButtonSMS_Click);
                    imgButtonSMS.Font = GUIFuncLib.ActiveSkin.FONTS_DATA;
                    imgButtonSMS.AutoSize = true;
                    GUIFuncLib.initToolbarImgButton(imgButtonSMS);
                    buttons.Add(imgButtonSMS);
                }
            }
            catch (Exception e)
            {
                GUIFuncLib.ActiveBugsHandler.Log(e,false);
            }
        }
        /// <summary>
        /// Each click opens a new SMS window through the controller, like PerformAct's SHOWSMSFORM
        /// but without the AlwaysOnTop check.
        /// </summary>
        private void imgButtonSMS_Click(object sender, EventArgs e)
        {
           FrmSMS frmSMS = new FrmSMS();
           simPluginController.ShowMDIClient(frmSMS);
        }

        #endregion

    }
}
