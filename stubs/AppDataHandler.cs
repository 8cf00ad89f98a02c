// Stand-in for the host's data handler: settings as key=value lines in GUIData.txt and the
// host's contacts as tab-separated lines in Contacts.txt, both beside the program.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using CyreZo;

namespace AppDataHandler
{
    public class AppDataHandler
    {
        private static AppDataHandler instance;
        private readonly string dataFile, contactsFile;
        private readonly NameValueCollection keys = new NameValueCollection();
        private ZMContactsHandler contactsHandler;
        private readonly ZMPreferences preferences = new ZMPreferences();

        public static AppDataHandler Instance
        {
            get
            {
                if (instance == null)
                    instance = new AppDataHandler(AppDomain.CurrentDomain.BaseDirectory);
                return instance;
            }
        }

        private AppDataHandler(string folder)
        {
            dataFile = Path.Combine(folder, "GUIData.txt");
            contactsFile = Path.Combine(folder, "Contacts.txt");
            if (File.Exists(dataFile))
                foreach (string line in File.ReadAllLines(dataFile))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && !line.StartsWith("#"))
                        keys[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
        }

        public ZMPreferences ZMPreferences
        {
            get { return preferences; }
        }

        public string ReadKey(string key)
        {
            return keys[key] ?? "";
        }

        public void WriteKey(string key, string value)
        {
            keys[key] = value;
        }

        public void UpdateGUIDataFile()
        {
            StringBuilder text = new StringBuilder();
            foreach (string key in keys.AllKeys)
                text.Append(key).Append('=').Append(keys[key]).AppendLine();
            File.WriteAllText(dataFile, text.ToString());
        }

        /// <summary>The host's contacts, read from the contacts file.</summary>
        public ZMContactsHandler ContactsHandler
        {
            get
            {
                Contacts contacts = new Contacts();
                if (File.Exists(contactsFile))
                    foreach (string line in File.ReadAllLines(contactsFile))
                    {
                        string[] f = (line + "\t\t\t\t").Split('\t');
                        if (f[0].Trim() == "")
                            continue;
                        ContactSourceType type = f[4] == "" ? ContactSourceType.SIMANDPHONE
                            : (ContactSourceType)Enum.Parse(typeof(ContactSourceType), f[4]);
                        Contact contact = new Contact(f[2], f[3], f[0], f[1], type);
                        contacts.Add(contact.ContactID, contact);
                    }
                contactsHandler = new ZMContactsHandler(contacts);
                return contactsHandler;
            }
        }

        /// <summary>Saves the contacts last read through ContactsHandler.</summary>
        public void UpdateContacts()
        {
            StringBuilder text = new StringBuilder();
            foreach (string key in contactsHandler.CyreZoContacts.Keys)
            {
                Contact c = contactsHandler.CyreZoContacts[key];
                text.Append(c.ContactName).Append('\t').Append(c.PhoneNumber).Append('\t').Append(c.Email)
                    .Append('\t').Append(c.CompanyName).Append('\t').Append(c.ContactType).AppendLine();
            }
            File.WriteAllText(contactsFile, text.ToString());
        }
    }

    /// <summary>The user's preferences.</summary>
    public class ZMPreferences
    {
        public readonly MelsatiaPrefs MelsatiaPreferences = new MelsatiaPrefs();
    }
}

namespace CyreZo
{
    public class MelsatiaPrefs
    {
        public bool AlwaysOnTop;
    }
}
