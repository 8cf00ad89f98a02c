using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Threading;

using GUIFuncLib;
using LanguageHandler;
using CommonInterfaces;
using ClientInterfaces;
using AppDataHandler;
using ApplicationConstants;
using static GUIFuncLib.GUIFuncLib;

namespace CyreZo
{
	/// <summary>
	/// Summary description for FrmSMS.
	/// </summary>
	public class FrmSMS : MDIClientForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private Image imgOff = ActiveSkin.IMAGES_CLOSEOFF;
		private Image imgOn = ActiveSkin.IMAGES_CLOSEON;
		
		/// <summary>
		/// Marks "no row shown yet". It is stored in m_intLastRow and is also what
		/// ReturnMessageRowNumber returns when no message matches.
		/// </summary>
		private const int INT_INVALID_ROW = -1;


		/// <summary>
		/// The "Messages" folder under the application's start directory. It is handed to
		/// SMSManager on every grid fill.
		/// </summary>
		private string MessageFolderPath = Path.Combine(Application.StartupPath, @"Messages");
		/// <summary>
		/// One manager instance serves every folder. Which folder it acts on depends on
		/// MessagesFolder, so that property must be set before any call that depends on it.
		/// </summary>
		private SMSManager objSMSManager = null;
		/// <summary>
		/// Becomes 1 after the first click in a cell text box and is never reset in this form, so
		/// TextBox_Click forwards only that first click.
		/// </summary>
		private int intGridClick = 0;

		/// <summary>
		/// Makes sure the inbox is loaded only on the first activation, not every time the MDI
		/// child regains focus.
		/// </summary>
		private bool blFormActivated = false;

		DataGridTableStyle dgtabStyleFolder = null;
		private ZMPanel panelLeftShortcuts;
		private ZMSplitter splitVertical;
		private ZMPanel panelRightUpper;
		private FlexPanel panelWindow;
		private ZMSplitter splitHorizontal;
		private ZMLabel lblContactDetail;
		private ZMPanel panelShortcuts;
		private ZMPanel panelWhiteLine;
		private ZMPanel panelFromTo;
		private ZMTextBox txtMessage;
		private ZMLabel lblFrom;
		private FlexButton flexButtonSendSMS;
		private FlexButton flexButtonInbox;
		private FlexButton flexButtonUpdates;
		private FlexButton flexButtonDeleteItems;
		private FlexButton flexButtonSentItems;
		private FlexButton flexButtonDraft;
		private FlexButton flexButtonOutbox;
		private ZMPanel panel1;
		private ZMLabel label1;
		private ZMPanel panel2;
		private ZMDataGrid dgFolder;
		private ZMLabel lblSendSMS;
		private ZMLabel lblInbox;
		private ZMLabel lblDraft;
		private ZMLabel lblOutbox;
		private ZMLabel lblSentItems;
		private ZMLabel lblDelete;
		private ZMLabel lblUpdates;
		private ZMLabel txtPhoneNos;
		private ZMLabel label2;
		private System.Windows.Forms.Timer tmrRefresh;

		/// <summary>
		/// Grid row whose message is in the detail pane. Resetting it to INT_INVALID_ROW forces the
		/// next cell change to reload the pane, even when the same row number is selected again.
		/// </summary>
		int m_intLastRow;

		ImgButton imgButtonDelete;
		ImgButton imgButtonForward;
		/// <summary>
		/// Folder now bound to the grid. It decides the column layout, the button set, bold unread
		/// rows and the folder the manager is set back to.
		/// </summary>
		SMSFolderType objSMSType;

		/// <summary>
		/// Message objects the manager returns for the current folder, whatever that folder is.
		/// ReturnMessageRowNumber searches this list by ID to turn a grid row into a table row
		/// index. If loading fails, it is an empty list.
		/// </summary>
		ArrayList arrlstInboxMessages = null;

		System.Threading.Timer tmrRefreshOutbox;
		private FlexButton flexButtonPhonebook;
		private ZMLabel lblPhonebook;
		private ImgButton imgButtonReply;

		AppDataHandler.AppDataHandler  dataHandler;
		/// <summary>
		/// InitializeComponent must run before InitControls, because InitControls sets text, fonts
		/// and images on the controls it creates. The row marker starts invalid so the first
		/// selection fills the detail pane.
		/// </summary>
		public FrmSMS()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			InitControls();

			dataHandler = AppDataHandler.AppDataHandler.Instance;

			m_intLastRow = INT_INVALID_ROW;

			objSMSManager = new SMSManager();

			MdiClientFormShape = MDIClientFormShape.Round;
			base.MdiCaptionProperty = MDIClientCaptionProperty.SimpleCaption;

			this.BackColor = ActiveSkin.COLORS_FILL_NEW_PANEL_BACKGROUND;
			this.ClientRegionColor = Color.White;

