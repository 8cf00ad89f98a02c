// Stand-in for the host's device interfaces: what a connected device (a modem with its SIM)
// offers the plug-ins. Modem.cs is the one device here.
using System;
using System.Collections;
using System.Collections.Generic;
using CommonInterfaces;

namespace ClientInterfaces
{
    public enum NetworkType { UMTS, GPRS, USB, BT }

    public enum NetworkStateType { Active, Inactive }

    public enum SIMStateType { SIM, Ready, SIM_STATE_READY, SIM_STATE_PIN_LOCK, SIM_STATE_PIN_LOCKED, SIM_STATE_PUK_LOCKED }

    public class Device
    {
        public string DescriptiveName;
    }

    /// <summary>A device the host has connected.</summary>
    public abstract class DevicePlugin
    {
        public Device SelectedDevice = new Device();
        public NetworkType NetworkType;
        public abstract bool IsReady { get; }
    }

    public interface IRadio
    {
        bool Enabled { get; }
    }

    public interface INetworkState
    {
        NetworkStateType ActiveState { get; }
    }

    public class SMSSettings
    {
        public string ServiceCentreNo;
        public int MessageClass;
        public bool RequestSMSDelivery;
        public byte ValidityPeriod;

        public SMSSettings(string serviceCentreNo, int messageClass, bool requestSMSDelivery, int validityPeriod)
        {
            ServiceCentreNo = serviceCentreNo;
            MessageClass = messageClass;
            RequestSMSDelivery = requestSMSDelivery;
            ValidityPeriod = (byte)validityPeriod;
        }
    }

    public interface ISMS
    {
        bool SupportsPDU { get; }
        /// <summary>Sends a PDU; gives the message's reference number.</summary>
        int SendSMS(string pdu);
        /// <summary>Sends a message in text mode; gives the message's reference number.</summary>
        int SendSMS(SMSInfo message);
        bool ConfigureSMS();
        SMSSettings Settings { get; set; }
    }

    /// <summary>The SIM's state as it was when it was asked.</summary>
    public class SIMStatus
    {
        private readonly ICollection<SIMStateType> states;

        public SIMStatus(ICollection<SIMStateType> states)
        {
            this.states = states;
        }

        public bool getStatus(SIMStateType state)
        {
            return states.Contains(state);
        }
    }

    public interface ISIM
    {
        SIMStatus SIMStatus { get; }
        /// <summary>With newPin empty, unlocks with the PIN; else unblocks with the PUK and sets newPin.</summary>
        bool EnterCredentials(string code, string newPin);
        bool EnableCredentials(bool enable, string pin);
        bool ChangeCredentials(string oldPin, string newPin);
        /// <summary>The SIM's phonebook: name and number.</summary>
        IList<DictionaryEntry> Phonebook { get; }
    }
}

namespace ClientInterfaces.Exceptions
{
    /// <summary>Thrown when a device refuses what it was asked to do.</summary>
    public class DeviceException : Exception
    {
        public DeviceException(string message) : base(message)
        {
        }
    }
}
