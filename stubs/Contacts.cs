// Stand-in for the host's contacts library and its import/export handlers.
// SIMImpExpHandler copies contacts to and from the phonebook of the SIM in the active device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using ClientInterfaces;

namespace CyreZo
{
    public class BaseRow
    {
        /// <summary>The row's fields by their lower-case names.</summary>
        protected readonly Hashtable Attributes = new Hashtable();

        public string GetAttribute(string name)
        {
            return (string)Attributes[name];
        }
    }

    public class Contact : BaseRow
    {
        public readonly string ContactID = Guid.NewGuid().ToString();
        public readonly ContactSourceType ContactType;

        public Contact(string email, string company, string name, string phone, ContactSourceType contactType)
        {
            Attributes["email"] = email;
            Attributes["companyname"] = company;
            Attributes["contactname"] = name;
            Attributes["phonenumber"] = phone;
            ContactType = contactType;
        }

        public string ContactName { get { return GetAttribute("contactname"); } }
        public string Email { get { return GetAttribute("email"); } }
        public string CompanyName { get { return GetAttribute("companyname"); } }
        public string PhoneNumber { get { return GetAttribute("phonenumber"); } }
    }

    /// <summary>Contacts by their ID, in the order they were added.</summary>
    public class Contacts : OrderedDictionary
    {
        public Contact this[string key]
        {
            get { return (Contact)base[key]; }
        }

        public bool ContainsAttribute(string attribute, string value)
        {
            foreach (BaseRow row in Values)
                if (row.GetAttribute(attribute) == value)
                    return true;
            return false;
        }
    }

    public class ZMContactsHandler
    {
        public readonly Contacts CyreZoContacts;

        public ZMContactsHandler(Contacts contacts)
        {
            CyreZoContacts = contacts;
        }
    }

    public enum ImportExportTargetType { None }

    /// <summary>Told after each contact; setting cancel stops the run.</summary>
    public delegate void PercentTaskCompleteDelegate(byte percent, ref bool cancel);

    public abstract class ImportExportHandler
    {
        public DevicePlugin RequiredPlugin;
        public event PercentTaskCompleteDelegate TaskCompleted;

        /// <summary>Reports progress; true when the run is to stop.</summary>
        protected bool Report(int done, int total)
        {
            bool cancel = false;
            if (TaskCompleted != null)
                TaskCompleted((byte)(total == 0 ? 100 : done * 100 / total), ref cancel);
            return cancel;
        }
    }

    /// <summary>Contacts to and from a file (the plug-in only tells it apart from SIMImpExpHandler).</summary>
    public class FileImpExpHandler : ImportExportHandler
    {
    }

    public class SIMImpExpHandler : ImportExportHandler
    {
        public void Export(Contacts contacts, ImportExportTargetType target, object arg)
        {
            ISIM sim = (ISIM)RequiredPlugin;
            int done = 0;
            foreach (Contact contact in contacts.Values)
            {
                sim.Phonebook.Add(new DictionaryEntry(contact.ContactName, contact.PhoneNumber));
                if (Report(++done, contacts.Count))
                    break;
            }
        }

        public object Import(Type type, ImportExportTargetType target, object arg)
        {
            ISIM sim = (ISIM)RequiredPlugin;
            Contacts contacts = new Contacts();
            int done = 0;
            foreach (DictionaryEntry entry in new List<DictionaryEntry>(sim.Phonebook))
            {
                Contact contact = new Contact("", "", (string)entry.Key, (string)entry.Value, ContactSourceType.SIM);
                contacts.Add(contact.ContactID, contact);
                if (Report(++done, sim.Phonebook.Count))
                    break;
            }
            return contacts;
        }
    }
}