			base.CaptionBackgroundColor = ActiveSkin.COLORS_FILL_PANEL_HEADER_BACKGROUND;
			base.CaptionText = "SMS";
			base.CaptionTextColor = ActiveSkin.COLORS_FILL_NEW_PANEL_BACKGROUND;
			base.ClientCaptionFont = ActiveSkin.FONTS_CAPTION_BOLD;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components such as tmrRefresh are owned by the components container, so disposing it
			// releases them only on an explicit Dispose.
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmSMS));
			this.panelWindow = new FlexPanel();
			this.txtMessage = new ZMTextBox();
			this.panelFromTo = new ZMPanel();
			this.imgButtonReply = new ImgButton();
			this.imgButtonForward = new ImgButton();
			this.imgButtonDelete = new ImgButton();
			this.txtPhoneNos = new ZMLabel();
			this.lblFrom = new ZMLabel();
			this.splitHorizontal = new ZMSplitter();
			this.panelRightUpper = new ZMPanel();
			this.panel2 = new ZMPanel();
			this.dgFolder = new ZMDataGrid();
			this.panel1 = new ZMPanel();
			this.label1 = new ZMLabel();
			this.panelWhiteLine = new ZMPanel();
			this.splitVertical = new ZMSplitter();
			this.panelLeftShortcuts = new ZMPanel();
			this.panelShortcuts = new ZMPanel();
			this.lblPhonebook = new ZMLabel();
			this.flexButtonPhonebook = new FlexButton();
			this.lblUpdates = new ZMLabel();
			this.lblDelete = new ZMLabel();
			this.lblSentItems = new ZMLabel();
			this.lblOutbox = new ZMLabel();
			this.lblDraft = new ZMLabel();
			this.lblInbox = new ZMLabel();
			this.lblSendSMS = new ZMLabel();
			this.flexButtonUpdates = new FlexButton();
			this.flexButtonDeleteItems = new FlexButton();
			this.flexButtonSentItems = new FlexButton();
			this.flexButtonDraft = new FlexButton();
			this.flexButtonOutbox = new FlexButton();
			this.flexButtonInbox = new FlexButton();
			this.flexButtonSendSMS = new FlexButton();
            lblContactDetail = new ZMLabel();
            label2 = new ZMLabel();
            tmrRefresh = new System.Windows.Forms.Timer(this.components);
            panelWindow.SuspendLayout();
            panelFromTo.SuspendLayout();
            panelRightUpper.SuspendLayout();
            panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgFolder)).BeginInit();
            panel1.SuspendLayout();
            panelLeftShortcuts.SuspendLayout();
            panelShortcuts.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelWindow
            // 
            this.panelWindow.BorderColor = System.Drawing.Color.Transparent;
            this.panelWindow.Controls.Add(this.txtMessage);
            this.panelWindow.Controls.Add(this.panelFromTo);
            this.panelWindow.Controls.Add(this.splitHorizontal);
            this.panelWindow.Controls.Add(this.panelRightUpper);
            this.panelWindow.Controls.Add(this.splitVertical);
            this.panelWindow.Controls.Add(this.panelLeftShortcuts);
            this.panelWindow.DrawImage = null;
            this.panelWindow.Location = new System.Drawing.Point(13, 42);
            this.panelWindow.Name = "panelWindow";
            this.panelWindow.PanelShape = FlexPanelShape.Round;
            this.panelWindow.Size = new System.Drawing.Size(746, 374);
            this.panelWindow.TabIndex = 4;
            // 
            // txtMessage
            // 
            this.txtMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtMessage.Location = new System.Drawing.Point(171, 248);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMessage.Size = new System.Drawing.Size(575, 126);
            this.txtMessage.TabIndex = 7;
            this.txtMessage.Text = "";
            this.txtMessage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtMessage_KeyDown);
            this.txtMessage.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtMessage_KeyPress);
            // 
            // panelFromTo
            // 
            this.panelFromTo.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(148)), ((System.Byte)(174)), ((System.Byte)(206)));
            this.panelFromTo.Controls.Add(this.imgButtonReply);
            this.panelFromTo.Controls.Add(this.imgButtonForward);
            this.panelFromTo.Controls.Add(this.imgButtonDelete);
            this.panelFromTo.Controls.Add(this.txtPhoneNos);
            this.panelFromTo.Controls.Add(this.lblFrom);
            this.panelFromTo.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelFromTo.Location = new System.Drawing.Point(171, 202);
            this.panelFromTo.Name = "panelFromTo";
            this.panelFromTo.Size = new System.Drawing.Size(575, 46);
            this.panelFromTo.TabIndex = 6;
            // 
            // imgButtonReply
            // 
            this.imgButtonReply.AutoSize = false;
            this.imgButtonReply.Caption = "";
            this.imgButtonReply.CaptionAtBottom = false;
            this.imgButtonReply.Enabled = false;
            this.imgButtonReply.ImageOff = null;
            this.imgButtonReply.ImageOn = null;
            this.imgButtonReply.Location = new System.Drawing.Point(287, 12);
            this.imgButtonReply.Name = "imgButtonReply";
            this.imgButtonReply.ShowFocusRect = false;
            this.imgButtonReply.Size = new System.Drawing.Size(80, 24);
            this.imgButtonReply.TabIndex = 10;
            this.imgButtonReply.Visible = false;
            this.imgButtonReply.Click += new System.EventHandler(this.imgButtonReply_Click);
            // 
            // imgButtonForward
            // 
            this.imgButtonForward.AutoSize = false;
            this.imgButtonForward.Caption = "";
            this.imgButtonForward.CaptionAtBottom = false;
            this.imgButtonForward.Enabled = false;
            this.imgButtonForward.ImageOff = null;
            this.imgButtonForward.ImageOn = null;
            this.imgButtonForward.Location = new System.Drawing.Point(491, 12);
            this.imgButtonForward.Name = "imgButtonForward";
            this.imgButtonForward.ShowFocusRect = false;
            this.imgButtonForward.Size = new System.Drawing.Size(80, 24);
            this.imgButtonForward.TabIndex = 9;
            this.imgButtonForward.Visible = false;
            this.imgButtonForward.Click += new System.EventHandler(this.imgButtonForward_Click);
            this.imgButtonForward.Load += new System.EventHandler(this.imgButtonForward_Load);
            // 
            // imgButtonDelete
            // 
            this.imgButtonDelete.AutoSize = false;
            this.imgButtonDelete.Caption = "";
            this.imgButtonDelete.CaptionAtBottom = false;
            this.imgButtonDelete.Enabled = false;
            this.imgButtonDelete.ImageOff = null;
            this.imgButtonDelete.ImageOn = null;
            this.imgButtonDelete.Location = new System.Drawing.Point(392, 12);
            this.imgButtonDelete.Name = "imgButtonDelete";
            this.imgButtonDelete.ShowFocusRect = false;
            this.imgButtonDelete.Size = new System.Drawing.Size(80, 24);
            this.imgButtonDelete.TabIndex = 8;
            this.imgButtonDelete.Visible = false;
            this.imgButtonDelete.Click += new System.EventHandler(this.imgButtonDelete_Click);
            // 
            // txtPhoneNos
            // 
            this.txtPhoneNos.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtPhoneNos.Location = new System.Drawing.Point(62, 7);
            this.txtPhoneNos.Name = "txtPhoneNos";
            this.txtPhoneNos.Size = new System.Drawing.Size(217, 33);
            this.txtPhoneNos.TabIndex = 1;
            // 
            // lblFrom
            // 
            this.lblFrom.BackColor = System.Drawing.Color.Transparent;
            this.lblFrom.Location = new System.Drawing.Point(10, 7);
            this.lblFrom.Name = "lblFrom";
            this.lblFrom.Size = new System.Drawing.Size(43, 17);
            this.lblFrom.TabIndex = 0;
            // 
            // splitHorizontal
            // 
            this.splitHorizontal.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(182)), ((System.Byte)(211)), ((System.Byte)(239)));
            this.splitHorizontal.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitHorizontal.Location = new System.Drawing.Point(171, 198);
            this.splitHorizontal.Name = "splitHorizontal";
            this.splitHorizontal.Size = new System.Drawing.Size(575, 4);
            this.splitHorizontal.TabIndex = 3;
            this.splitHorizontal.TabStop = false;
            // 
            // panelRightUpper
            // 
            this.panelRightUpper.Controls.Add(this.panel2);
            this.panelRightUpper.Controls.Add(this.panel1);
            this.panelRightUpper.Controls.Add(this.panelWhiteLine);
            this.panelRightUpper.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelRightUpper.Location = new System.Drawing.Point(171, 0);
            this.panelRightUpper.Name = "panelRightUpper";
            this.panelRightUpper.Size = new System.Drawing.Size(575, 198);
            this.panelRightUpper.TabIndex = 2;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.dgFolder);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 25);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(575, 173);
            this.panel2.TabIndex = 5;
            // 
            // dgFolder
            // 
            this.dgFolder.AllowNavigation = false;
            this.dgFolder.AllowSorting = false;
            this.dgFolder.BackgroundColor = System.Drawing.Color.White;
            this.dgFolder.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgFolder.CaptionBackColor = System.Drawing.Color.FromArgb(((System.Byte)(148)), ((System.Byte)(174)), ((System.Byte)(206)));
            this.dgFolder.CaptionVisible = false;
            this.dgFolder.ColumnHeadersVisible = false;
            this.dgFolder.DataMember = "";
            this.dgFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgFolder.GridLineColor = System.Drawing.Color.Black;
            this.dgFolder.HeaderBackColor = System.Drawing.Color.FromArgb(((System.Byte)(148)), ((System.Byte)(174)), ((System.Byte)(206)));
            this.dgFolder.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgFolder.Location = new System.Drawing.Point(0, 0);
            this.dgFolder.Name = "dgFolder";
            this.dgFolder.ParentRowsBackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
            this.dgFolder.ParentRowsVisible = false;
            this.dgFolder.ReadOnly = true;
            this.dgFolder.RowHeadersVisible = false;
            this.dgFolder.SelectionBackColor = System.Drawing.SystemColors.Desktop;
            this.dgFolder.Size = new System.Drawing.Size(575, 173);
            this.dgFolder.TabIndex = 3;
            this.dgFolder.CurrentCellChanged += new System.EventHandler(this.dgFolder_CurrentCellChanged);
            this.dgFolder.Click += new System.EventHandler(this.dgFolder_Click);
            this.dgFolder.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dgFolder_MouseDown);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 1);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(575, 24);
            this.panel1.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(148)), ((System.Byte)(174)), ((System.Byte)(206)));
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(575, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = ActiveLang.getString(Common.SMS_Inbox);
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelWhiteLine
            // 
            this.panelWhiteLine.BackColor = System.Drawing.Color.White;
            this.panelWhiteLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelWhiteLine.Location = new System.Drawing.Point(0, 0);
            this.panelWhiteLine.Name = "panelWhiteLine";
            this.panelWhiteLine.Size = new System.Drawing.Size(575, 1);
            this.panelWhiteLine.TabIndex = 3;
            // 
            // splitVertical
            // 
            this.splitVertical.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(182)), ((System.Byte)(211)), ((System.Byte)(239)));
            this.splitVertical.Location = new System.Drawing.Point(167, 0);
            this.splitVertical.Name = "splitVertical";
            this.splitVertical.Size = new System.Drawing.Size(4, 374);
            this.splitVertical.TabIndex = 1;
            this.splitVertical.TabStop = false;
            // 
            // panelLeftShortcuts
            // 
            this.panelLeftShortcuts.Controls.Add(this.panelShortcuts);
            this.panelLeftShortcuts.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeftShortcuts.Location = new System.Drawing.Point(0, 0);
            this.panelLeftShortcuts.Name = "panelLeftShortcuts";
            this.panelLeftShortcuts.Size = new System.Drawing.Size(167, 374);
            this.panelLeftShortcuts.TabIndex = 0;
            // 
            // panelShortcuts
            // 
            this.panelShortcuts.AutoScroll = true;
            this.panelShortcuts.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(198)), ((System.Byte)(211)), ((System.Byte)(231)));
            this.panelShortcuts.Controls.Add(this.lblPhonebook);
            this.panelShortcuts.Controls.Add(this.flexButtonPhonebook);
            this.panelShortcuts.Controls.Add(this.lblUpdates);
            this.panelShortcuts.Controls.Add(this.lblDelete);
            this.panelShortcuts.Controls.Add(this.lblSentItems);
            this.panelShortcuts.Controls.Add(this.lblOutbox);
            this.panelShortcuts.Controls.Add(this.lblDraft);
            this.panelShortcuts.Controls.Add(this.lblInbox);
            this.panelShortcuts.Controls.Add(this.lblSendSMS);
            this.panelShortcuts.Controls.Add(this.flexButtonUpdates);
            this.panelShortcuts.Controls.Add(this.flexButtonDeleteItems);
            this.panelShortcuts.Controls.Add(this.flexButtonSentItems);
            this.panelShortcuts.Controls.Add(this.flexButtonDraft);
            this.panelShortcuts.Controls.Add(this.flexButtonOutbox);
            this.panelShortcuts.Controls.Add(this.flexButtonInbox);
            this.panelShortcuts.Controls.Add(this.flexButtonSendSMS);
            this.panelShortcuts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelShortcuts.Location = new System.Drawing.Point(0, 0);
            this.panelShortcuts.Name = "panelShortcuts";
            this.panelShortcuts.Size = new System.Drawing.Size(167, 374);
            this.panelShortcuts.TabIndex = 6;
            // 
            // lblPhonebook
            // 
            this.lblPhonebook.BackColor = System.Drawing.Color.Transparent;
            this.lblPhonebook.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblPhonebook.Location = new System.Drawing.Point(64, 298);
            this.lblPhonebook.Name = "lblPhonebook";
            this.lblPhonebook.Size = new System.Drawing.Size(79, 16);
            this.lblPhonebook.TabIndex = 15;
            this.lblPhonebook.Text = ActiveLang.getString(Common.PhoneBook);
            this.lblPhonebook.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // flexButtonPhonebook
            // 
            this.flexButtonPhonebook.ActiveBorderColor = System.Drawing.Color.Black;
            this.flexButtonPhonebook.Caption = "";
            this.flexButtonPhonebook.CaptionImage = ((System.Drawing.Image)(resources.GetObject("flexButtonPhonebook.CaptionImage")));
            this.flexButtonPhonebook.Direction = CaptionDirection.Left;
            this.flexButtonPhonebook.Location = new System.Drawing.Point(21, 285);
            this.flexButtonPhonebook.Margin = 0;
            this.flexButtonPhonebook.Name = "flexButtonPhonebook";
            this.flexButtonPhonebook.Size = new System.Drawing.Size(32, 32);
            this.flexButtonPhonebook.TabIndex = 14;
            this.flexButtonPhonebook.Click += new System.EventHandler(this.flexButtonPhonebook_Click);
            // 
            // lblUpdates
            // 
            this.lblUpdates.BackColor = System.Drawing.Color.Transparent;
            this.lblUpdates.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblUpdates.Location = new System.Drawing.Point(64, 348);
            this.lblUpdates.Name = "lblUpdates";
            this.lblUpdates.Size = new System.Drawing.Size(103, 16);
            this.lblUpdates.TabIndex = 13;
            this.lblUpdates.Text = ActiveLang.getString(Common.SMS_Updates);
            this.lblUpdates.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDelete
            // 
            this.lblDelete.BackColor = System.Drawing.Color.Transparent;
            this.lblDelete.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblDelete.Location = new System.Drawing.Point(64, 252);
            this.lblDelete.Name = "lblDelete";
            this.lblDelete.Size = new System.Drawing.Size(79, 16);
            this.lblDelete.TabIndex = 12;
            this.lblDelete.Text = ActiveLang.getString(Common.SMS_DeleteItems);
            this.lblDelete.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblSentItems
            // 
            this.lblSentItems.BackColor = System.Drawing.Color.Transparent;
            this.lblSentItems.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblSentItems.Location = new System.Drawing.Point(64, 201);
            this.lblSentItems.Name = "lblSentItems";
            this.lblSentItems.Size = new System.Drawing.Size(93, 16);
            this.lblSentItems.TabIndex = 11;
            this.lblSentItems.Text = ActiveLang.getString(Common.SMS_SentItems);
            this.lblSentItems.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblOutbox
            // 
            this.lblOutbox.BackColor = System.Drawing.Color.Transparent;
            this.lblOutbox.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblOutbox.Location = new System.Drawing.Point(64, 106);
            this.lblOutbox.Name = "lblOutbox";
            this.lblOutbox.Size = new System.Drawing.Size(79, 16);
            this.lblOutbox.TabIndex = 10;
            this.lblOutbox.Text = ActiveLang.getString(Common.SMS_Outbox);
            this.lblOutbox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDraft
            // 
            this.lblDraft.BackColor = System.Drawing.Color.Transparent;
            this.lblDraft.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblDraft.Location = new System.Drawing.Point(64, 154);
            this.lblDraft.Name = "lblDraft";
            this.lblDraft.Size = new System.Drawing.Size(79, 16);
            this.lblDraft.TabIndex = 9;
            this.lblDraft.Text = ActiveLang.getString(Common.SMS_Draft);
            this.lblDraft.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblInbox
            // 
            this.lblInbox.BackColor = System.Drawing.Color.Transparent;
            this.lblInbox.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblInbox.Location = new System.Drawing.Point(64, 16);
            this.lblInbox.Name = "lblInbox";
            this.lblInbox.Size = new System.Drawing.Size(79, 16);
            this.lblInbox.TabIndex = 8;
            this.lblInbox.Text = ActiveLang.getString(Common.SMS_Inbox);
            this.lblInbox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblSendSMS
            // 
            this.lblSendSMS.BackColor = System.Drawing.Color.Transparent;
            this.lblSendSMS.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblSendSMS.Location = new System.Drawing.Point(64, 60);
            this.lblSendSMS.Name = "lblSendSMS";
            this.lblSendSMS.Size = new System.Drawing.Size(96, 16);
            this.lblSendSMS.TabIndex = 7;
            this.lblSendSMS.Text = ActiveLang.getString(Common.ComposeSMS);
            this.lblSendSMS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // flexButtonUpdates
            // 
            this.flexButtonUpdates.ActiveBorderColor = System.Drawing.Color.Black;
            this.flexButtonUpdates.Caption = "";
            this.flexButtonUpdates.CaptionImage = ((System.Drawing.Image)(resources.GetObject("flexButtonUpdates.CaptionImage")));
            this.flexButtonUpdates.Direction = CaptionDirection.Left;
            this.flexButtonUpdates.Location = new System.Drawing.Point(22, 340);
            this.flexButtonUpdates.Margin = 0;
            this.flexButtonUpdates.Name = "flexButtonUpdates";
            this.flexButtonUpdates.Size = new System.Drawing.Size(32, 32);
            this.flexButtonUpdates.TabIndex = 6;
            this.flexButtonUpdates.Click += new System.EventHandler(this.flexButtonUpdates_Click);
            // 
            // flexButtonDeleteItems
            // 
            this.flexButtonDeleteItems.ActiveBorderColor = System.Drawing.Color.Black;
            this.flexButtonDeleteItems.Caption = "";
            this.flexButtonDeleteItems.CaptionImage = ((System.Drawing.Image)(resources.GetObject("flexButtonDeleteItems.CaptionImage")));
            this.flexButtonDeleteItems.Direction = CaptionDirection.Left;
            this.flexButtonDeleteItems.Location = new System.Drawing.Point(21, 241);
            this.flexButtonDeleteItems.Margin = 0;
            this.flexButtonDeleteItems.Name = "flexButtonDeleteItems";
            this.flexButtonDeleteItems.Size = new System.Drawing.Size(32, 32);
            this.flexButtonDeleteItems.TabIndex = 5;
            this.flexButtonDeleteItems.Click += new System.EventHandler(this.flexButtonDeleteItems_Click);
            // 
            // flexButtonSentItems
            // 
            this.flexButtonSentItems.ActiveBorderColor = System.Drawing.Color.Black;
            this.flexButtonSentItems.Caption = "";
            this.flexButtonSentItems.CaptionImage = ((System.Drawing.Image)(resources.GetObject("flexButtonSentItems.CaptionImage")));
            this.flexButtonSentItems.Direction = CaptionDirection.Left;
            this.flexButtonSentItems.Location = new System.Drawing.Point(21, 193);
            this.flexButtonSentItems.Margin = 0;
            this.flexButtonSentItems.Name = "flexButtonSentItems";
            this.flexButtonSentItems.Size = new System.Drawing.Size(32, 32);
            this.flexButtonSentItems.TabIndex = 4;
            this.flexButtonSentItems.Click += new System.EventHandler(this.flexButtonSentItems_Click);
            // 
            // flexButtonDraft
            // 
            this.flexButtonDraft.ActiveBorderColor = System.Drawing.Color.Black;
            this.flexButtonDraft.Caption = "";
            this.flexButtonDraft.CaptionImage = ((System.Drawing.Image)(resources.GetObject("flexButtonDraft.CaptionImage")));
            this.flexButtonDraft.Direction = CaptionDirection.Left;
            this.flexButtonDraft.Location = new System.Drawing.Point(21, 146);
            this.flexButtonDraft.Margin = 0;
            this.flexButtonDraft.Name = "flexButtonDraft";
            this.flexButtonDraft.Size = new System.Drawing.Size(32, 32);
            this.flexButtonDraft.TabIndex = 3;
            this.flexButtonDraft.Click += new System.EventHandler(this.flexButtonDraft_Click);
            // 
            // flexButtonOutbox
            // 
            this.flexButtonOutbox.ActiveBorderColor = System.Drawing.Color.Black;
            this.flexButtonOutbox.Caption = "";
            this.flexButtonOutbox.CaptionImage = ((System.Drawing.Image)(resources.GetObject("flexButtonOutbox.CaptionImage")));
            this.flexButtonOutbox.Direction = CaptionDirection.Left;
            this.flexButtonOutbox.Location = new System.Drawing.Point(21, 98);
            this.flexButtonOutbox.Margin = 0;
            this.flexButtonOutbox.Name = "flexButtonOutbox";
            this.flexButtonOutbox.Size = new System.Drawing.Size(32, 32);
            this.flexButtonOutbox.TabIndex = 2;
            this.flexButtonOutbox.Click += new System.EventHandler(this.flexButtonOutbox_Click);
            // 
            // flexButtonInbox
            // 
            this.flexButtonInbox.ActiveBorderColor = System.Drawing.Color.Black;
            this.flexButtonInbox.Caption = "";
            this.flexButtonInbox.CaptionImage = ((System.Drawing.Image)(resources.GetObject("flexButtonInbox.CaptionImage")));
            this.flexButtonInbox.Direction = CaptionDirection.Left;
            this.flexButtonInbox.Location = new System.Drawing.Point(21, 8);
            this.flexButtonInbox.Margin = 0;
            this.flexButtonInbox.Name = "flexButtonInbox";
            this.flexButtonInbox.Size = new System.Drawing.Size(32, 32);
            this.flexButtonInbox.TabIndex = 1;
            this.flexButtonInbox.Click += new System.EventHandler(this.flexButtonInbox_Click);
            // 
            // flexButtonSendSMS
            // 
            this.flexButtonSendSMS.ActiveBorderColor = System.Drawing.Color.Black;
            this.flexButtonSendSMS.Caption = "";
            this.flexButtonSendSMS.CaptionImage = ((System.Drawing.Image)(resources.GetObject("flexButtonSendSMS.CaptionImage")));
            this.flexButtonSendSMS.Direction = CaptionDirection.Left;
            this.flexButtonSendSMS.Font = new System.Drawing.Font("Verdana", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.flexButtonSendSMS.Location = new System.Drawing.Point(21, 52);
            this.flexButtonSendSMS.Margin = 0;
            this.flexButtonSendSMS.Name = "flexButtonSendSMS";
            this.flexButtonSendSMS.Size = new System.Drawing.Size(32, 32);
            this.flexButtonSendSMS.TabIndex = 0;
            this.flexButtonSendSMS.Click += new System.EventHandler(this.flexButtonSendSMS_Click);
            // 
            // lblContactDetail
            // 
            this.lblContactDetail.Location = new System.Drawing.Point(0, 0);
            this.lblContactDetail.Name = "lblContactDetail";
            this.lblContactDetail.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(8, 4);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(155, 19);
            this.label2.TabIndex = 5;
            this.label2.Text = ActiveLang.getString(Common.SMS);
            this.label2.Visible = false;
            // 
            // tmrRefresh
            // 
            this.tmrRefresh.Interval = 2000;
            this.tmrRefresh.Tick += new System.EventHandler(this.tmrRefresh_Tick);
            // 
            // FrmSMS
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(51)), ((System.Byte)(102)), ((System.Byte)(153)));
            this.ClientSize = new System.Drawing.Size(776, 442);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panelWindow);
            this.DockPadding.Top = 24;
            this.Name = "FrmSMS";
            this.Text = "FrmExportContacts";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FrmSMS_Closing);
            this.Activated += new System.EventHandler(this.FrmSMS_Activated);
            panelWindow.ResumeLayout(false);
            panelFromTo.ResumeLayout(false);
            panelRightUpper.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgFolder)).EndInit();
            panel1.ResumeLayout(false);
            panelLeftShortcuts.ResumeLayout(false);
            panelShortcuts.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Stops the refresh timer so a pending tick cannot refill the grid while the form is
		/// closing.
		/// </summary>
		private void FrmSMS_Closing(object sender, CancelEventArgs e)
		{
			tmrRefresh.Enabled = false;
		}
		/// <summary>
		/// Applies localized captions, skin images and fonts at runtime, replacing the designer's
		/// values. The leading "&amp;" on each button caption gives it a keyboard mnemonic.
		/// </summary>
		private void InitControls()
		{	
			this.Text = ActiveLang.getString(Common.SMS);
			ActiveLang.getString(Common.SMS_Shortcuts);
			lblFrom.Font = ActiveSkin.FONTS_DATA;		
			GUIFuncLib.GUIFuncLib.initImgButton28(imgButtonDelete);
			GUIFuncLib.GUIFuncLib.initImgButton28(imgButtonForward);
			GUIFuncLib.GUIFuncLib.initImgButton28(imgButtonReply);
			imgButtonDelete.Caption = "&" + ActiveLang.getString(Common.SMS_Delete);
			imgButtonForward.Caption = "&" + ActiveLang.getString(Common.SMS_Forward);
			imgButtonReply.Caption = "&" + ActiveLang.getString(Common.SMS_REPLY);
			
			lblSendSMS.Text = ActiveLang.getString(Common.SMS_SendSMS);
			flexButtonSendSMS.CaptionImage = ActiveSkin.IMAGES_SENDSMS;			
			lblInbox.Text = ActiveLang.getString(Common.SMS_Inbox);
			flexButtonInbox.CaptionImage = ActiveSkin.IMAGES_SMS_INBOX;
			lblOutbox.Text = ActiveLang.getString(Common.SMS_Outbox);
			flexButtonOutbox.CaptionImage = ActiveSkin.IMAGES_SMS_OUTBOX;
			lblDraft.Text = ActiveLang.getString(Common.SMS_Draft);
			flexButtonDraft.CaptionImage = ActiveSkin.IMAGES_SMS_DRAFT;
			lblSentItems.Text = ActiveLang.getString(Common.SMS_SentItems);
			flexButtonSentItems.CaptionImage = ActiveSkin.IMAGES_SMS_SENTITEM;
			lblDelete.Text = ActiveLang.getString(Common.SMS_DeleteItems);
			flexButtonDeleteItems.CaptionImage = ActiveSkin.IMAGES_SMS_DELETEITEM;
			lblUpdates.Text = ActiveLang.getString(Common.SMS_Updates);
			flexButtonUpdates.CaptionImage = ActiveSkin.IMAGES_SMS_UPDATES;
			lblPhonebook.Text = ActiveLang.getString(Common.PhoneBook);
			flexButtonPhonebook.CaptionImage = ActiveSkin.IMAGES_SMS_PHONEBOOK;

			lblFrom.Text = ActiveLang.getString(Common.SMS_From);
			lblFrom.Font = ActiveSkin.FONTS_DATA;
			txtPhoneNos.Text = "";
			txtPhoneNos.Font = ActiveSkin.FONTS_DATA;
			txtMessage.BackColor = ActiveSkin.COLORS_BACK_CONTROL;
			txtMessage.Font = new System.Drawing.Font("Arial MS Unicode", 9);

			dgFolder.BackgroundColor = ActiveSkin.COLORS_BACK_CONTROL;
			dgFolder.Font = new System.Drawing.Font("Arial MS Unicode", 9);
		}


		private void dgFolder_Click(object sender, System.EventArgs e)
		{
		}
		/// <summary>
		/// Returns true when column 6 of the given table row is anything but "Failed". A bad index
		/// or an unbound grid is logged and gives false.
		/// </summary>
		private bool IsMailDelivered(int intRowNumber)
		{
			bool blValue;
			blValue	= false;
			try
			{
				if(((DataView)dgFolder.DataSource).Table.Rows[intRowNumber].ItemArray[6].ToString() != "Failed")
					blValue	= true;
			}
			catch(Exception objEx)
			{
				GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(objEx,"CyreZo");
			}
			return blValue;
		}
		/// <summary>
		/// Runs only for an unread row (read flag "0" in column 3). It marks the message read by
		/// its ID in column 5, recounts unread messages for the SIM plugin, then raises a network
		/// event so listeners can pick up the new count.
		/// </summary>
		private void SetUnreadMailStatus(int intRowNumber)
		{
			if( ((DataView)dgFolder.DataSource).Table.Rows[intRowNumber].ItemArray[3].ToString() == "0") // set read flag
			{			
				objSMSManager.MessagesFolder	=	objSMSType ;	// Inbox
				objSMSManager.SetMessageReadStatus(((DataView)dgFolder.DataSource).Table.Rows[intRowNumber].ItemArray[5].ToString(),1);
				SimPlugin.simPluginController.UnReadMails = objSMSManager.GetMessages().GetUnreadMessages();
				SimPlugin.simPluginController.onNetworkEventOccurred(NetworkType.GPRS, 50409, 1, null, null);
			}
		}
		/// <summary>
		/// Hidden buttons are also disabled, so a button is never visible and dead, or invisible
		/// and clickable. Callers must pass an ImgButton, or the cast throws.
		/// </summary>
		private void EnableControl(object objControl , bool bEnable)
		{
			((ImgButton)objControl).Enabled =	bEnable;
			((ImgButton)objControl).Visible =	bEnable;
		}
		/// <summary>
		/// Maps the grid row to a table row through the hidden ID column, highlights the whole grid
		/// row, and refreshes the detail pane and buttons only when the row differs from
		/// m_intLastRow.
		/// </summary>
		private void dgFolder_CurrentCellChanged(object sender, System.EventArgs e)
		{
			try
			{	
				// If the ID is not found, this returns -1. The Rows[-1] lookup below then throws,
				// and the catch logs it, leaving the pane unchanged.
				int intSelectedRow_Data = ReturnMessageRowNumber();

				dgFolder.Select(dgFolder.CurrentCell.RowNumber);
						
				// Message row selected
				if( dgFolder.CurrentCell.RowNumber != m_intLastRow ) 
				{
					// Recorded before the pane is filled, so later cell changes within the same
					// row (for example, a click on another column) do nothing.
					m_intLastRow = dgFolder.CurrentCell.RowNumber;
					txtMessage.Text		= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[4].ToString();
					string strEmail = ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[0].ToString();
					// An empty email means the sender is shown by phone number from column 1
					// instead.
					if( strEmail.Trim() =="" )
					{
						strEmail = ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[1].ToString();
						txtPhoneNos.Text	=strEmail;
						
					}
					else
						
						txtPhoneNos.Text	= strEmail;
					// Each folder gets its own button set. Forward becomes "Send" for drafts and
					// "Delete All" in Deleted Items, and the label reads "To" for sent and outbox
					// messages. Only the Inbox path marks the message read.
					switch(objSMSType)
					{
						case SMSFolderType.Inbox:
							EnableControl(imgButtonDelete , true);
							EnableControl(imgButtonForward , true);
							EnableControl(imgButtonReply , true);
							lblFrom.Text		= ActiveLang.getString(Common.SMS_From);
							imgButtonForward.Caption = "&" + ActiveLang.getString(Common.SMS_Forward);
							SetUnreadMailStatus(intSelectedRow_Data);
							break;

						case SMSFolderType.Draft:
							EnableControl(imgButtonDelete , true);
							EnableControl(imgButtonForward , true);
							EnableControl(imgButtonReply , false);
							lblFrom.Text		= ActiveLang.getString(Common.SMS_From);
							imgButtonForward.Caption = "&" + ActiveLang.getString(Common.SMS_Send);
							break;

						case SMSFolderType.Sent:
							EnableControl(imgButtonDelete , true);
							EnableControl(imgButtonForward , true);
							EnableControl(imgButtonReply , false);
							lblFrom.Text		= ActiveLang.getString(Common.SMS_To);
							imgButtonForward.Caption = "&" + ActiveLang.getString(Common.SMS_Forward);
							break;

						case SMSFolderType.Outbox:
							EnableControl(imgButtonDelete , true);
							EnableControl(imgButtonForward , false);
							EnableControl(imgButtonReply , false);
							lblFrom.Text		= ActiveLang.getString(Common.SMS_To);
							imgButtonForward.Caption = "&" + ActiveLang.getString(Common.SMS_Forward);
							break;

						case SMSFolderType.Deleted:
							EnableControl(imgButtonDelete , true);
							EnableControl(imgButtonForward , true);
							EnableControl(imgButtonReply , false);
							lblFrom.Text		= ActiveLang.getString(Common.SMS_From);
							imgButtonForward.Caption = ActiveLang.getString(Common.SMS_Delete) + " &" + ActiveLang.getString(Common.SMS_All);
							break;

						default:
							EnableControl(imgButtonDelete , false);
							EnableControl(imgButtonForward , false);
							EnableControl(imgButtonReply , false);
							lblFrom.Text		= ActiveLang.getString(Common.SMS_From);
							imgButtonForward.Caption = "&" + ActiveLang.getString(Common.SMS_Forward);
							break; 
					}
				}
			}
			catch(Exception excpt)
			{
				GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(excpt,"CyreZo");
			}
		}
		/// <summary>
		/// Sets the heading above the grid. A folder not listed leaves the previous heading in
		/// place.
		/// </summary>
		private void ChangeGridCaption(SMSFolderType FolderType)
		{
			switch(FolderType)
			{
				case SMSFolderType.Inbox :
					label1.Text	= ActiveLang.getString(Common.SMS_Inbox);	
					break;
				case SMSFolderType.Outbox :
					label1.Text = ActiveLang.getString(Common.SMS_Outbox);
					break;
				case SMSFolderType.Draft :
					label1.Text = ActiveLang.getString(Common.SMS_Draft);
					break;
				case SMSFolderType.Sent :
					label1.Text = ActiveLang.getString(Common.SMS_SentItems);
					break;
				case SMSFolderType.Deleted :
					label1.Text = ActiveLang.getString(Common.SMS_DeleteItems);
					break;
			}
		}
		/// <summary>
		/// Resets and reloads the grid for one folder. It records the folder, points the manager at
		/// it, unbinds the grid, drops leftover cell-editing text boxes and old table styles, hides
		/// the buttons and clears the detail pane. It then loads the folder's XML and binds the
		/// first table with a new column layout. A missing file, an XML file with no tables, or an
		/// empty table leaves the grid empty.
		/// </summary>
		private void FillFolderDataGrid(SMSFolderType FolderType)
		{
			ChangeGridCaption(FolderType);
			
			// store folder type
			objSMSType						=	FolderType;
			// Invalidated here so that the first selection after any reload always refills the
			// detail pane.
			m_intLastRow					=	INT_INVALID_ROW ;
			// select current folder

			objSMSManager.MessagesFolder	=	FolderType;
			objSMSManager.SMSFolderPath		=	MessageFolderPath;

			dgFolder.DataSource = null;
			// The loop runs backwards so that removing a control does not shift the indexes still
			// to be visited.
			for(int intIndex = dgFolder.Controls.Count-1 ; intIndex >= 0 ; intIndex--)
			{
				if(dgFolder.Controls[intIndex] is TextBox )
					dgFolder.Controls.Remove(dgFolder.Controls[intIndex]);
			}
			dgFolder.Refresh();

			if(dgFolder.TableStyles.Count > 0)
				dgFolder.TableStyles.Clear();

			// diasble buttons
			EnableControl(imgButtonDelete , false);
			EnableControl(imgButtonForward , false);
			EnableControl(imgButtonReply , false);
			txtPhoneNos.Text	= "";
			lblFrom.Text		= "";
			txtMessage.Text		= "";


			// A missing file is treated as an empty folder: the grid stays cleared and the buttons
			// stay hidden.
			string strMsgXML = objSMSManager.GetMessagesXML();
			if( !File.Exists(strMsgXML) )
				return;

			// add data from selected folder
			DataSet dsData = new DataSet();		
			try
			{
				dsData.ReadXml(objSMSManager.GetMessagesXML());

				// The message array is taken at the same time as the XML, so its order can be
				// matched with the table rows by ReturnMessageRowNumber.
				arrlstInboxMessages = objSMSManager.GetMessagesArray();
			}
			catch(Exception ex)
			{
				GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(ex,"CyreZo");
				arrlstInboxMessages = new ArrayList();
			}
			// When the XML has no tables, stray Label and TextBox children of the grid are removed
			// before returning. A table with no rows returns without that cleanup.
			if(dsData.Tables.Count > 0)
			{
				if(dsData.Tables[0] == null || dsData.Tables[0].Rows.Count <= 0)
					return;
			}
			else
			{
				for(int controls = dgFolder.Controls.Count-1 ; controls >= 0 ; controls--)
				{
					if(dgFolder.Controls[controls] is Label || dgFolder.Controls[controls] is TextBox)
						dgFolder.Controls.Remove(dgFolder.Controls[controls]);
				}
				return;

			}
			DataView dvView = dsData.Tables[0].DefaultView;
			string strSortExpression = "";
			switch(FolderType)
			{
				case SMSFolderType.Inbox:
					strSortExpression  =	" DateTime ASC";
					break;
				default: break;// no default sort expression
			}

			dgFolder.DataSource = dvView;

			dgtabStyleFolder = new DataGridTableStyle();

			// column style happen here
			dgtabStyleFolder.MappingName=dsData.Tables[0].TableName;
			// The header settings apply to the style only. Column headers are hidden here, while
			// the grid's own ColumnHeadersVisible is turned on at the end.
			dgtabStyleFolder.HeaderBackColor = Color.FromArgb(148,174,206);
			dgtabStyleFolder.HeaderFont=new Font("Verdana",9);
			dgtabStyleFolder.HeaderForeColor=Color.White;
			dgtabStyleFolder.ColumnHeadersVisible = false;
			dgtabStyleFolder.GridLineColor = Color.LightGray;
			dgtabStyleFolder.GridLineStyle = DataGridLineStyle.Solid;
			dgtabStyleFolder.BackColor = ActiveSkin.COLORS_BACK_GRID;
			dgtabStyleFolder.RowHeadersVisible = false;
			dgtabStyleFolder.SelectionBackColor = Color.LightSkyBlue;
			// Table styles were cleared above, so this guard only stops a second style from being
			// added for the same table.
			if(dgFolder.TableStyles.Count > 0)
				return;
			dgFolder.TableStyles.Add(dgtabStyleFolder);

			dgtabStyleFolder.GridColumnStyles.Clear();
			// Every layout ends with the ID column, so grid column 3 always holds the message ID
			// that ReturnMessageRowNumber reads. Inbox and Deleted show the sender and received
			// time; the other folders show the recipient and sent time.
			switch(FolderType)
			{
				case SMSFolderType.Inbox :  // Inbox
					dgtabStyleFolder.GridColumnStyles.Add(FormatFROM());
					dgtabStyleFolder.GridColumnStyles.Add(FormatMESSAGE());
					dgtabStyleFolder.GridColumnStyles.Add(FormatRCVDDATETIME());
					dgtabStyleFolder.GridColumnStyles.Add(FormatID());
					break;

				case SMSFolderType.Outbox :  // Outbox
					dgtabStyleFolder.GridColumnStyles.Add(FormatTO());
					dgtabStyleFolder.GridColumnStyles.Add(FormatMESSAGE());
					dgtabStyleFolder.GridColumnStyles.Add(FormatSENTDATETIME());
					dgtabStyleFolder.GridColumnStyles.Add(FormatID());
					break;

				case SMSFolderType.Draft :  // Draft
					dgtabStyleFolder.GridColumnStyles.Add(FormatTO());
					dgtabStyleFolder.GridColumnStyles.Add(FormatMESSAGE());
					dgtabStyleFolder.GridColumnStyles.Add(FormatSENTDATETIME());
					dgtabStyleFolder.GridColumnStyles.Add(FormatID());
					break;

				case SMSFolderType.Sent :  // Sent
					dgtabStyleFolder.GridColumnStyles.Add(FormatTO());
					dgtabStyleFolder.GridColumnStyles.Add(FormatMESSAGE());
					dgtabStyleFolder.GridColumnStyles.Add(FormatSENTDATETIME());
					dgtabStyleFolder.GridColumnStyles.Add(FormatID());
					break;

				case SMSFolderType.Deleted :  // Deleted Items
					dgtabStyleFolder.GridColumnStyles.Add(FormatFROM());
					dgtabStyleFolder.GridColumnStyles.Add(FormatMESSAGE());
					dgtabStyleFolder.GridColumnStyles.Add(FormatRCVDDATETIME());
					dgtabStyleFolder.GridColumnStyles.Add(FormatID());
					// Deleted Items offers "Delete All" as soon as the folder has rows, before any
					// row is selected. An empty folder returns earlier and keeps it hidden.
					EnableControl(imgButtonForward , true);
					imgButtonForward.Caption = ActiveLang.getString(Common.SMS_Delete) + " &" + ActiveLang.getString(Common.SMS_All);
					break;
			}

			dgFolder.BackgroundColor = Color.White;
			dgFolder.SelectionBackColor = Color.LightSkyBlue;
			dgFolder.AllowNavigation = false;
			dgFolder.ColumnHeadersVisible = true;
			dgFolder.GridLineStyle = DataGridLineStyle.Solid;
			dgFolder.GridLineColor = Color.Black;

		}
		/// <summary>
		/// Recipient column bound to "To", 102 pixels wide. Clicks in its text box are routed to
		/// TextBox_Click, and the cell formatter applies the Inbox bold rule.
		/// </summary>
		private DataGridColumnStyle FormatTO()
		{
            DataGridFlatTextBoxColumn dgftColumn = new DataGridFlatTextBoxColumn(0, "To", ActiveLang.getString(Common.SMS_GRID_To), 102, Color.White);
			dgftColumn.FormatCellEvent	+= new FormatCellDelegate(dgftColumn_FormatCellEvent);
			dgftColumn.TextBox.Click += new EventHandler(this.TextBox_Click);
			dgftColumn.ReadOnly = true;
			return dgftColumn;
		}
		/// <summary>
		/// Re-runs the row-selection logic for the first click on a cell text box, since that click
		/// may not change the current cell.
		/// </summary>
		private void TextBox_Click(object sender, EventArgs e)
		{
			if(intGridClick == 0)
			{
				dgFolder_CurrentCellChanged(sender, e);
				intGridClick = 1;
			}
		}
		/// <summary>
		/// Sender column bound to "From", 103 pixels wide. Otherwise it is set up like FormatTO.
		/// </summary>
		private DataGridColumnStyle FormatFROM()
		{
            DataGridFlatTextBoxColumn dgftColumn = new DataGridFlatTextBoxColumn(0, "From", ActiveLang.getString(Common.SMS_GRID_From), 103, Color.White);
			dgftColumn.FormatCellEvent	+= new FormatCellDelegate(dgftColumn_FormatCellEvent);
			dgftColumn.TextBox.Click += new EventHandler(this.TextBox_Click);
			dgftColumn.TextBox.BackColor = Color.White;
			dgftColumn.ReadOnly = true;
			return dgftColumn;
		}
		/// <summary>
		/// Width 0 keeps the ID out of sight while it stays readable as grid column 3 by
		/// ReturnMessageRowNumber.
		/// </summary>
		private DataGridColumnStyle FormatID()
		{
            DataGridFlatTextBoxColumn dgftColumn = new DataGridFlatTextBoxColumn(0, "ID", ActiveLang.getString(Common.SMS_GRID_ID), 0, Color.White);
			dgftColumn.FormatCellEvent	+= new FormatCellDelegate(dgftColumn_FormatCellEvent);
			dgftColumn.TextBox.BackColor = Color.White;
			dgftColumn.ReadOnly = true;
			return dgftColumn;
		}
		/// <summary>
		/// In the Inbox only, asks the manager for the read flag of the row's message, found by the
		/// ID in column 5. "0" draws the cell bold, any other non-empty value draws it regular, and
		/// an empty answer keeps the default font. Every painted cell sets MessagesFolder back to
		/// the current folder.
		/// </summary>
		private void dgftColumn_FormatCellEvent(object sender, DataGridFlatTextBoxEventArgs e)	
		{
			string	sFontBold		= "";
			if(objSMSType			==SMSFolderType.Inbox) 
			{				
				objSMSManager.MessagesFolder	=	objSMSType ;
				objSMSManager.GetMessageReadStatus(((DataView)dgFolder.DataSource).Table.Rows[e.Row].ItemArray[5].ToString(),ref sFontBold);
				if(sFontBold.Trim()=="")
					return;
				else
				{
					if(sFontBold.Trim()=="0")
						e.CellFont=new Font(dgFolder.Font.Name,dgFolder.Font.Size,FontStyle.Bold) ;
					else
						e.CellFont=new Font(dgFolder.Font.Name,dgFolder.Font.Size,FontStyle.Regular) ;
				}
				sFontBold="";
			}
		}
		/// <summary>
		/// Message text column, 350 pixels wide, drawn in the grid's font.
		/// </summary>
		private DataGridColumnStyle FormatMESSAGE()
		{
            DataGridFlatTextBoxColumn dgftColumn = new DataGridFlatTextBoxColumn(0, "SMSMessage", ActiveLang.getString(Common.SMS_GRID_Message), 350, Color.White);
			dgftColumn.FormatCellEvent	+= new FormatCellDelegate(dgftColumn_FormatCellEvent);
			dgftColumn.TextBox.Font =dgFolder.Font;
			dgftColumn.TextBox.BackColor = Color.White;
			dgftColumn.ReadOnly = true;
			return dgftColumn;
		}
		/// <summary>
		/// Date column bound to "DateTime", with the "received" heading used by Inbox and Deleted.
		/// </summary>
		private DataGridColumnStyle FormatRCVDDATETIME()
		{
            DataGridFlatTextBoxColumn dgftColumn = new DataGridFlatTextBoxColumn(0, "DateTime", ActiveLang.getString(Common.SMS_GRID_Received), 125, System.Drawing.Color.White);
			dgftColumn.FormatCellEvent	+= new FormatCellDelegate(dgftColumn_FormatCellEvent);			
			dgftColumn.ReadOnly = true;
			return dgftColumn;
		}
		/// <summary>
		/// The same "DateTime" field, with the "sent" heading used by Outbox, Draft and Sent.
		/// </summary>
		private DataGridColumnStyle FormatSENTDATETIME()
		{
            DataGridFlatTextBoxColumn dgftColumn = new DataGridFlatTextBoxColumn(0, "DateTime", ActiveLang.getString(Common.SMS_GRID_Sent), 125, System.Drawing.Color.White);
			dgftColumn.FormatCellEvent	+= new FormatCellDelegate(dgftColumn_FormatCellEvent);			
			dgftColumn.ReadOnly = true;
			return dgftColumn;
		}
		/// <summary>
		/// Returns 1 for a column header hit and 0 for anything else, including cells.
		/// </summary>
		private int ReturnHitTest(DataGrid.HitTestType hitTest)
		{
			if(hitTest==DataGrid.HitTestType.ColumnHeader)
				return 1;
			if(hitTest==DataGrid.HitTestType.Cell)
				return 0;

			return 0;
		}
		/// <summary>
		/// Without a SIM plugin, the user is told and nothing opens. With a plugin that reports no
		/// SIM, a notice is shown and the compose dialog still opens. After the modal dialog
		/// closes, only an Inbox or Outbox view is reloaded to show the change.
		/// </summary>
		private void flexButtonSendSMS_Click(object sender, System.EventArgs e)
		{
			// see sim card is present or not	
			DevicePlugin objSimPlugin	=	GUIFuncLib.GUIFuncLib.GetActivePlugin(typeof(ISIM));	
			if(objSimPlugin != null)
			{
				if(!((ISIM)objSimPlugin).SIMStatus.getStatus(SIMStateType.SIM))
				{
					DisplayMessage.Show(ActiveLang.getString(Common.SIM_Not_Present), this,
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				}			
			}
			else
			{
				DisplayMessage.Show(ActiveLang.getString(Common.GPRS_Capable), this);
				return;
			}

			FrmSendSMS objSendSMS	=	new FrmSendSMS();
			if(GUIFuncLib.GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
				objSendSMS.TopMost		=	true;

			objSendSMS.ShowDialog(this);

			if(objSMSType == SMSFolderType.Outbox)
				FillFolderDataGrid(SMSFolderType.Outbox);
			if(objSMSType == SMSFolderType.Inbox)
				FillFolderDataGrid(SMSFolderType.Inbox);
		}
		/// <summary>
		/// On the first activation, loads the Inbox through its button handler, which also stops
		/// the Outbox timer.
		/// </summary>
		private void FrmSMS_Activated(object sender, System.EventArgs e)
		{
			if(!blFormActivated)
			{
				blFormActivated = true;
				flexButtonInbox_Click(flexButtonInbox, EventArgs.Empty);
				flexButtonInbox_Click(flexButtonInbox, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Opens the modal SIM import dialog, but only when a SIM plugin exists and reports a SIM
		/// present. Otherwise it shows a notice and returns.
		/// </summary>
		private void flexButtonUpdates_Click(object sender, System.EventArgs e)
		{
			DevicePlugin objSimPlugin	=	GUIFuncLib.GUIFuncLib.GetActivePlugin(typeof(ISIM));	
			if(objSimPlugin != null)
			{
				if(!((ISIM)objSimPlugin).SIMStatus.getStatus(SIMStateType.SIM))
				{
					DisplayMessage.Show(ActiveLang.getString(Common.SIM_Not_Present), this,
						MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}			
			}
			else
			{
				DisplayMessage.Show(ActiveLang.getString(Common.GPRS_Capable), this);
				return;
			}
			ImportExportFromSim objImportExportFromSim	=	new ImportExportFromSim(false);
			if(GUIFuncLib.GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
				objImportExportFromSim.TopMost		=	true;

			objImportExportFromSim.ShowDialog(this);
		}
		/// <summary>
		/// The Outbox view is the only one that shows items SMSThread can change in the background,
		/// so only that view keeps the timer running.
		/// </summary>
		private void InitializeOutboxEvent(bool bStatus)
		{
			if(bStatus)
				tmrRefresh.Enabled	=	true;
			else
				tmrRefresh.Enabled	=	false;
		}
		private void button1_Click(object sender, System.EventArgs e)
		{
			FillFolderDataGrid(SMSFolderType.Draft);
			InitializeOutboxEvent(false);
		}
		/// <summary>
		/// Each folder button reloads the grid and then sets the timer, running it only for the
		/// Outbox.
		/// </summary>
		private void flexButtonInbox_Click(object sender, System.EventArgs e)
		{
			FillFolderDataGrid(SMSFolderType.Inbox);

			InitializeOutboxEvent(false);
		}
		private void flexButtonOutbox_Click(object sender, System.EventArgs e)
		{
			FillFolderDataGrid(SMSFolderType.Outbox);

			InitializeOutboxEvent(true);
		}
		private void flexButtonDraft_Click(object sender, System.EventArgs e)
		{
			FillFolderDataGrid(SMSFolderType.Draft);

			InitializeOutboxEvent(false);
		}
		private void flexButtonSentItems_Click(object sender, System.EventArgs e)
		{
			FillFolderDataGrid(SMSFolderType.Sent);

			InitializeOutboxEvent(false);
		}
		private void flexButtonDeleteItems_Click(object sender, System.EventArgs e)
		{
			FillFolderDataGrid(SMSFolderType.Deleted);

			InitializeOutboxEvent(false);
		}
		/// <summary>
		/// A row is part of a multi-part message when column 10 holds a non-blank tag. Any lookup
		/// failure counts as "not multi-part".
		/// </summary>
		private bool CheckConcateMessage(int intRowNo)
		{
			bool blValue = false;
			try
			{
				if(((DataView)dgFolder.DataSource).Table.Rows[intRowNo].ItemArray[10].ToString().Trim() != "")
					blValue = true;
			}
			catch
			{
				blValue = false;
			}
			return blValue;
		}
		/// <summary>
		/// Counts the table rows whose tag contains the given ID. Callers compare this with the
		/// total part count in the tag; for example, tag "12|3" needs three rows carrying "12"
		/// before the message may be deleted, forwarded or replied to.
		/// </summary>
		private int ConcatMessageIDCount(string strMsgID)
		{
			int intCount = 0;
			for(int i = 0 ; i <= ((DataView)dgFolder.DataSource).Table.Rows.Count - 1 ; i++)
			{
				if(((DataView)dgFolder.DataSource).Table.Rows[i].ItemArray[10].ToString().IndexOf(strMsgID) >= 0)
					intCount = intCount + 1;
			}
			return intCount;
		}
		/// <summary>
		/// Appends the text (column 4) of every part carrying the ID to strFullMessage, in table
		/// row order. Callers use the built string and ignore the return value; errors are logged.
		/// </summary>
		private bool GetConcatMessage(string strMsgID, ref string strFullMessage)
		{
			bool blValue = false;
			ShortMessage objShortMessage = null;
			try
			{				
				for(int i = 0 ; i <= ((DataView)dgFolder.DataSource).Table.Rows.Count - 1 ; i++)
				{
					if(((DataView)dgFolder.DataSource).Table.Rows[i].ItemArray[10].ToString().IndexOf(strMsgID) >= 0)
						strFullMessage = strFullMessage + ((DataView)dgFolder.DataSource).Table.Rows[i].ItemArray[4].ToString();						
				}
				objSMSManager.MessagesFolder	=	objSMSType ;	// Inbox
			}
			catch(Exception e)
			{
				GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(e,"CyreZo");
				blValue = false;
			}
			return blValue;
		}
		/// <summary>
		/// Moves every part carrying the ID out of the current folder. MessagesFolder is set back
		/// to the current folder before each removal, because the previous pass left it on Deleted
		/// after saving there. In Deleted Items, the parts are only removed.
		/// </summary>
		private bool TransferFullMessage(string strMsgID)
		{
			bool blValue = false;
			ShortMessage objShortMessage = null;
			try
			{				
				for(int i = 0 ; i <= ((DataView)dgFolder.DataSource).Table.Rows.Count - 1 ; i++)
				{
					if(((DataView)dgFolder.DataSource).Table.Rows[i].ItemArray[10].ToString().IndexOf(strMsgID) >= 0)						
					{
						objShortMessage = MakeShortMessage(i);
						// remove form current folder
						if(objShortMessage != null)
						{
							objSMSManager.MessagesFolder	=	objSMSType ;	// Inbox
							objSMSManager.RemoveMessage(objShortMessage);
							if(objSMSType != SMSFolderType.Deleted)
							{
								// add to deleted folder
								objSMSManager.MessagesFolder	=	SMSFolderType.Deleted ;		// Deleted 
								objSMSManager.SaveMessage(objShortMessage);
							}
						}
					}	
				}
			}
			catch(Exception e)
			{
				GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(e,"CyreZo");
				blValue = false;
			}
			return blValue;
		}
		/// <summary>
		/// Copies one table row into a ShortMessage, using email as the sender, or the phone when
		/// email is blank. A read flag that is not an integer, or a bad index, is logged and gives
		/// null.
		/// </summary>
		private ShortMessage MakeShortMessage(int intSelectedRow_Data)
		{
			ShortMessage objShortMessage = null;
			string strEmail , strPhone;
			strEmail = strPhone = "";
			try
			{
				objShortMessage = new ShortMessage();
				// add ereay value to short message
				strEmail	= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[0].ToString();
				strPhone	= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[1].ToString();
				if(strEmail.Trim() =="" )
					objShortMessage.From		= strPhone;
				else
					objShortMessage.From		= strEmail;
	
				objShortMessage.To				= "";
				objShortMessage.Recvd_Sent_Date = ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[2].ToString();
				objShortMessage.Read			= int.Parse(((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[3].ToString());
				objShortMessage.SMSMessage		= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[4].ToString();
				objShortMessage.ID				= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[5].ToString();
				objShortMessage.MSGID			= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[6].ToString();
				objShortMessage.Acknowledge		= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[7].ToString();
				objShortMessage.PDUMessage		= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[9].ToString();
				objShortMessage.CTID			= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[10].ToString();

			}
			catch(Exception e)
			{
				GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(e,"CyreZo");
				objShortMessage = null;
			}
			return objShortMessage;
		}
		/// <summary>
		/// Deletes the current row. A multi-part message is handled as a whole after confirmation,
		/// and only when all its parts are present. A single message is removed by ID and, outside
		/// Deleted Items, saved into Deleted. The grid is then reloaded. This handler uses the grid
		/// row number directly as the table row index.
		/// </summary>
		private void imgButtonDelete_Click(object sender, System.EventArgs e)
		{
			string strEmail , strPhone;
			string strConCatID , strConCatMsg;
			string[]  strSplitID = null;
			strEmail = strPhone = strConCatID = strConCatMsg = "";
			int intConcatCount = 0;
			m_intLastRow = dgFolder.CurrentCell.RowNumber;
			int	 intSelectedRow_Data = m_intLastRow;
			
			if(CheckConcateMessage(intSelectedRow_Data))
			{
				strConCatID					= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[10].ToString() ;
				// The tag has the form "id|count". The first field selects the parts and the
				// second is the expected number of parts.
				strSplitID = strConCatID.Split('|');
				if(strSplitID != null)
				{
					DialogResult  dlg				= DisplayMessage.Show(ActiveLang.getString(Common.SMS_Concatanate_Delete), this,
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					if(dlg == DialogResult.Yes)
					{
						intConcatCount = ConcatMessageIDCount(strSplitID[0].Trim());
						if(intConcatCount != int.Parse(strSplitID[1]))
						{
							DisplayMessage.Show(ActiveLang.getString(Common.SMS_Concatanate_Cant_Delete), this,
							MessageBoxButtons.OK, MessageBoxIcon.Information);							
							return;
						}
						TransferFullMessage(strSplitID[0].Trim());						
					}
					else
						return;
				}
				
			}
			else
			{
				ShortMessage objShortMessage = new ShortMessage();
				// add ereay value to short message
				strEmail	= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[0].ToString();
				strPhone	= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[1].ToString();
				if(strEmail.Trim() =="" )
					objShortMessage.From = strPhone;
				else
					objShortMessage.From		= strEmail;

				objShortMessage.To				= "";
				objShortMessage.Recvd_Sent_Date = ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[2].ToString();
				objShortMessage.Read			= int.Parse(((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[3].ToString());
				objShortMessage.SMSMessage		= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[4].ToString();
				objShortMessage.ID				= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[5].ToString();
				objShortMessage.MSGID			= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[6].ToString();
				objShortMessage.Acknowledge		= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[7].ToString();

				//  messageID
				// remove message form current folder works with both stream setup
				objSMSManager.RemoveMessage(((DataView)dgFolder.DataSource).Table.Rows[intSelectedRow_Data].ItemArray[5].ToString());

				// Outside Deleted Items the message moves to Deleted; inside, removing it is
				// final. The manager is left on Deleted, and the FillFolderDataGrid below points
				// it back.
				if(objSMSType != SMSFolderType.Deleted)
				{
					// add to deleted folder
					objSMSManager.MessagesFolder	=	SMSFolderType.Deleted ;		// Deleted 
					objSMSManager.SaveMessage(objShortMessage);
				}
			}
			FillFolderDataGrid(objSMSType);
		}
		/// <summary>
		/// Reads the ID from hidden grid column 3 of the current row and returns that message's
		/// position in arrlstInboxMessages. It returns INT_INVALID_ROW when no ID matches or the
		/// list is null (that error is logged). The caller uses the position as a table row index.
		/// </summary>
		private int ReturnMessageRowNumber()
		{
			string strMessageID	= dgFolder[dgFolder.CurrentCell.RowNumber ,3].ToString();
			try
			{
				for(int intIndex = 0 ; intIndex < arrlstInboxMessages.Count ; intIndex++)
				{
					ShortMessage objMessage	=	(ShortMessage)arrlstInboxMessages[intIndex];
					// check for rownumber form inbox arraylist
					if(objMessage.ID == strMessageID.Trim())
					{
						return intIndex;
					}
				}
			}
			catch(Exception objEx)
			{
				GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(objEx,"CyreZo");
			}

			return INT_INVALID_ROW ;
		}
		/// <summary>
		/// The action depends on the folder. Inbox opens a compose dialog with the text. Draft
		/// sends at once without a dialog. Deleted asks to purge the folder. Sent opens a compose
		/// dialog with the text but no recipient. Outbox has no branch because its Forward button
		/// stays hidden.
		/// </summary>
		private void imgButtonForward_Click(object sender, System.EventArgs e)
		{
			int intSelectedRowNo        = dgFolder.CurrentCell.RowNumber;
			string strConCatID , strConCatMsg;
			string[]  strSplitID = null;
			strConCatID = strConCatMsg = "";
			int intConcatCount = 0;
			bool blConcateMsgChk = false;
			FrmSendSMS objSendMsg = null;
			DialogResult  dlg;

			switch(objSMSType)
			{
				case SMSFolderType.Inbox :
					objSendMsg  =	new FrmSendSMS();
					objSendMsg.txtMessage.Text			=	((DataView)dgFolder.DataSource).Table.Rows[intSelectedRowNo].ItemArray[4].ToString();

					if(GUIFuncLib.GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
						objSendMsg.TopMost			=	true;

					objSendMsg.ShowDialog();
					FillFolderDataGrid(SMSFolderType.Inbox);
					break;

				case SMSFolderType.Draft :
					objSendMsg  =	new FrmSendSMS();

					// The draft is sent as stored: no signature is added, and the length counter
					// is reset before the text is filled in.
					objSendMsg.Message_With_Signature = false;
					objSendMsg.BlankMSGLength();

					strConCatMsg = "";
					blConcateMsgChk = CheckConcateMessage(intSelectedRowNo);
					if(blConcateMsgChk)
					{
						objSendMsg.chkConcMsg.Checked = true;

						strConCatID					= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRowNo].ItemArray[10].ToString() ;
						strSplitID = strConCatID.Split('|');
						if(strSplitID != null)
						{
							intConcatCount = ConcatMessageIDCount(strSplitID[0].Trim());
							if(intConcatCount != int.Parse(strSplitID[1]))
							{
								DisplayMessage.Show(ActiveLang.getString(Common.SMS_Concatanate_Cant_Forward), this,
									MessageBoxButtons.OK, MessageBoxIcon.Information);							
								objSendMsg = null;
								return;
							}
							GetConcatMessage(strSplitID[0],ref strConCatMsg);						
						}

						objSendMsg.txtMessage.Text			=	strConCatMsg;
					}
					else
					{
						objSendMsg.chkConcMsg.Checked = false;
						objSendMsg.txtMessage.Text			=	((DataView)dgFolder.DataSource).Table.Rows[intSelectedRowNo].ItemArray[4].ToString();
					}
					
					// The recipient for a resent draft comes from the phone column only.
					objSendMsg.txtPhoneNo.Text			=	((DataView)dgFolder.DataSource).Table.Rows[intSelectedRowNo].ItemArray[1].ToString();
					// sent direct without any popup
					objSendMsg.imgButtonSend_Click(sender,e);
					// The send is started directly on the compose form, which is never shown; the
					// one-second pause comes before the confirmation notice.
					System.Threading.Thread.Sleep(1000);
                    if (!blConcateMsgChk) 
						DisplayMessage.Show(ActiveLang.getString(Common.SMS_DRAFT_OUTBOX), this,
						MessageBoxButtons.OK, MessageBoxIcon.Information);							
					else
						DisplayMessage.Show(ActiveLang.getString(Common.SMS_DRAFT_OUTBOXConcat), this,
						MessageBoxButtons.OK, MessageBoxIcon.Information);							
					break;

				case SMSFolderType.Deleted :
					// Only a Yes purges the Deleted folder, but the grid is reloaded either way.
					dlg=DisplayMessage.Show(ActiveLang.getString(Common.SMS_DeleteAll_Message),
						ActiveLang.getString(Common.SMS),
						this, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					if(dlg == DialogResult.Yes)
						objSMSManager.DeleteAllMessages();
					FillFolderDataGrid(SMSFolderType.Deleted);
					break;

				case SMSFolderType.Sent :
					objSendMsg  =	new FrmSendSMS();

					strConCatMsg = "";
					blConcateMsgChk = CheckConcateMessage(intSelectedRowNo);
					if(blConcateMsgChk)
					{
						objSendMsg.chkConcMsg.Checked = true;

						strConCatID					= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRowNo].ItemArray[10].ToString() ;
						strSplitID = strConCatID.Split('|');
						if(strSplitID != null)
						{
							intConcatCount = ConcatMessageIDCount(strSplitID[0].Trim());
							if(intConcatCount != int.Parse(strSplitID[1]))
							{
								DisplayMessage.Show(ActiveLang.getString(Common.SMS_Concatanate_Cant_Forward), this,
									MessageBoxButtons.OK, MessageBoxIcon.Information);							
								objSendMsg = null;
								return;
							}
							GetConcatMessage(strSplitID[0],ref strConCatMsg);						
						}

						objSendMsg.txtMessage.Text			=	strConCatMsg;
					}
					else
					{
						objSendMsg.chkConcMsg.Checked = false;
						objSendMsg.txtMessage.Text			=	((DataView)dgFolder.DataSource).Table.Rows[intSelectedRowNo].ItemArray[4].ToString();
					}					

					if(GUIFuncLib.GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
						objSendMsg.TopMost			=	true;

					objSendMsg.ShowDialog();
					break;
			}
		}

		/// <summary>
		/// Polls the flag every 2000 ms while the Outbox is shown. A raised flag (1) reloads the
		/// Outbox and is cleared, so each change causes one reload.
		/// </summary>
		private void tmrRefresh_Tick(object sender, System.EventArgs e)
		{
			if(SMSThread.OutboxStatus == 1)
			{
				FillFolderDataGrid(SMSFolderType.Outbox);	
				SMSThread.OutboxStatus = 0;
			}
		}
		/// <summary>
		/// Column headers do nothing here (sorting and navigation are off), so a header click shows
		/// an informational notice instead.
		/// </summary>
		private void dgFolder_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DataGrid.HitTestInfo hitTest	=	dgFolder.HitTest(e.X, e.Y);

			if(ReturnHitTest(hitTest.Type) == 1)
			{
				DisplayMessage.Show(ActiveLang.getString(Common.SMS_Grid_Column), this,
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		/// <summary>
		/// Together with the KeyDown handler, this swallows every key so the detail text cannot be
		/// edited from the keyboard.
		/// </summary>
		private void txtMessage_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			e.Handled = true;
		}
		private void txtMessage_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// Hands off to the SIM plugin's contacts screen. Failures are logged, not shown.
		/// </summary>
		private void flexButtonPhonebook_Click(object sender, System.EventArgs e)
		{
			try
			{
				SimPlugin.simPluginController.PerformGUIAct(MainPluginActs.Contacts);
			}
			catch(Exception ex)
			{
				GUIFuncLib.GUIFuncLib.ActiveBugsHandler.Log(ex,"CyreZo");
			}
		}

		/// <summary>
		/// Replies only from the Inbox. The compose form is pre-filled with the full text (all
		/// parts joined for a complete multi-part message) and addressed to the sender's email, or
		/// the phone when email is blank. The Inbox is reloaded after the dialog closes.
		/// </summary>
		private void imgButtonReply_Click(object sender, System.EventArgs e)
		{
			int intSelectedRowNo        = dgFolder.CurrentCell.RowNumber;
			string strConCatID , strConCatMsg;
			string[]  strSplitID = null;
			strConCatID = strConCatMsg = "";
			int intConcatCount = 0;
			FrmSendSMS objSendMsg = null;
			switch(objSMSType)
			{
				case SMSFolderType.Inbox :
					objSendMsg  =	new FrmSendSMS();

					
					strConCatMsg = "";
					if(CheckConcateMessage(intSelectedRowNo))
					{
						objSendMsg.chkConcMsg.Checked = true;

						strConCatID					= ((DataView)dgFolder.DataSource).Table.Rows[intSelectedRowNo].ItemArray[10].ToString() ;
						strSplitID = strConCatID.Split('|');
						if(strSplitID != null)
						{
							intConcatCount = ConcatMessageIDCount(strSplitID[0].Trim());
							if(intConcatCount != int.Parse(strSplitID[1]))
							{
								DisplayMessage.Show(ActiveLang.getString(Common.SMS_Concatanate_Cant_Reply), this,
									MessageBoxButtons.OK, MessageBoxIcon.Information);							
								objSendMsg = null;
								return;
							}
							GetConcatMessage(strSplitID[0],ref strConCatMsg);						
						}

						objSendMsg.txtMessage.Text			=	strConCatMsg;
					}
					else
					{
						objSendMsg.chkConcMsg.Checked = false;
						objSendMsg.txtMessage.Text			=	((DataView)dgFolder.DataSource).Table.Rows[intSelectedRowNo].ItemArray[4].ToString();
					}				

					objSendMsg.txtPhoneNo.Text			=	((DataView)dgFolder.DataSource).Table.Rows[intSelectedRowNo].ItemArray[0].ToString();
					if(objSendMsg.txtPhoneNo.Text.Trim() == "")
						objSendMsg.txtPhoneNo.Text		=	((DataView)dgFolder.DataSource).Table.Rows[intSelectedRowNo].ItemArray[1].ToString();
					if(GUIFuncLib.GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
						objSendMsg.TopMost			=	true;

					objSendMsg.ShowDialog();
					FillFolderDataGrid(SMSFolderType.Inbox);
					break;
			}
		}

		private void TextBox_GotFocus(object sender, System.EventArgs e)
		{

		}

		private void imgButtonForward_Load(object sender, System.EventArgs e)
		{}
	}
}
