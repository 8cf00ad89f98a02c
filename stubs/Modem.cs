// Stand-in for the modem with its SIM (a device: a plain stand-in, not a rebuilt modem).
// Its starting state comes from a key=value start file (modem.txt beside the program);
// what it sends and every change of its settings or phonebook it writes to standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using ClientInterfaces.Exceptions;
using CommonInterfaces;

namespace ClientInterfaces
{
    public class Modem : DevicePlugin, ISMS, ISIM, IRadio, INetworkState
    {
        public bool Ready, RadioOn, NetworkUp, PDUMode, CardPresent, PinLock, WaitsForPin;
        public string Pin = "", Puk = "";
        private int wrongPins, wrongPuks, lastReference;
        private SMSSettings settings;
        private readonly SIMPhonebook phonebook = new SIMPhonebook();

        public Modem(string startFile)
        {
            NetworkType = NetworkType.USB;
            settings = new SMSSettings("", 1, false, 167);
            foreach (string line in File.ReadAllLines(startFile))
            {
                int eq = line.IndexOf('=');
                if (eq <= 0 || line.StartsWith("#"))
                    continue;
                string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
                switch (key)
                {
                    case "Device": SelectedDevice.DescriptiveName = value; break;
                    case "Ready": Ready = bool.Parse(value); break;
                    case "Radio": RadioOn = bool.Parse(value); break;
                    case "Network": NetworkUp = bool.Parse(value); break;
                    case "PDU": PDUMode = bool.Parse(value); break;
                    case "SMSC": settings.ServiceCentreNo = value; break;
                    case "CardPresent": CardPresent = bool.Parse(value); break;
                    case "PIN": Pin = value; break;
                    case "PUK": Puk = value; break;
                    case "PinLock": PinLock = bool.Parse(value); break;
                    case "WaitsForPin": WaitsForPin = bool.Parse(value); break;
                    case "Phonebook":
                        string[] entry = value.Split(';');
                        phonebook.Load(new DictionaryEntry(entry[0].Trim(), entry[1].Trim()));
                        break;
                }
            }
        }

        public override bool IsReady { get { return Ready; } }
        public bool Enabled { get { return RadioOn; } }
        public NetworkStateType ActiveState { get { return NetworkUp ? NetworkStateType.Active : NetworkStateType.Inactive; } }
        public bool SupportsPDU { get { return PDUMode; } }

        private bool PinBlocked { get { return wrongPins >= 3; } }
        private bool PukBlocked { get { return wrongPuks >= 10; } }
        private bool SIMReady { get { return CardPresent && !PinBlocked && !(PinLock && WaitsForPin); } }

        public SIMStatus SIMStatus
        {
            get
            {
                List<SIMStateType> states = new List<SIMStateType>();
                if (CardPresent)
                    states.Add(SIMStateType.SIM);
                if (SIMReady)
                    states.AddRange(new[] { SIMStateType.Ready, SIMStateType.SIM_STATE_READY });
                if (CardPresent && PinLock && WaitsForPin && !PinBlocked)
                    states.Add(SIMStateType.SIM_STATE_PIN_LOCK);
                if (CardPresent && PinBlocked)
                    states.Add(SIMStateType.SIM_STATE_PIN_LOCKED);
                if (CardPresent && PukBlocked)
                    states.Add(SIMStateType.SIM_STATE_PUK_LOCKED);
                return new SIMStatus(states);
            }
        }

        /// <summary>Checks the PIN as a card does: three wrong ones in a row block it.</summary>
        private bool CheckPin(string pin)
        {
            if (!CardPresent || PinBlocked)
                return false;
            if (pin == Pin)
            {
                wrongPins = 0;
                return true;
            }
            wrongPins++;
            return false;
        }

        public bool EnterCredentials(string code, string newPin)
        {
            if (newPin == "")
            {
                if (!CheckPin(code))
                    return false;
                WaitsForPin = false;
                return true;
            }
            if (!CardPresent || PukBlocked)
                return false;
            if (code != Puk)
            {
                wrongPuks++;
                return false;
            }
            wrongPuks = wrongPins = 0;
            Pin = newPin;
            WaitsForPin = false;
            return true;
        }

        public bool EnableCredentials(bool enable, string pin)
        {
            if (!CheckPin(pin))
                return false;
            PinLock = enable;
            return true;
        }

        public bool ChangeCredentials(string oldPin, string newPin)
        {
            if (!CheckPin(oldPin))
                return false;
            Pin = newPin;
            return true;
        }

        public IList<DictionaryEntry> Phonebook { get { return phonebook; } }

        public SMSSettings Settings
        {
            get { return settings; }
            set
            {
                settings = value;
                Console.WriteLine("Modem: SMS settings: service centre " + value.ServiceCentreNo + ", class " + value.MessageClass
                    + ", delivery report " + value.RequestSMSDelivery + ", validity " + value.ValidityPeriod);
            }
        }

        public bool ConfigureSMS()
        {
            return Ready && SIMReady;
        }

        public int SendSMS(string pdu)
        {
            int reference = NextReference();
            Console.WriteLine("Modem: sent PDU " + pdu + " (reference " + reference + ")");
            return reference;
        }

        public int SendSMS(SMSInfo message)
        {
            int reference = NextReference();
            string plus = message.TypeOfAddress_Of_Phone.TypeOfNumber == TypOfNum.InternationalNumber ? "+" : "";
            Console.WriteLine("Modem: sent to " + plus + message.PhoneNo + ", class " + (int)message.SMS_DataCodingScheme.MessageClass
                + ", delivery report " + message.SMS_FirstOctet.RequestStatusReport + ": " + message.Message + " (reference " + reference + ")");
            return reference;
        }

        /// <summary>A message is taken only while the network is up and the SIM is ready.</summary>
        private int NextReference()
        {
            if (!NetworkUp || !SIMReady)
                throw new DeviceException("Modem: message refused, " + (NetworkUp ? "the SIM is not ready" : "no network"));
            return ++lastReference;
        }

        private class SIMPhonebook : Collection<DictionaryEntry>
        {
            public void Load(DictionaryEntry item)
            {
                Items.Add(item);
            }

            protected override void InsertItem(int index, DictionaryEntry item)
            {
                base.InsertItem(index, item);
                Console.WriteLine("Modem: SIM phonebook: added " + item.Key + " " + item.Value);
            }
        }
    }
}
