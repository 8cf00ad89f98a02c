/*
 * Sends queued short messages from an outbox folder under the application's startup directory,
 * through whichever device plugin is active for the SMS interface. Start drains that outbox: each
 * pass reloads it, tries the first message not marked "Failed", then moves it to the Sent folder
 * or marks it failed, until only failed messages or none remain. SendMessageToSIM checks device
 * readiness, radio, network and SIM state, then sends either the message's PDU or an SMSInfo built
 * by getSMSInfo from configuration keys. Static fields carry the last reference number and the
 * outbox status between these calls.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using ClientInterfaces;
using GUIFuncLib;
using CommonInterfaces;
using System.Runtime.Remoting.Messaging;
using AppDataHandler;


namespace CyreZo
{
    using GUIFuncLib = global::GUIFuncLib.GUIFuncLib;
    using AppDataHandler = global::AppDataHandler.AppDataHandler;
    public class SMSThread
    {

        // Sim Plugin Start
        private static Thread SendSMSThread;
        /// <summary>
        /// Root folder handed to SMSManager; the Outbox and Sent subfolders are chosen through its
        /// MessagesFolder property, not by path here.
        /// </summary>
        static string MessageFolderPath = Path.Combine(Application.StartupPath, "Messages");
        private static SMSManager objSMSManager = null;
        /// <summary>
        /// Reference number returned by the last send; it is reset to 0 before each attempt, so any
        /// value above 0 means the device accepted the message.
        /// </summary>
        private static uint uintRefNo = 0;
        private static Messages objMessages = null;
        private static bool blSMSThreadFree = false;
        public static bool blCallFromSendSMS_For_Abort = false;
        delegate void TransferSMS();
        /// <summary>
        /// Set to 1 whenever a message reaches the Sent folder; callers read or reset it through
        /// OutboxStatus.
        /// </summary>
        static int m_intOutboxStatus;

        public SMSThread()
        {
            blSMSThreadFree = false;
        }

        /// <summary>
        /// Builds the send parameters used when the device cannot take a PDU. Enum.Parse is
        /// case-insensitive and throws if "KeySMSClass" is missing or not a MsgClass name;
        /// SendMessageToSIM's inner catch logs that, leaving uintRefNo at 0 so the send counts as
        /// failed.
        /// </summary>
        private static SMSInfo getSMSInfo(ShortMessage newMsg)
        {
            SMSInfo objSMSInfo = new SMSInfo();

            objSMSInfo.SMS_DataCodingScheme = new DataCodingScheme();
            objSMSInfo.SMS_DataCodingScheme.CodingGroup = CodeGroup.A_GeneralCodingGroup;
            objSMSInfo.SMS_DataCodingScheme.IndicationActive = true;
            objSMSInfo.SMS_DataCodingScheme.MessageClassPresent = true;
            objSMSInfo.SMS_DataCodingScheme.MessageClass = (MsgClass)System.Enum.Parse(typeof(MsgClass), AppDataHandler.Instance.ReadKey("KeySMSClass"), true);
            objSMSInfo.SMS_DataCodingScheme.SMSDataEncoding = newMsg.DataEncoding;
            objSMSInfo.SMS_DataCodingScheme.TextIsCompressed = false;


            objSMSInfo.SMS_FirstOctet = new FirstOctet();
            objSMSInfo.SMS_FirstOctet.DataFieldBeginsWithHeader = false;
            objSMSInfo.SMS_FirstOctet.RejectDuplicates = true;
            objSMSInfo.SMS_FirstOctet.ReplyPathExist = false;
            // Boolean.Parse accepts only "true" or "false" in any case; any other value throws and
            // is handled the same way as a bad message class.
            objSMSInfo.SMS_FirstOctet.RequestStatusReport = Boolean.Parse(AppDataHandler.Instance.ReadKey("FlagReqSMSStatus"));
            objSMSInfo.SMS_FirstOctet.SMSDeliver = false;
            objSMSInfo.SMS_FirstOctet.SMSStatusReport = false;
            objSMSInfo.SMS_FirstOctet.SMSSubmit = false;
            objSMSInfo.SMS_FirstOctet.ValidityPeriodFormat = VPFormat.RelativeFormat;

            objSMSInfo.TypeOfAddress_Of_Phone = new TypOfAddr();
            // Example: "+441234" gives InternationalNumber and PhoneNo "441234", while "01234"
            // gives UnknownNumber and stays unchanged; TrimStart removes every leading '+'.
            if (newMsg.To.StartsWith("+"))
            {
                objSMSInfo.TypeOfAddress_Of_Phone.TypeOfNumber = TypOfNum.InternationalNumber;
            }
            else
                objSMSInfo.TypeOfAddress_Of_Phone.TypeOfNumber = TypOfNum.UnknownNumber;

            objSMSInfo.TypeOfAddress_Of_Phone.NumberingPlan = NumPlan.ISDN_E164;

            objSMSInfo.TypeOfAddress_Of_SMSC = new TypOfAddr();
            objSMSInfo.TypeOfAddress_Of_SMSC.NumberingPlan = NumPlan.ISDN_E164;
            objSMSInfo.TypeOfAddress_Of_SMSC.TypeOfNumber = TypOfNum.InternationalNumber;

            objSMSInfo.PhoneNo = newMsg.To.TrimStart('+');
            objSMSInfo.Message = newMsg.SMSMessage;

            return objSMSInfo;
        }
        static bool SendMessageToSIM(ShortMessage objShortMessage)
        {
            DevicePlugin mobileDevice;

            bool _sendstatus = false;
            try
            {
                // With no active plugin, the method returns false without logging anything.
                mobileDevice = GUIFuncLib.GetActivePlugin(typeof(ClientInterfaces.ISMS));
                if (mobileDevice != null)
                {
                    if (mobileDevice.IsReady)
                    {
                        bool _enabled = true;
                        // Looks up IRadio by interface name; a device without it is treated as
                        // enabled.
                        if (mobileDevice.GetType().GetInterface(typeof(ClientInterfaces.IRadio).Name) != null)
                            _enabled = ((IRadio)mobileDevice).Enabled;

                        if (_enabled)
                        {
                            uintRefNo = 0;
                            try
                            {
                                // The cast is unconditional; a plugin lacking INetworkState throws
                                // InvalidCastException, which the inner catch logs. If the SIM is
                                // not ready, nothing is logged and the result stays false.
                                if (((INetworkState)mobileDevice).ActiveState == NetworkStateType.Active)
                                {
                                    if ((mobileDevice.GetType().GetInterface(typeof(ClientInterfaces.ISIM).Name) != null) && ((ISIM)mobileDevice).SIMStatus.getStatus(SIMStateType.Ready))
                                    {

                                        if (((ISMS)mobileDevice).SupportsPDU)
                                        {
                                            uintRefNo = (uint)((ISMS)mobileDevice).SendSMS(objShortMessage.PDUMessage);
                                            objShortMessage.MSGID = uintRefNo.ToString();
                                        }
                                        else
                                        {
                                            uintRefNo = (uint)((ISMS)mobileDevice).SendSMS(getSMSInfo(objShortMessage));
                                            objShortMessage.MSGID = uintRefNo.ToString();
                                        }

                                        // The controller is notified with fixed arguments only
                                        // after the device returns a nonzero reference number.
                                        if (uintRefNo > 0)
                                            SimPlugin.simPluginController.onNetworkEventOccurred(NetworkType.UMTS, 50408, 1, null, null);
                                    }
                                }
                                else
                                    GUIFuncLib.ActiveBugsHandler.Log(LogInfoLevel.WARNING, "Network unavailable, skipping sending sms...", "CyreZo");
                            }
                            catch (Exception ex)
                            { GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo"); }
                            // Success depends solely on the reference number, not on which send
                            // branch ran.
                            if (uintRefNo > 0) _sendstatus = true;
                        }
                        else
                        {
                            GUIFuncLib.ActiveBugsHandler.Log(LogInfoLevel.WARNING, "Device not enabled, skipping send sms.", "CyreZo");
                            _sendstatus = false;
                        }
                    }
                    else
                    {
                        GUIFuncLib.ActiveBugsHandler.Log(LogInfoLevel.WARNING, "Device not ready, skipping send sms.", "CyreZo");
                        _sendstatus = false;
                    }
                }
            }
            catch (Exception ex)
            { GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo"); }
            return _sendstatus;
        }

        static void StartThread()
        {
        }

        static void RetrieveUnSentMessages()
        {

            int count = 0;
            // A fresh manager is created on each call and dropped at the end. MessagesFolder is
            // mutable state that decides which folder GetMessages, RemoveMessage, SaveMessage and
            // MarkasFailed use, so each of those calls sets it first.
            objSMSManager = new SMSManager();
            objSMSManager.SMSFolderPath = MessageFolderPath;
            objSMSManager.MessagesFolder = SMSFolderType.Outbox;

            Messages objSMSMessages = objSMSManager.GetMessages();

            if (objSMSMessages == null)
                return;

            objSMSManager.ChangeMessageStatus();

            count = objSMSMessages.ShortMessages.Length;
            while (count > 0)
            {
                if (objSMSMessages != null)
                {
                    foreach (ShortMessage msg in objSMSMessages.ShortMessages)
                    {
                        // "Failed" in MSGID is the mark MarkasFailed leaves, so such messages are
                        // not retried in this run.
                        if (msg.MSGID.Trim() == "Failed")
                            continue;
                        if (SendMessageToSIM(msg))
                        {
                            objSMSManager.MessagesFolder = SMSFolderType.Outbox;
                            objSMSManager.RemoveMessage(msg);
                            objSMSManager.MessagesFolder = SMSFolderType.Sent;
                            // This writes the same uintRefNo that SendMessageToSIM already stored
                            // in MSGID.
                            msg.MSGID = uintRefNo.ToString();
                            objSMSManager.SaveMessage(msg);
                            m_intOutboxStatus = 1;
                            break;
                        }
                        else
                        {
                            objSMSManager.MessagesFolder = SMSFolderType.Outbox;
                            // The failed message stays in the Outbox with its mark, so later
                            // passes skip it.
                            objSMSManager.MarkasFailed(msg);
                            break;
                        }
                    }
                }
                objSMSManager.MessagesFolder = SMSFolderType.Outbox;
                objSMSMessages = objSMSManager.GetMessages();
                count = objSMSMessages.ShortMessages.Length;
                // An empty outbox ends the loop through count, and an outbox of only failed
                // messages ends it here. TrueForAll also returns true for an empty array.
                if (Array.TrueForAll(objSMSMessages.ShortMessages, m => m.MSGID.Trim() == "Failed")) break;
            }
            objSMSMessages = null;
            objSMSManager = null;
        }
        #region Private Functions & Controller Class
        public static int OutboxStatus
        {
            set { m_intOutboxStatus = value; }
            get { return m_intOutboxStatus; }
        }

        /// <summary>
        /// Delegates to the active plugin; returns false when there is no plugin or when
        /// configuring throws, which is logged.
        /// </summary>
        public static bool ConfigureSMS()
        {
            DevicePlugin mobileDevice;
            bool _isconfigured = false;
            try
            {
                mobileDevice = GUIFuncLib.GetActivePlugin(typeof(ClientInterfaces.ISMS));
                if (mobileDevice != null)
                    _isconfigured = ((ISMS)mobileDevice).ConfigureSMS();
            }
            catch (Exception ex)
            { GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo"); }
            return _isconfigured;
        }

        //This will be check in end invoke
        private static void EndProcess(IAsyncResult iAResult)
        {
            // Callback for an asynchronous delegate invocation. EndInvoke completes the call and
            // rethrows any exception the delegate raised, in which case the flag below is not
            // reset.
            TransferSMS ts = (TransferSMS)((AsyncResult)iAResult).AsyncDelegate;
            ts.EndInvoke(iAResult);
            blSMSThreadFree = false;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// The drain runs synchronously on the caller's thread, so Start returns only after the
        /// outbox pass ends.
        /// </summary>
        public static void Start()
        {
            //first checks the outbox and if any sms is not sent
            // tries to send it to the sim
            RetrieveUnSentMessages();
        }

        public static void Stop()
        {
            try
            {
                // Only a thread that has been started is aborted; Join then waits at most 2000 ms
                // for it to end, and any exception is logged.
                if (SendSMSThread != null && (SendSMSThread.ThreadState != ThreadState.Unstarted))
                {
                    SendSMSThread.Abort();
                    SendSMSThread.Join(2000);//force
                }
            }
            catch (Exception ex)
            { GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo"); }
        }

        public static void Suspend()
        {
            // Suspend and Resume act only on a live thread and otherwise do nothing.
            if ((SendSMSThread != null) && (SendSMSThread.IsAlive))
                SendSMSThread.Suspend();
        }
        public static void Resume()
        {
            if ((SendSMSThread != null) && (SendSMSThread.IsAlive))
                SendSMSThread.Resume();
        }
        public static void GetSIMInbox()
        {
        }

        #endregion

    }
}
