/*
 * Provides a dialog for composing a text message, choosing recipients from a contact tree or typed
 * numbers, and handing the result to an SMSManager for the Outbox (Send) or the Draft folder
 * (Save). On construction it detects whether the attached USB or Bluetooth device supports PDU
 * mode and derives the per-part text budget from that and the optional SIM signature. A Send or
 * Save click records the target folder and intType, then StartThread runs StartProcess through an
 * asynchronous delegate. StartProcess builds ShortMessage parts in ReturnSMObject, and EndProcess
 * closes the form once saving succeeds.
 */
using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.Remoting.Messaging;
using MelsatiaGUILib;
using GUIFuncLib;
using AppDataHandler;
using ClientInterfaces;
using CommonInterfaces;
using ApplicationConstants;

namespace CyreZo
{
    /// <summary>
    /// Keeps form-wide state that the click handlers set and StartProcess reads later:
    /// pduSupported, intType, objSMSManager and the part lengths.
    /// </summary>
    public class FrmSendSMS : RoundForm
    {
        /// <summary>
        /// Upper limit on message characters, used both as the text box MaxLength and as the base
        /// of the remaining-characters counter.
        /// </summary>
        private const int MSGLENGTH = 750;
        /// <summary>
        /// Separates numbers in txtPhoneNo; AddPhoneNumbers joins with it and ReturnSMObject splits
        /// on it.
        /// </summary>
        private const string strPhoneSeparator = ";";

        private System.ComponentModel.Container components = null;

        private ZMLabel lblMessage;
        private ImgButton imgButtonNew;
        private ImgButton imgButtonSave;
        private ZMLabel lblPhoneNo;
        private ImgButton imgButtonSend;
        private FlexPanel PanelContactTree;
        private ZMTreeView tvwContacts;
        private ZMLabel lblContactsTitle;
        private ZMLabel lblLeft;
        /// <summary>
        /// When true, GetSIMSignature returns the stored signature and ReturnSMObject prefixes it
        /// to every part.
        /// </summary>
        private bool m_Signature_Message = true;
        private ZMLabel lblStatus;
        private System.Windows.Forms.Button button1;
        private ImgButton imgButtonClose;
        private System.Windows.Forms.ToolTip tpContact;
        private int intNoofChar = MSGLENGTH;
        /// <summary>
        /// Folder under the application start-up directory, handed to each SMSManager created by
        /// Send or Save.
        /// </summary>
        private string MessageFolderPath = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "Messages");
        /// <summary>
        /// Set in InitControls from the active device; stays false if that lookup throws.
        /// </summary>
        private bool pduSupported;
        /// <summary>
        /// Chooses the branch in StartProcess: 0 after Send, 1 after Save.
        /// </summary>
        private int intType = 0;
        /// <summary>
        /// A new instance is created on each Send or Save click; StartProcess sets it to null after
        /// a non-concatenated save.
        /// </summary>
        private SMSManager objSMSManager = null;
        /// <summary>
        /// After the constructor this holds the text budget per part, PERPDUSMSLENGTH minus the
        /// signature length; the counter and the part count divide by it.
        /// </summary>
        private float PERSMSLENGTH = 147;
        /// <summary>
        /// Raised to 140 by getPerSMSLength when the device lacks PDU support, so later splitting
        /// in ReturnSMObject uses the larger size.
        /// </summary>
        private float PERPDUSMSLENGTH = 57;
        private string strSMSMSGEND = "contd..";
        /// <summary>
        /// Length of the formatted signature, captured once in the constructor and subtracted from
        /// each chunk size.
        /// </summary>
        private int intSIMSignatureLength = 0;
        private string strSIMSignatureData = "";
        private int intOldContactIndex = -1;
        /// <summary>
        /// Shared settings store; supplies the signature and the message class keys.
        /// </summary>
        AppDataHandler.AppDataHandler dataHandler;
        internal ZMCheckBox chkConcMsg;
        internal ZMTextBox txtPhoneNo;
        internal ZMTextBox txtMessage;

        /// <summary>
        /// Changing this after construction alters the signature text used by ReturnSMObject but
        /// not intSIMSignatureLength, which the constructor already measured.
        /// </summary>
        public bool Message_With_Signature
        {
            get { return m_Signature_Message; }
            set { m_Signature_Message = value; }
        }

		#region Constructors
		public FrmSendSMS()
		{
			// Order matters here: InitControls sets pduSupported, and dataHandler must be assigned
			// before GetSIMSignature reads a key from it.
			InitializeComponent();
            InitControls();
            dataHandler = AppDataHandler.AppDataHandler.Instance;
            GUIFuncLib.GUIFuncLib.LoadContactsTree(tvwContacts);
            SuspendThread();
            tpContact = new ToolTip();
            m_Signature_Message = true;
            // With the signature "Bob" this yields "From: (Bob) ", a length of 12; with no stored
            // signature the length is 0.
            string stSIMSignature = GetSIMSignature();
            intSIMSignatureLength = stSIMSignature.Length;
            // The call is kept for its side effect: without PDU support it raises PERPDUSMSLENGTH
            // to 140 before the next line uses it.
            PERSMSLENGTH = getPerSMSLength();
            // With PDU support and a 12-character signature this gives 57 - 12 = 45 characters per
            // part; without PDU support it gives 140 - 12 = 128.
            PERSMSLENGTH = PERPDUSMSLENGTH - intSIMSignatureLength;

            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
        }
		#endregion

