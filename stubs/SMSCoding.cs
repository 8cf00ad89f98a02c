// Stand-in for the host's SMS coding library: a message in text-mode form (SMSInfo) and
// SMS-SUBMIT PDUs (3GPP TS 23.040) in the GSM 7-bit default alphabet or UCS2.
using System;
using System.Collections.Generic;
using System.Text;

namespace CommonInterfaces
{
    public enum DCScheme { def, ucs2 }

    public enum MsgClass { Class0, Class1, Class2, Class3 }

    public enum CodeGroup { A_GeneralCodingGroup }

    public enum VPFormat { RelativeFormat }

    public enum TypOfNum { UnknownNumber, InternationalNumber }

    public enum NumPlan { ISDN_E164 }

    public class DataCodingScheme
    {
        public CodeGroup CodingGroup;
        public bool IndicationActive, MessageClassPresent, TextIsCompressed;
        public MsgClass MessageClass;
        public DCScheme SMSDataEncoding;
    }

    public class FirstOctet
    {
        public bool DataFieldBeginsWithHeader, RejectDuplicates, ReplyPathExist, RequestStatusReport;
        public bool SMSDeliver, SMSStatusReport, SMSSubmit;
        public VPFormat ValidityPeriodFormat;
    }

    public class TypOfAddr
    {
        public TypOfNum TypeOfNumber;
        public NumPlan NumberingPlan;
    }

    /// <summary>One part of a concatenated message: its PDU and its text.</summary>
    public class PDUExtract
    {
        public string PDUString;
        public string OriginalMsg;
    }

    public class SMSInfo
    {
        public DataCodingScheme SMS_DataCodingScheme;
        public FirstOctet SMS_FirstOctet;
        public TypOfAddr TypeOfAddress_Of_Phone, TypeOfAddress_Of_SMSC;
        public string PhoneNo;
        public string Message;

        private const string GsmBasic =
            "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\x1bÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?" +
            "¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
        private const string GsmExtension = "\f^{}\\[~]|€";
        private static readonly byte[] GsmExtensionCodes = { 0x0A, 0x14, 0x28, 0x29, 0x2F, 0x3C, 0x3D, 0x3E, 0x40, 0x65 };
        private const int MaxSeptets = 160, MaxOctets = 140, ConcatHeaderLength = 6;

        public static string ConvertToPDU(string phone, string text, DCScheme scheme, MsgClass msgClass)
        {
            return BuildSubmit(phone, text, scheme, msgClass, null);
        }

        public static PDUExtract[] ConvertToConcatenatedPDU(string phone, string text, DCScheme scheme, int refNumber, MsgClass msgClass)
        {
            List<string> parts = new List<string>();
            int room = scheme == DCScheme.def
                ? MaxSeptets - (ConcatHeaderLength * 8 + 6) / 7
                : (MaxOctets - ConcatHeaderLength) / 2;
            StringBuilder part = new StringBuilder();
            int used = 0;
            foreach (char c in text)
            {
                int cost = scheme == DCScheme.def ? ToSeptets(c.ToString()).Count : 1;
                if (used + cost > room)
                {
                    parts.Add(part.ToString());
                    part.Length = 0;
                    used = 0;
                }
                part.Append(c);
                used += cost;
            }
            parts.Add(part.ToString());

            PDUExtract[] result = new PDUExtract[parts.Count];
            for (int i = 0; i < parts.Count; i++)
            {
                byte[] header = { 0x05, 0x00, 0x03, (byte)refNumber, (byte)parts.Count, (byte)(i + 1) };
                result[i] = new PDUExtract();
                result[i].OriginalMsg = parts[i];
                result[i].PDUString = BuildSubmit(phone, parts[i], scheme, msgClass, header);
            }
            return result;
        }

        private static string BuildSubmit(string phone, string text, DCScheme scheme, MsgClass msgClass, byte[] header)
        {
            StringBuilder pdu = new StringBuilder("00");                 // SMSC: the modem's own
            pdu.Append(header == null ? "01" : "41");                       // SMS-SUBMIT, UDHI when a header comes
            pdu.Append("00");                                               // message reference: set by the modem
            string digits = "";
            foreach (char c in phone)
                if (char.IsDigit(c))
                    digits += c;
            pdu.Append(digits.Length.ToString("X2")).Append(phone.TrimStart().StartsWith("+") ? "91" : "81");
            string padded = digits.Length % 2 == 1 ? digits + "F" : digits;
            for (int i = 0; i < padded.Length; i += 2)
                pdu.Append(padded[i + 1]).Append(padded[i]);
            pdu.Append("00");                                               // protocol identifier
            int alphabet = scheme == DCScheme.ucs2 ? 2 : 0;
            pdu.Append((0x10 | alphabet << 2 | (int)msgClass).ToString("X2"));
            byte[] head = header ?? new byte[0];
            byte[] data;
            int length;
            if (scheme == DCScheme.ucs2)
            {
                byte[] body = Encoding.BigEndianUnicode.GetBytes(text);
                data = new byte[head.Length + body.Length];
                head.CopyTo(data, 0);
                body.CopyTo(data, head.Length);
                length = data.Length;
            }
            else
            {
                List<int> septets = ToSeptets(text);
                int start = (head.Length * 8 + 6) / 7 * 7;                  // header, then fill bits to a septet
                data = new byte[(start + septets.Count * 7 + 7) / 8];
                head.CopyTo(data, 0);
                int bit = start;
                foreach (int septet in septets)
                    for (int b = 0; b < 7; b++, bit++)
                        if ((septet >> b & 1) == 1)
                            data[bit / 8] |= (byte)(1 << bit % 8);
                length = start / 7 + septets.Count;
            }
            pdu.Append(length.ToString("X2"));
            foreach (byte b in data)
                pdu.Append(b.ToString("X2"));
            return pdu.ToString();
        }

        private static List<int> ToSeptets(string text)
        {
            List<int> septets = new List<int>();
            foreach (char c in text)
            {
                int basic = GsmBasic.IndexOf(c), extension = GsmExtension.IndexOf(c);
                if (basic >= 0 && c != '\x1b')
                    septets.Add(basic);
                else if (extension >= 0)
                {
                    septets.Add(0x1B);
                    septets.Add(GsmExtensionCodes[extension]);
                }
                else
                    septets.Add(GsmBasic.IndexOf('?'));
            }
            return septets;
        }
    }
}
