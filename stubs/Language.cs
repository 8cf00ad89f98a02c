// Stand-in for the host's language files: English only. Each Common key's value is its
// English text, and LanguageHandler.getString gives it back.
namespace LanguageHandler
{
    public class LanguageHandler
    {
        private static readonly LanguageHandler instance = new LanguageHandler();

        public static LanguageHandler Instance
        {
            get { return instance; }
        }

        public string getString(string key)
        {
            return key;
        }
    }
}

namespace ApplicationConstants
{
    public static class Common
    {
        public const string Add_SIMTelNo = "SIM telephone number";
        public const string Add_SMSCNo = "Service centre number";
        public const string AmendSMSSettings = "Amend your SMS settings.";
        public const string Cancel = "Cancel";
        public const string Cancelling = "Cancelling...";
        public const string Change = "Change";
        public const string CheckBtn_ConcatanateMessage = "Concatenate message";
        public const string ClickOnImpExp = "Click the button to start.";
        public const string ComposeSMS = "Compose SMS";
        public const string ConfirmSIMPIN = "Confirm SIM PIN";
        public const string ContactAlreadyExists = "this contact already exists. Skip it?";
        public const string ContactsSaved = "Contacts added:";
        public const string Contacts_From_SIM_Card = "Import contacts from SIM";
        public const string Contacts_To_SIM_Card = "Export contacts to SIM";
        public const string Disable = "Disable";
        public const string Enable = "Enable";
        public const string Enter = "Enter";
        public const string EnterNewSimPin = "Enter new SIM PIN";
        public const string EnterSimPin = "Enter SIM PIN";
        public const string Enter_PUK = "Enter PUK";
        public const string Export = "Export";
        public const string ExportContact_ExportinProgress = "Export in progress...";
        public const string FormTitle_ImportExportFromSIM = "SIM contacts";
        public const string GPRS_Capable = "This needs a GPRS capable device with a SIM.";
        public const string Import = "Import";
        public const string ImportStatus_Comparing = "Comparing with your contacts...";
        public const string ImportStatus_Importing = "Import in progress...";
        public const string Label_AddSIMTelephoneNumber = "SIM telephone number";
        public const string Label_AddSMSCServiceCentreNumber = "Service centre number";
        public const string Label_Wait = "Please wait";
        public const string MsgClass = "Message class";
        public const string MsgValidOpt = "Message validity";
        public const string Ok = "OK";
        public const string OneDay = "One day";
        public const string OneHour = "One hour";
        public const string OneMonth = "One month";
        public const string OneWeek = "One week";
        public const string PhoneBook = "Phonebook";
        public const string ReconfSimChange = "Tick the box to confirm changing the SIM PIN.";
        public const string ReconfSimDisable = "Tick the box to confirm disabling the SIM PIN.";
        public const string ReconfSimEnable = "Tick the box to confirm enabling the SIM PIN.";
        public const string ReqStatus = "Request delivery report";
        public const string SENDSMS_FolderList = "Contacts";
        public const string SENDSMS_Message = "Message";
        public const string SENDSMS_New = "New";
        public const string SENDSMS_Save = "Save";
        public const string SENDSMS_Send = "Send";
        public const string SENDSMS_SendMsgTo = "Send message to";
        public const string SENDSMS_Title = "Send SMS";
        public const string SIM_Digit_4 = "The PIN must have at least 4 digits.";
        public const string SIM_En_PIN = "Enter new PIN";
        public const string SIM_En_PUK = "Enter PUK";
        public const string SIM_Enter_Error = "The SIM could not be reached.";
        public const string SIM_Enter_Valid_Pin = "The two PINs differ. Enter a valid PIN.";
        public const string SIM_Inv_Pin_Puk = "Invalid PUK.";
        public const string SIM_Ivalid_Pin = "Invalid PIN.";
        public const string SIM_Not_Present = "No SIM card is present.";
        public const string SIM_PIN_CH_Error = "Changing the SIM PIN failed.";
        public const string SIM_PIN_CH_Suc = "The SIM PIN has been changed.";
        public const string SIM_PIN_Ds_Error = "Disabling the SIM PIN failed.";
        public const string SIM_PIN_Ds_Suc = "The SIM PIN has been disabled.";
        public const string SIM_PIN_En_Error = "Enabling the SIM PIN failed.";
        public const string SIM_PIN_En_Suc = "The SIM PIN has been enabled.";
        public const string SIM_Pin = "SIM PIN";
        public const string SMS = "SMS";
        public const string SMS_All = "All";
        public const string SMS_Concatanate = "Concatenate";
        public const string SMS_Concatanate_Cant_Delete = "Some parts of this concatenated message are missing: it can't be deleted.";
        public const string SMS_Concatanate_Cant_Forward = "Some parts of this concatenated message are missing: it can't be forwarded.";
        public const string SMS_Concatanate_Cant_Reply = "Some parts of this concatenated message are missing: it can't be replied to.";
        public const string SMS_Concatanate_Delete = "This message is part of a concatenated message. Delete all its parts?";
        public const string SMS_DRAFT_OUTBOX = "The draft has been put into the Outbox.";
        public const string SMS_DRAFT_OUTBOXConcat = "The concatenated draft has been put into the Outbox.";
        public const string SMS_Delete = "Delete";
        public const string SMS_DeleteAll_Message = "Delete all messages in Deleted Items?";
        public const string SMS_DeleteItems = "Deleted Items";
        public const string SMS_Draft = "Draft";
        public const string SMS_Forward = "Forward";
        public const string SMS_From = "From";
        public const string SMS_GRID_From = "From";
        public const string SMS_GRID_ID = "ID";
        public const string SMS_GRID_Message = "Message";
        public const string SMS_GRID_Received = "Received";
        public const string SMS_GRID_Sent = "Sent";
        public const string SMS_GRID_To = "To";
        public const string SMS_Getting_Error = "Could not read the service centre number: ";
        public const string SMS_Grid_Column = "The columns can't be sorted.";
        public const string SMS_Inbox = "Inbox";
        public const string SMS_Outbox = "Outbox";
        public const string SMS_REPLY = "Reply";
        public const string SMS_Save = "The SMS settings have been saved.";
        public const string SMS_Send = "Send";
        public const string SMS_SendSMS = "Send SMS";
        public const string SMS_SentItems = "Sent Items";
        public const string SMS_Shortcuts = "Shortcuts";
        public const string SMS_To = "To";
        public const string SMS_Updates = "Updates";
        public const string SelectFile = "Select a file.";
        public const string SendSMS_Close = "Close";
        public const string Signature = "Signature";
        public const string UseDef_SMSCNo = "Use default SMSC";
    }
}