        #region Initialize Controls
        /// <summary>
        /// Disposes the designer container when disposing is true, then lets the base form release
        /// its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls and wires their events; Send and Save start disabled
        /// until ChangeSMSButtonsStatus finds both fields filled, and most label texts set here are
        /// replaced by InitControls.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtMessage = new ZMTextBox();
            this.lblMessage = new ZMLabel();
            this.imgButtonNew = new ImgButton();
            this.imgButtonSave = new ImgButton();
            this.lblPhoneNo = new ZMLabel();
            this.txtPhoneNo = new ZMTextBox();
            this.imgButtonSend = new ImgButton();
            this.PanelContactTree = new FlexPanel();
            this.lblContactsTitle = new ZMLabel();
            this.tvwContacts = new ZMTreeView();
            this.lblLeft = new ZMLabel();
            this.lblStatus = new ZMLabel();
            this.button1 = new System.Windows.Forms.Button();
            this.imgButtonClose = new ImgButton();
            this.chkConcMsg = new ZMCheckBox();
            this.PanelContactTree.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtMessage
            // 
            this.txtMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtMessage.Location = new System.Drawing.Point(9, 56);
            this.txtMessage.MaxLength = MSGLENGTH;
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMessage.Size = new System.Drawing.Size(249, 119);
            this.txtMessage.TabIndex = 5;
            this.txtMessage.Text = "";
            this.txtMessage.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ValidateMessage);
            this.txtMessage.TextChanged += new System.EventHandler(this.txtMessage_TextChanged);
            // 
            // lblMessage
            // 
            this.lblMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage.Location = new System.Drawing.Point(9, 36);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(79, 18);
            this.lblMessage.TabIndex = 3;
            this.lblMessage.Text = GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.SENDSMS_Message);
            // 
            // imgButtonNew
            // 
            this.imgButtonNew.AutoSize = false;
            this.imgButtonNew.Caption = "";
            this.imgButtonNew.CaptionAtBottom = false;
            this.imgButtonNew.ImageOff = null;
            this.imgButtonNew.ImageOn = null;
            this.imgButtonNew.Location = new System.Drawing.Point(9, 182);
            this.imgButtonNew.Name = "imgButtonNew";
            this.imgButtonNew.ShowFocusRect = false;
            this.imgButtonNew.Size = new System.Drawing.Size(80, 24);
            this.imgButtonNew.TabIndex = 6;
            this.imgButtonNew.Click += new System.EventHandler(this.imgButtonNew_Click);
            // 
            // imgButtonSave
            // 
            this.imgButtonSave.AutoSize = false;
            this.imgButtonSave.Caption = "";
            this.imgButtonSave.CaptionAtBottom = false;
            this.imgButtonSave.Enabled = false;
            this.imgButtonSave.ImageOff = null;
            this.imgButtonSave.ImageOn = null;
            this.imgButtonSave.Location = new System.Drawing.Point(182, 182);
            this.imgButtonSave.Name = "imgButtonSave";
            this.imgButtonSave.ShowFocusRect = false;
            this.imgButtonSave.Size = new System.Drawing.Size(80, 24);
            this.imgButtonSave.TabIndex = 7;
            this.imgButtonSave.Click += new System.EventHandler(this.imgButtonSave_Click);
            // 
            // lblPhoneNo
            // 
            this.lblPhoneNo.BackColor = System.Drawing.Color.Transparent;
            this.lblPhoneNo.Location = new System.Drawing.Point(9, 237);
            this.lblPhoneNo.Name = "lblPhoneNo";
            this.lblPhoneNo.Size = new System.Drawing.Size(224, 18);
            this.lblPhoneNo.TabIndex = 8;
            this.lblPhoneNo.Text = GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.SENDSMS_SendMsgTo);
            // 
            // txtPhoneNo
            // 
            this.txtPhoneNo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPhoneNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPhoneNo.Location = new System.Drawing.Point(9, 255);
            this.txtPhoneNo.MaxLength = 0;
            this.txtPhoneNo.Name = "txtPhoneNo";
            this.txtPhoneNo.Size = new System.Drawing.Size(249, 22);
            this.txtPhoneNo.TabIndex = 9;
            this.txtPhoneNo.Text = "";
            this.txtPhoneNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ValidatePhoneNumbers);
            this.txtPhoneNo.TextChanged += new System.EventHandler(this.txtPhoneNo_TextChanged);
            // 
            // imgButtonSend
            // 
            this.imgButtonSend.AutoSize = false;
            this.imgButtonSend.Caption = "";
            this.imgButtonSend.CaptionAtBottom = false;
            this.imgButtonSend.Enabled = false;
            this.imgButtonSend.ImageOff = null;
            this.imgButtonSend.ImageOn = null;
            this.imgButtonSend.Location = new System.Drawing.Point(182, 286);
            this.imgButtonSend.Name = "imgButtonSend";
            this.imgButtonSend.ShowFocusRect = false;
            this.imgButtonSend.Size = new System.Drawing.Size(80, 24);
            this.imgButtonSend.TabIndex = 11;
            this.imgButtonSend.Click += new System.EventHandler(this.imgButtonSend_Click);
            // 
            // PanelContactTree
            // 
            this.PanelContactTree.BackColor = System.Drawing.Color.White;
            this.PanelContactTree.BorderColor = System.Drawing.SystemColors.Control;
            this.PanelContactTree.Controls.Add(this.lblContactsTitle);
            this.PanelContactTree.Controls.Add(this.tvwContacts);
            this.PanelContactTree.DrawImage = null;
            this.PanelContactTree.Location = new System.Drawing.Point(276, 36);
            this.PanelContactTree.Name = "PanelContactTree";
            this.PanelContactTree.PanelShape = FlexPanelShape.Square;
            this.PanelContactTree.Size = new System.Drawing.Size(265, 235);
            this.PanelContactTree.TabIndex = 21;
            // 
            // lblContactsTitle
            // 
            this.lblContactsTitle.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(148)), ((System.Byte)(174)), ((System.Byte)(206)));
            this.lblContactsTitle.Location = new System.Drawing.Point(1, 1);
            this.lblContactsTitle.Name = "lblContactsTitle";
            this.lblContactsTitle.Size = new System.Drawing.Size(262, 19);
            this.lblContactsTitle.TabIndex = 0;
            this.lblContactsTitle.Text = GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.SENDSMS_Message);
            this.lblContactsTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tvwContacts
            // 
            this.tvwContacts.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvwContacts.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tvwContacts.ImageIndex = -1;
            this.tvwContacts.Location = new System.Drawing.Point(4, 26);
            this.tvwContacts.Name = "tvwContacts";
            this.tvwContacts.SelectedImageIndex = -1;
            this.tvwContacts.Size = new System.Drawing.Size(256, 201);
            this.tvwContacts.TabIndex = 1;
            this.tvwContacts.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tvwContacts_KeyPress);
            this.tvwContacts.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwContacts_AfterSelect);
            this.tvwContacts.DoubleClick += new System.EventHandler(this.tvwContacts_DoubleClick);
            this.tvwContacts.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tvwContacts_MouseMove);
            // 
            // lblLeft
            // 
            this.lblLeft.BackColor = System.Drawing.Color.Transparent;
            this.lblLeft.Location = new System.Drawing.Point(79, 36);
            this.lblLeft.Name = "lblLeft";
            this.lblLeft.Size = new System.Drawing.Size(179, 18);
            this.lblLeft.TabIndex = 4;
            this.lblLeft.Text = GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.SENDSMS_Message);
            this.lblLeft.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblStatus
            // 
            this.lblStatus.BackColor = System.Drawing.Color.Transparent;
            this.lblStatus.Location = new System.Drawing.Point(11, 286);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(128, 18);
            this.lblStatus.TabIndex = 10;
            this.lblStatus.Text = GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.Label_Wait) + "...........";
            this.lblStatus.Visible = false;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(127, 261);
            this.button1.Name = "button1";
            this.button1.TabIndex = 12;
            this.button1.Text = "button1";
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // imgButtonClose
            // 
            this.imgButtonClose.AutoSize = false;
            this.imgButtonClose.Caption = "";
            this.imgButtonClose.CaptionAtBottom = false;
            this.imgButtonClose.ImageOff = null;
            this.imgButtonClose.ImageOn = null;
            this.imgButtonClose.Location = new System.Drawing.Point(451, 287);
            this.imgButtonClose.Name = "imgButtonClose";
            this.imgButtonClose.ShowFocusRect = false;
            this.imgButtonClose.Size = new System.Drawing.Size(80, 24);
            this.imgButtonClose.TabIndex = 22;
            this.imgButtonClose.Click += new System.EventHandler(this.imgButtonClose_Click);
            // 
            // chkConcMsg
            // 
            this.chkConcMsg.Checked = true;
            this.chkConcMsg.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkConcMsg.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkConcMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkConcMsg.Location = new System.Drawing.Point(10, 216);
            this.chkConcMsg.Name = "chkConcMsg";
            this.chkConcMsg.Size = new System.Drawing.Size(249, 19);
            this.chkConcMsg.TabIndex = 23;
            this.chkConcMsg.Text = GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.CheckBtn_ConcatanateMessage);
            this.chkConcMsg.Click += new System.EventHandler(this.chkConcMsg_Click);
            // 
            // FrmSendSMS
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(566, 363);
            this.Controls.Add(this.chkConcMsg);
            this.Controls.Add(this.imgButtonClose);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblLeft);
            this.Controls.Add(this.PanelContactTree);
            this.Controls.Add(this.imgButtonSend);
            this.Controls.Add(this.txtPhoneNo);
            this.Controls.Add(this.lblPhoneNo);
            this.Controls.Add(this.imgButtonSave);
            this.Controls.Add(this.imgButtonNew);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.txtMessage);
            this.DockPadding.Top = 24;
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "FrmSendSMS";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FrmSendSMS";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FrmSendSMS_Closing);
            this.Closed += new System.EventHandler(this.FrmSendSMS_Closed);
            this.Activated += new System.EventHandler(this.FrmSendSMS_Activated);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FrmSendSMS_Paint);
            this.PanelContactTree.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The Paint, Closing, Closed and Activated handlers wired in InitializeComponent have
        /// empty bodies.
        /// </summary>
        private void FrmSendSMS_Paint(object sender, PaintEventArgs e)
        {            
        }
        
        private void FrmSendSMS_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void FrmSendSMS_Closed(object sender, System.EventArgs e)
        {
        }

        private void FrmSendSMS_Activated(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Shows the contact's phone number as a tooltip while the mouse is over a contact node;
        /// string-tagged and untagged nodes clear it.
        /// </summary>
        private void tvwContacts_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // When no node is under the cursor the tooltip keeps its previous text.
                TreeNode node = tvwContacts.GetNodeAt(e.X, e.Y);
                if (node != null)
                {
                    int index = node.Index;
                    if (index != -1)
                        if (node != null)
                            if (node.Tag != null)
                                if (node.Tag is string)
                                    tpContact.SetToolTip(tvwContacts, "");
                                else
                                {
                                    // Any tag that is neither a string nor a Contact makes this
                                    // cast throw; the catch below only logs it.
                                    Contact selectedContact = (Contact)node.Tag;
                                    if (selectedContact != null)
                                        tpContact.SetToolTip(tvwContacts, selectedContact.PhoneNumber);
                                    else
                                        tpContact.SetToolTip(tvwContacts, "");
                                }
                            else
                                tpContact.SetToolTip(tvwContacts, "");
                        else
                            tpContact.SetToolTip(tvwContacts, "");
                }
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }

        }

        /// <summary>
        /// Mutates the PERPDUSMSLENGTH field, not just the return value, so after a call without
        /// PDU support every later reader sees 140.
        /// </summary>
        private float getPerSMSLength()
        {
            if (!pduSupported) PERPDUSMSLENGTH = 140;
            return PERPDUSMSLENGTH;
        }

        /// <summary>
        /// Resets PERSMSLENGTH to the full part length without subtracting the signature length,
        /// unlike the constructor.
        /// </summary>
        public void BlankMSGLength()
        {
            PERSMSLENGTH = getPerSMSLength();
        }

        //Initialize Form Controls
        private void InitControls()
        {
            // Replaces the design-time captions and fonts with localized strings and the active
            // skin, then probes the connected device.
            GUIFuncLib.GUIFuncLib.initDialogImages(this, false);
            this.Text = GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.SENDSMS_Title);
            lblContactsTitle.Text = GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.SENDSMS_FolderList);
            lblMessage.Text = GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.SENDSMS_Message);
            lblPhoneNo.Text = GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.SENDSMS_SendMsgTo);
            lblContactsTitle.Font = GUIFuncLib.GUIFuncLib.ActiveSkin.FONTS_DATA;
            lblMessage.Font = GUIFuncLib.GUIFuncLib.ActiveSkin.FONTS_DATA;
            lblPhoneNo.Font = GUIFuncLib.GUIFuncLib.ActiveSkin.FONTS_DATA;
            tvwContacts.Font = lblLeft.Font = GUIFuncLib.GUIFuncLib.ActiveSkin.FONTS_DATA;
            chkConcMsg.Font = GUIFuncLib.GUIFuncLib.ActiveSkin.FONTS_DATA;
            txtPhoneNo.Font = GUIFuncLib.GUIFuncLib.ActiveSkin.FONTS_DATA;
            txtMessage.Font = GUIFuncLib.GUIFuncLib.ActiveSkin.FONTS_DATA;
            lblStatus.Font = GUIFuncLib.GUIFuncLib.ActiveSkin.FONTS_DATA;

            GUIFuncLib.GUIFuncLib.initImgButton28(imgButtonClose);
            GUIFuncLib.GUIFuncLib.initImgButton28(imgButtonSave);
            GUIFuncLib.GUIFuncLib.initImgButton28(imgButtonSend);
            GUIFuncLib.GUIFuncLib.initImgButton28(imgButtonNew);

            // The leading "&" makes the first letter of each caption an Alt-key mnemonic.
            imgButtonNew.Caption = "&" + GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.SENDSMS_New);
            imgButtonSave.Caption = "&" + GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.SENDSMS_Save);
            imgButtonSend.Caption = "&" + GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.SENDSMS_Send);
            imgButtonClose.Caption = "&" + GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.SendSMS_Close);
            chkConcMsg.Text = GUIFuncLib.GUIFuncLib.ActiveLang.getString(ApplicationConstants.Common.SMS_Concatanate);

            txtMessage.Text = "";
            txtPhoneNo.Text = "";
            txtMessage.Focus();
            txtMessage.MaxLength = MSGLENGTH;
            // With an empty message the counter reads "750(0)": characters left, then parts in
            // brackets.
            lblLeft.Text = MSGLENGTH.ToString() + "(0)";
            DevicePlugin mobileDevice = null;
            try
            {
                // USB is tried first and Bluetooth only if no USB plugin is active; with neither,
                // PDU support is assumed.
                mobileDevice = GUIFuncLib.GUIFuncLib.GetActivePlugin(NetworkType.USB);
                if (mobileDevice == null)
                    mobileDevice = GUIFuncLib.GUIFuncLib.GetActivePlugin(NetworkType.BT);
                if (mobileDevice != null)
                    pduSupported = ((ISMS)mobileDevice).SupportsPDU;
                else
                    pduSupported = true;
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
            chkConcMsg.Visible = true;
            // A device whose descriptive name contains "Novatel" gets concatenation switched off
            // and disabled, whatever its PDU flag says.
            if (mobileDevice != null)
            {
                if (mobileDevice.SelectedDevice.DescriptiveName.IndexOf("Novatel") >= 0)
                    chkConcMsg.Enabled = chkConcMsg.Checked = false;
            }
            else
                chkConcMsg.Checked = pduSupported;
            // Runs last, so a device without PDU support always ends with concatenation unchecked
            // and disabled, including when the probe above threw before pduSupported was set.
            if (!pduSupported)
                chkConcMsg.Enabled = chkConcMsg.Checked = false;
        }

        /// <summary>
        /// checks whether the passed number is in sms format
        /// </summary>
        /// <param name="strPhoneNumber"></param>
        /// <returns></returns>
        private bool ValidNumber(string strPhoneNumber)
        {
            // Matches if any single digit appears anywhere, so "abc1" passes and only strings with
            // no digit fail.
            Regex regEx = new Regex("[0-9]\\s*");
            return regEx.IsMatch(strPhoneNumber);
        }
        /// <summary>
        /// adds phone numbers separated by semicolon to the textbox
        /// </summary>
        /// <param name="strNumber"></param>
        private void AddPhoneNumbers(string strNumber)
        {
            // Drops every character except digits and '+', e.g. "+1 (555) 123" becomes "+1555123";
            // numbers already in the box are not checked, so the same one can be appended twice.
            strNumber = Regex.Replace(strNumber, @"[^\d+]+", "");
            if (txtPhoneNo.Text.Trim() == "")
                txtPhoneNo.Text = strNumber;
            else
                txtPhoneNo.Text += strPhoneSeparator + strNumber;
        }

        private bool SaveMessage(SMSFolderType FolderType)
        {
            return true;
        }
        //gets the message bit to be appended to the main message
        public string GetSIMSignature()
        {
            // Returns an empty string when signatures are off or the stored key is blank after
            // trimming; otherwise wraps it as "From: (text) " with a trailing space.
            string strSignature = "";
            if (m_Signature_Message)
            {
                strSignature = dataHandler.ReadKey("KeySIMSignature").Trim();
                if (strSignature.Length > 0) strSignature = "From: (" + strSignature + ") ";
            }
            return strSignature;
        }

        /// <summary>
        /// Picks the default alphabet only when every character is in the 0x00-0x7F range; "hello"
        /// gives def, "café" gives ucs2.
        /// </summary>
        private void setDCScheme(string message, out DCScheme enScheme)
        {
            enScheme = DCScheme.ucs2;
            MatchCollection colMatches;
            colMatches = Regex.Matches(message, @"[^\x00-\x7F]");
            if (colMatches.Count == 0) enScheme = DCScheme.def; //not unicode...
            else enScheme = DCScheme.ucs2;

            // Concatenated sending always uses ucs2, even for plain ASCII text.
            if (chkConcMsg.Checked) enScheme = DCScheme.ucs2;
        }
        /// <summary>
        /// this will eat up the message and divide it into multiple messages
        /// these messages will arranged in sequence so as to go to PDU
        /// </summary>
        /// <returns></returns>        
        private PDUExtract[] GetPDUMessages(string strPhone, string strFullMessage, out DCScheme enScheme)
        {
            PDUExtract[] PDUArr;
            // The same reference number 110 is passed for every concatenated message.
            int refNumber = 110;
            setDCScheme(strFullMessage, out enScheme);
            // Enum.Parse matches the KeySMSClass setting case-insensitively and throws if it names
            // no MsgClass member; ReturnSMObject logs and rethrows that.
            PDUArr = SMSInfo.ConvertToConcatenatedPDU(strPhone, strFullMessage, enScheme, refNumber, (MsgClass)Enum.Parse(typeof(MsgClass), dataHandler.ReadKey("KeySMSClass"), true));
            return PDUArr;
        }
        /// <summary>
        /// creates the shortmessage array of the messages
        /// </summary>
        /// <returns></returns>
        private ShortMessage[] ReturnSMObject()
        {
            PDUExtract[] PDUArr = null;
            string strSIMSignature = "";
            DCScheme enScheme;
            int subMessageParts = 0;
            int numparts = 0;
            // Signature is recomputed here, so a change to Message_With_Signature since
            // construction affects the text but not the chunk size.
            if (m_Signature_Message) strSIMSignature = GetSIMSignature();
            ShortMessage[] objSMArr = null;
            try
            {
                int intMessageLength = txtMessage.Text.Length;
                // PERSMSLENGTH is a float, so this is real division: 100 characters at 45 per part
                // gives Ceiling(2.22) = 3 parts.
                double parts = System.Math.Ceiling(intMessageLength / PERSMSLENGTH);
                // Empty entries from ";;" or a trailing ";" still count toward the array size
                // below but are skipped in the loop.
                string[] ContactNumbers = txtPhoneNo.Text.Trim().Split(strPhoneSeparator.ToCharArray());
                #region Construct SM Array Text Mode
                if (!chkConcMsg.Checked)
                    objSMArr = new ShortMessage[(int)Math.Ceiling(this.txtMessage.Text.Length / PERSMSLENGTH) * ContactNumbers.Length];
                for (int index = 0; index < ContactNumbers.Length; index++)
                {
                    if (ContactNumbers[index].Trim() != "")
                    {
                        #region Set Common Fields
                        if (chkConcMsg.Checked)
                        {
                            // In concatenated mode the signature is sent as part of the text given
                            // to the converter, which does its own splitting.
                            PDUArr = GetPDUMessages(ContactNumbers[index], strSIMSignature + txtMessage.Text, out enScheme);
                            if (PDUArr != null)
                            {
                                numparts = PDUArr.Length;
                                // One identifier for all parts of this contact's message; CTID
                                // then reads id|total|index, e.g. "...|3|1" to "...|3|3".
                                string identificationString = DateTime.Now.ToString() + "-" + DateTime.Now.Millisecond + "-" + DateTime.Now.Ticks.ToString();
                                // Replaced for each contact and saved immediately below, so the
                                // returned array holds only the last non-empty contact's parts.
                                objSMArr = new ShortMessage[PDUArr.Length];
                                for (int i = 0; i <= PDUArr.Length - 1; i++)
                                {
                                    objSMArr[i] = new ShortMessage();
                                    objSMArr[i].From = "";
                                    objSMArr[i].To = ContactNumbers[index];
                                    objSMArr[i].SMSMessage = PDUArr[i].OriginalMsg;
                                    objSMArr[i].Read = 0;
                                    objSMArr[i].Recvd_Sent_Date = DateTime.Now.ToString("HH:mm:ss dd-MM-yyyy");
                                    objSMArr[i].MSGID = "";
                                    objSMArr[i].Acknowledge = "";
                                    objSMArr[i].DataEncoding = enScheme;
                                    objSMArr[i].PDUMessage = PDUArr[i].PDUString;
                                    objSMArr[i].CTID = identificationString + "|" + numparts.ToString() + "|" + (i + 1);
                                }
                                if (objSMArr != null)
                                    objSMSManager.SaveMessage(objSMArr);
                            }
                        }
                        else
                        {
                            setDCScheme(txtMessage.Text, out enScheme);
                            if (pduSupported)
                            {
                                string strData = this.txtMessage.Text, strEndText = "";
                                for (int i = 0; i < parts; i++)
                                {
                                    // Takes up to PERPDUSMSLENGTH minus the signature length
                                    // characters from the front, or whatever remains if less.
                                    string strMessage = strData.Substring(0, strData.Length >= (PERPDUSMSLENGTH - intSIMSignatureLength) ? (int)(PERPDUSMSLENGTH - intSIMSignatureLength) : strData.Length);
                                    strEndText = "";
                                    if (parts > 1)
                                    {
                                        // Multi-part messages get a counter prefix, so part 1 of 3
                                        // becomes "(1 of 3)->From: (Bob) text".
                                        strEndText = "(" + (i + 1).ToString() + " of " + parts.ToString() + ")->";
                                    }
                                    strMessage = strEndText + strSIMSignature + " " + strMessage;
                                    objSMArr[subMessageParts] = new ShortMessage();
                                    objSMArr[subMessageParts].From = "";
                                    objSMArr[subMessageParts].To = ContactNumbers[index];
                                    // Trim removes the leading space that appears when there is no
                                    // prefix and no signature.
                                    objSMArr[subMessageParts].SMSMessage = strMessage.Trim();
                                    objSMArr[subMessageParts].Read = 0;
                                    objSMArr[subMessageParts].Recvd_Sent_Date = DateTime.Now.ToString("HH:mm:ss dd-MM-yyyy");
                                    objSMArr[subMessageParts].MSGID = "";
                                    objSMArr[subMessageParts].Acknowledge = "";
                                    // Removes the same count taken by Substring above, so the next
                                    // iteration starts at the following chunk.
                                    strData = strData.Remove(0, strData.Length >= (PERPDUSMSLENGTH - intSIMSignatureLength) ? (int)(PERPDUSMSLENGTH - intSIMSignatureLength) : strData.Length);
                                    objSMArr[subMessageParts].DataEncoding = enScheme;
                                    // The PDU is always encoded as ucs2, while DataEncoding
                                    // records the scheme chosen by setDCScheme.
                                    objSMArr[subMessageParts].PDUMessage = SMSInfo.ConvertToPDU(ContactNumbers[index], strMessage.Trim(), DCScheme.ucs2, (MsgClass)Enum.Parse(typeof(MsgClass), dataHandler.ReadKey("KeySMSClass"), true));
                                    objSMArr[subMessageParts].CTID = "";
                                    subMessageParts++;
                                }

                            }
                            else
                            {
                                // Same splitting as the PDU branch, but PDUMessage stays empty so
                                // only the plain text is stored.
                                string strData = this.txtMessage.Text, strEndText = "";
                                for (int i = 0; i < parts; i++)
                                {
                                    string strMessage = strData.Substring(0, strData.Length >= (PERPDUSMSLENGTH - intSIMSignatureLength) ? (int)(PERPDUSMSLENGTH - intSIMSignatureLength) : strData.Length);
                                    strEndText = "";
                                    if (parts > 1)
                                    {
                                        strEndText = "(" + (i + 1).ToString() + " of " + parts.ToString() + ")->";
                                    }
                                    strMessage = strEndText + strSIMSignature + " " + strMessage;
                                    objSMArr[subMessageParts] = new ShortMessage();
                                    objSMArr[subMessageParts].From = "";
                                    objSMArr[subMessageParts].To = ContactNumbers[index];
                                    objSMArr[subMessageParts].SMSMessage = strMessage.Trim();
                                    objSMArr[subMessageParts].Read = 0;
                                    objSMArr[subMessageParts].Recvd_Sent_Date = DateTime.Now.ToString("HH:mm:ss dd-MM-yyyy");
                                    objSMArr[subMessageParts].MSGID = "";
                                    objSMArr[subMessageParts].Acknowledge = "";
                                    strData = strData.Remove(0, strData.Length >= (PERPDUSMSLENGTH - intSIMSignatureLength) ? (int)(PERPDUSMSLENGTH - intSIMSignatureLength) : strData.Length);
                                    objSMArr[subMessageParts].DataEncoding = enScheme;
                                    objSMArr[subMessageParts].PDUMessage = "";
                                    objSMArr[subMessageParts].CTID = "";
                                    subMessageParts++;//increment the index
                                }
                            }
                        }
                        #endregion

                    }
                }
                #endregion

            }
            catch (System.Exception ex)
            {
                // Logs and rethrows, so the failure reaches EndInvoke in EndProcess and the form
                // stays open.
                GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
                throw;
            }
            return objSMArr;
        }
        /// <summary>
        /// Validates the phone numbers to be correct phone no and 
        /// no other junk are added to the phone no text field 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValidatePhoneNumbers(object sender, KeyPressEventArgs e)
        {
            // Accepts only digits, ';', '+' and backspace (char 8); every other typed key is
            // swallowed.
            if ((e.KeyChar >= '0' && e.KeyChar <= '9') || (e.KeyChar == ';') || (e.KeyChar == '+') || (e.KeyChar == (char)8))
                e.Handled = false;
            else
                e.Handled = true;
        }
        /// <summary>
        /// Validats the message textbox events. Accepts only CR or 
        /// some text
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValidateMessage(object sender, KeyPressEventArgs e)
        {
            // Blocks Enter so the multiline box never receives line breaks.
            if ((e.KeyChar == '\r') || (e.KeyChar == '\n')) e.Handled = true;
        }

        private void FrmSendSMS_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
        }
        /// <summary>
        /// used to call changed the button status either it should be enabled or disabled
        /// </summary>
        private void ChangeSMSButtonsStatus()
        {
            // Both fields must contain more than whitespace before Send and Save are enabled.
            if ((txtPhoneNo.Text.Trim().Length > 0) && (txtMessage.Text.Trim().Length > 0))
            {
                imgButtonSend.Enabled = true;
                imgButtonSave.Enabled = true;
            }
            else
            {
                imgButtonSend.Enabled = false;
                imgButtonSave.Enabled = false;
            }
        }

        private void imgButtonNew_Click(object sender, System.EventArgs e)
        {
            // Clears only the message; the resulting TextChanged updates the counter and disables
            // the buttons, while recipients remain.
            txtMessage.Text = "";
        }

        private void txtMessage_TextChanged(object sender, System.EventArgs e)
        {
            // Cast to TextBox; chkConcMsg_Click also calls this with txtMessage as sender.
            TextBox txtSender = (TextBox)sender;
            if (chkConcMsg.Checked)
                lblLeft.Text = (MSGLENGTH - txtSender.Text.Length) + " ";
            else
                lblLeft.Text = (MSGLENGTH - txtSender.Text.Length) + "(" + Math.Ceiling(txtMessage.Text.Length / PERSMSLENGTH).ToString() + ")";
            ChangeSMSButtonsStatus();
        }

        private void txtPhoneNo_TextChanged(object sender, System.EventArgs e)
        {
            ChangeSMSButtonsStatus();
        }

        private void tvwContacts_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            string strMobileNo = "";
            try
            {
                // Enter on a contact node adds its number just as a double-click does; with no
                // selected node the null access is caught and logged.
                if (e.KeyChar == '\r') //enter key
                {
                    TreeView treeVw = (TreeView)sender;
                    if (treeVw.SelectedNode.Tag != null && treeVw.SelectedNode.Tag is Contact)
                    {
                        Contact selectedContact = (Contact)treeVw.SelectedNode.Tag;
                        strMobileNo = FormatPhoneNumber(selectedContact.PhoneNumber);
                        if (ValidNumber(strMobileNo))
                            AddPhoneNumbers(strMobileNo);
                    }
                    treeVw = null;
                }
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }

        /// <summary>
        /// Removes brackets, hyphens and spaces only; AddPhoneNumbers strips any remaining
        /// non-digit characters apart from '+'.
        /// </summary>
        private string FormatPhoneNumber(string strPhone)
        {
            StringBuilder sbPhone = new StringBuilder(strPhone);
            sbPhone.Replace("(", "");
            sbPhone.Replace(")", "");
            sbPhone.Replace("-", "");
            sbPhone.Replace(" ", "");

            return sbPhone.ToString();
        }

        private void tvwContacts_DoubleClick(object sender, System.EventArgs e)
        {
            string strMobileNo = "";
            // This local shadows the tvwContacts field and refers to whichever tree raised the
            // event.
            TreeView tvwContacts = (TreeView)sender;
            try
            {
                if ((tvwContacts.SelectedNode.Tag != null) && (tvwContacts.SelectedNode.Tag is Contact))
                {
                    Contact selectedContact = (Contact)tvwContacts.SelectedNode.Tag;
                    strMobileNo = FormatPhoneNumber(selectedContact.PhoneNumber);
                    if (ValidNumber(strMobileNo))
                        AddPhoneNumbers(strMobileNo);
                }
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }
        /// <summary>
        /// method to save the message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgButtonSave_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Each click creates a new manager aimed at the Draft folder; intType 1 tells
                // StartProcess which branch to run.
                objSMSManager = new SMSManager();
                objSMSManager.SMSFolderPath = MessageFolderPath;
                objSMSManager.MessagesFolder = SMSFolderType.Draft;
                intType = 1;
                StartThread();
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }

        /// <summary>
        /// this is the send button . this method will initiate the 
        /// sending process on pressing the send button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void imgButtonSend_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Same as Save but targets the Outbox with intType 0.
                objSMSManager = new SMSManager();
                objSMSManager.SMSFolderPath = MessageFolderPath;
                objSMSManager.MessagesFolder = SMSFolderType.Outbox;
                intType = 0;
                StartThread();
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }

        private void ShowStatus()
        {
            lblStatus.Visible = true;
            // Disables both buttons while the background call runs so a second click cannot start
            // another.
            imgButtonSave.Enabled = false;
            imgButtonSend.Enabled = false;
        }

        private void HideStatus()
        {
            lblStatus.Visible = false;
            // Re-enables both buttons even if one of the fields is now blank.
            imgButtonSave.Enabled = true;
            imgButtonSend.Enabled = true;
        }

        private void EndProcess(IAsyncResult iAResult)
        {
            // The callback arrives on a thread-pool thread, so it re-posts itself to the UI thread
            // before touching controls.
            if (InvokeRequired) { BeginInvoke(new AsyncCallback(EndProcess), iAResult); return; }
            SendSMS sendSMS = (SendSMS)((AsyncResult)iAResult).AsyncDelegate;
            bool blSaved = true;
            // EndInvoke rethrows any exception from StartProcess; that is what turns a failed save
            // into blSaved = false.
            try { sendSMS.EndInvoke(iAResult); }
            catch (System.Exception) { blSaved = false; }
            HideStatus();
            // The form closes only after a successful save; on failure it stays open with the
            // buttons enabled again.
            if (blSaved) this.Close();
        }
        /// <summary>
        /// called to start the thread
        /// </summary>
        private void SuspendThread()
        {
            // Starts the empty SuspendActiveStatus on a thread-pool thread with no callback and no
            // wait.
            ThreadSuspend instance = new ThreadSuspend(SuspendActiveStatus);
            instance.BeginInvoke(null, null);
        }
        /// <summary>
        /// this dummy method is called to keep the thread open for access to the activestatus
        /// </summary>
        private void SuspendActiveStatus()
        {
        }
        /// <summary>
        /// async call to the begin private method
        /// </summary>
        private void ImplementSMSAsync()
        {
            // Runs StartProcess on a thread-pool thread and registers EndProcess as its completion
            // callback.
            SendSMS delAsyncStart = new SendSMS(StartProcess);
            AsyncCallback cbSendSMS = new AsyncCallback(EndProcess);
            delAsyncStart.BeginInvoke(cbSendSMS, null);
        }
        /// <summary>
        /// Sends the message to the phone based on the type passed
        /// 0-save in out
        /// 1-save in drafts
        /// </summary>
        private void StartProcess()
        {
            // Invoke blocks the pool thread until StartProcess finishes on the UI thread, where it
            // can read the controls, and carries any exception back so EndInvoke sees it.
            if (InvokeRequired) { Invoke(new SendSMS(StartProcess)); return; }
            switch (intType)
            {
                case 0:
                    // In concatenated mode ReturnSMObject saves each contact's parts itself, so
                    // its return value is not used.
                    if (chkConcMsg.Checked)
                        ReturnSMObject();
                    else
                    {
                        // Otherwise the whole array for every recipient is saved in one call; the
                        // folder was chosen by the click handler.
                        objSMSManager.SaveMessage(ReturnSMObject());
                        objSMSManager = null;
                    }
                    break;
                case 1:
                    if (chkConcMsg.Checked)
                        ReturnSMObject();
                    else
                    {
                        objSMSManager.SaveMessage(ReturnSMObject());
                        objSMSManager = null;
                    }
                    break;
            }
        }
        /// <summary>
        /// private method to start the thread
        /// </summary>
        private void StartThread()
        {
            // Status must show before the asynchronous call so the buttons are disabled before
            // work begins.
            ShowStatus();
            ImplementSMSAsync();
        }

        private void tvwContacts_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
        }

        private void imgButtonClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void chkConcMsg_Click(object sender, System.EventArgs e)
        {
            // Recomputes the counter because its format depends on whether concatenation is
            // checked.
            txtMessage_TextChanged(txtMessage, e);
        }
        /// <summary>
        /// StartProcess and the delegate recovered in EndProcess share this signature, so the cast
        /// there must match it.
        /// </summary>
        private delegate void SendSMS();
        private delegate void ThreadSuspend();
    }
}
