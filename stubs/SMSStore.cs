// Stand-in for the host's SMS store: one XML file per folder (Inbox.xml, Outbox.xml, Draft.xml,
// Sent.xml, Deleted.xml) under the folder path the plug-in gives, each message with its
// eleven fields in a fixed order, which the plug-in reads back into a DataSet by index.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace CommonInterfaces
{
    /// <summary>The folders.</summary>
    public enum SMSFolderType
    {
        Inbox, Outbox, Draft, Sent, Deleted
    }

    public class ShortMessage
    {
        public string From = "", To = "", Recvd_Sent_Date = "", SMSMessage = "", ID = "", MSGID = "", Acknowledge = "";
        public int Read;
        public DCScheme DataEncoding;
        public string PDUMessage = "", CTID = "";
    }

    public class Messages
    {
        public ShortMessage[] ShortMessages;

        public int GetUnreadMessages()
        {
            int count = 0;
            foreach (ShortMessage message in ShortMessages)
                if (message.Read == 0)
                    count++;
            return count;
        }
    }

    public class SMSManager
    {
        private static readonly object fileLock = new object();
        private static readonly string[] FolderFiles = { "Inbox", "Outbox", "Draft", "Sent", "Deleted" };
        private static readonly string[] Fields =
            { "From", "To", "DateTime", "Read", "SMSMessage", "ID", "MSGID", "Acknowledge", "DataEncoding", "PDUMessage", "CTID" };

        public string SMSFolderPath;
        public SMSFolderType MessagesFolder;

        public string GetMessagesXML()
        {
            return Path.Combine(SMSFolderPath, FolderFiles[(int)MessagesFolder] + ".xml");
        }

        /// <summary>The folder's messages, or null when the folder has no file yet.</summary>
        public Messages GetMessages()
        {
            if (!File.Exists(GetMessagesXML()))
                return null;
            Messages messages = new Messages();
            messages.ShortMessages = Load().ToArray();
            return messages;
        }

        public ArrayList GetMessagesArray()
        {
            return new ArrayList(Load());
        }

        public void SaveMessage(ShortMessage message)
        {
            SaveMessage(new ShortMessage[] { message });
        }

        /// <summary>Appends the messages, skipping null slots; a message without an ID gets a new one.</summary>
        public void SaveMessage(ShortMessage[] messages)
        {
            Change(delegate (List<ShortMessage> list)
            {
                foreach (ShortMessage message in messages)
                    if (message != null)
                    {
                        if (string.IsNullOrEmpty(message.ID))
                            message.ID = Guid.NewGuid().ToString("N");
                        list.Add(message);
                    }
            });
        }

        public void RemoveMessage(ShortMessage message)
        {
            RemoveMessage(message.ID);
        }

        public void RemoveMessage(string id)
        {
            Change(delegate (List<ShortMessage> list) { list.RemoveAll(m => m.ID == id); });
        }

        public void MarkasFailed(ShortMessage message)
        {
            Change(delegate (List<ShortMessage> list)
            {
                foreach (ShortMessage m in list)
                    if (m.ID == message.ID)
                        m.MSGID = "Failed";
            });
        }

        /// <summary>Puts the messages that failed back in line to be sent.</summary>
        public void ChangeMessageStatus()
        {
            Change(delegate (List<ShortMessage> list)
            {
                foreach (ShortMessage m in list)
                    if (m.MSGID.Trim() == "Failed")
                        m.MSGID = "";
            });
        }

        public void SetMessageReadStatus(string id, int read)
        {
            Change(delegate (List<ShortMessage> list)
            {
                foreach (ShortMessage m in list)
                    if (m.ID == id)
                        m.Read = read;
            });
        }

        /// <summary>Gives the message's read flag, "" when there is no such message.</summary>
        public void GetMessageReadStatus(string id, ref string read)
        {
            foreach (ShortMessage m in Load())
                if (m.ID == id)
                    read = m.Read.ToString();
        }

        public void DeleteAllMessages()
        {
            Change(delegate (List<ShortMessage> list) { list.Clear(); });
        }

        private void Change(Action<List<ShortMessage>> change)
        {
            lock (fileLock)
            {
                List<ShortMessage> list = Load();
                change(list);
                Directory.CreateDirectory(SMSFolderPath);
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(GetMessagesXML(), settings))
                {
                    writer.WriteStartElement("Messages");
                    foreach (ShortMessage m in list)
                    {
                        string[] values = { m.From, m.To, m.Recvd_Sent_Date, m.Read.ToString(), m.SMSMessage, m.ID, m.MSGID,
                                            m.Acknowledge, m.DataEncoding.ToString(), m.PDUMessage, m.CTID };
                        writer.WriteStartElement("Message");
                        for (int i = 0; i < Fields.Length; i++)
                            writer.WriteElementString(Fields[i], values[i] ?? "");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
        }

        private List<ShortMessage> Load()
        {
            List<ShortMessage> list = new List<ShortMessage>();
            lock (fileLock)
            {
                if (!File.Exists(GetMessagesXML()))
                    return list;
                XmlDocument document = new XmlDocument();
                document.Load(GetMessagesXML());
                foreach (XmlElement e in document.DocumentElement.SelectNodes("Message"))
                {
                    ShortMessage m = new ShortMessage();
                    m.From = e["From"].InnerText;
                    m.To = e["To"].InnerText;
                    m.Recvd_Sent_Date = e["DateTime"].InnerText;
                    m.Read = int.Parse(e["Read"].InnerText);
                    m.SMSMessage = e["SMSMessage"].InnerText;
                    m.ID = e["ID"].InnerText;
                    m.MSGID = e["MSGID"].InnerText;
                    m.Acknowledge = e["Acknowledge"].InnerText;
                    m.DataEncoding = (DCScheme)Enum.Parse(typeof(DCScheme), e["DataEncoding"].InnerText);
                    m.PDUMessage = e["PDUMessage"].InnerText;
                    m.CTID = e["CTID"].InnerText;
                    list.Add(m);
                }
            }
            return list;
        }
    }
}
