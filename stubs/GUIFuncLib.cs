// Stand-in for the host's GUI function library: the active language, skin, error log, data
// handler and device, and the helpers that dress the plug-in's forms and controls.
using System;
using System.Drawing;
using System.Windows.Forms;
using ClientInterfaces;
using CyreZo;

namespace GUIFuncLib
{
    /// <summary>The host's look: fonts, colours and (blank placeholder) images.</summary>
    public class Skin
    {
        public Font FONTS_DATA = new Font("Verdana", 8.25F);
        public Font FONTS_CAPTION_BOLD = new Font("Verdana", 9.75F, FontStyle.Bold);
        public Color COLORS_FORE_MESSAGE_TEXT = Color.Navy;
        public Color COLORS_FILL_NEW_PANEL_BACKGROUND = Color.FromArgb(51, 102, 153);
        public Color COLORS_FILL_PANEL_HEADER_BACKGROUND = Color.FromArgb(148, 174, 206);
        public Color COLORS_BACK_CONTROL = Color.White;
        public Color COLORS_BACK_GRID = Color.White;
        public Image IMAGES_CLOSEOFF = new Bitmap(16, 16), IMAGES_CLOSEON = new Bitmap(16, 16), IMAGES_SENDSMS = new Bitmap(16, 16);
        public Image IMAGES_SMS_INBOX = new Bitmap(16, 16), IMAGES_SMS_OUTBOX = new Bitmap(16, 16), IMAGES_SMS_DRAFT = new Bitmap(16, 16);
        public Image IMAGES_SMS_SENTITEM = new Bitmap(16, 16), IMAGES_SMS_DELETEITEM = new Bitmap(16, 16);
        public Image IMAGES_SMS_UPDATES = new Bitmap(16, 16), IMAGES_SMS_PHONEBOOK = new Bitmap(16, 16);
    }

    public class GUIFuncLib
    {
        private static readonly Skin skin = new Skin();

        public static LanguageHandler.LanguageHandler ActiveLang { get { return LanguageHandler.LanguageHandler.Instance; } }
        public static Skin ActiveSkin { get { return skin; } }
        public static BugsHandler ActiveBugsHandler { get { return BugsHandler.Instance; } }
        public static AppDataHandler.AppDataHandler DataHandler { get { return AppDataHandler.AppDataHandler.Instance; } }

        /// <summary>The device the host has connected, or null; the host sets it.</summary>
        public static DevicePlugin ActiveDevice;

        public static DevicePlugin GetActivePlugin(Type type)
        {
            return type.IsInstanceOfType(ActiveDevice) ? ActiveDevice : null;
        }

        public static DevicePlugin GetActivePlugin(NetworkType networkType)
        {
            return ActiveDevice != null && ActiveDevice.NetworkType == networkType ? ActiveDevice : null;
        }

        public static void initDialogImages(Form dialog, bool withCaption, string caption, int left, int top)
        {
            initDialogImages(dialog, withCaption);
        }

        public static void initDialogImages(Form dialog, bool withCaption)
        {
            dialog.BackColor = skin.COLORS_BACK_CONTROL;
            dialog.StartPosition = FormStartPosition.CenterParent;
        }

        public static void initImgButton28(ImgButton button)
        {
            button.Font = skin.FONTS_DATA;
            button.Height = 28;
        }

        public static void initToolbarImgButton(ImgButton button)
        {
            button.FlatStyle = FlatStyle.Flat;
        }

        public static void initCombo(FlexComboBox combo)
        {
            combo.Font = skin.FONTS_DATA;
        }

        /// <summary>Selects the item whose value is the one given; gives its index, -1 when none has it.</summary>
        public static int FindByValueInFlexCombo(FlexComboBox combo, string value, bool select)
        {
            for (int i = 0; i < combo.Items.Count; i++)
                if (combo.Items[i] is FlexListItem && ((FlexListItem)combo.Items[i]).ItemValue == value)
                {
                    if (select)
                        combo.SelectedIndex = i;
                    return i;
                }
            return -1;
        }

        /// <summary>Lists the host's contacts, each node tagged with its Contact.</summary>
        public static void LoadContactsTree(TreeView tree)
        {
            tree.Nodes.Clear();
            foreach (Contact contact in DataHandler.ContactsHandler.CyreZoContacts.Values)
            {
                TreeNode node = new TreeNode(contact.ContactName);
                node.Tag = contact;
                tree.Nodes.Add(node);
            }
        }
    }
}
