/*
 * Shows and saves a dialog of SMS settings: service centre number, message validity and class, SIM
 * telephone number, signature and a delivery-report flag. On Load the combos and text fields are
 * filled from the AppDataHandler singleton. On the first Activated event a 500 ms timer starts;
 * its tick restores the default-SMSC checkbox, and that checkbox's CheckedChanged handler asks the
 * active ISMS plugin for its service centre number and caches it in m_strSMSCNo. On OK, if an ISMS
 * plugin is active, the choices go to the plugin as an SMSSettings object and are written back
 * through WriteKey and UpdateGUIDataFile. The dialog closes in every case.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ClientInterfaces;
using ClientInterfaces.Exceptions;
using ApplicationConstants;


namespace CyreZo{
	using GUIFuncLib = global::GUIFuncLib.GUIFuncLib;
	using AppDataHandler = global::AppDataHandler.AppDataHandler;
	/// <summary>
	/// Summary description for FrmSMSSettings.
	/// </summary>
	public class FrmSMSSettings : RoundForm
	{
        private ZMLabel lblAddSMSCNo;
        private ZMCheckBox chkDefSMSC;
        private ZMLabel lblMsgValid;
        private ZMLabel lblMsgClass;
        private ZMLabel lblAddSIMTel;
        private ZMLabel lblSig;
        private ZMCheckBox chkReqStatus;
        private ZMTextBox txtSMSCNo;
        private FlexComboBox flexComboBoxMsgValid;
        private FlexComboBox flexComboBoxMsgClass;
        private ZMTextBox txtSIMTelNo;
        private ZMTextBox txtSig;
        private ImgButton imgButtonOk;
        private ZMLabel lblMsg;
        private ImgButton imgButtonCancel;
        /// <summary>
        /// Cached service centre number from the plugin. While it stays empty, each checking of
        /// chkDefSMSC queries the plugin again; once filled, later checks reuse it.
        /// </summary>
        private string m_strSMSCNo;
        private AppDataHandler dataHandler = null;
        /// <summary>
        /// Ensures the details timer is started only on the first Activated event, not every time
        /// the dialog regains focus.
        /// </summary>
        private bool m_blnActivated;
        /// <summary>
        /// One-shot timer: its Tick handler disables it before doing any work.
        /// </summary>
        private System.Windows.Forms.Timer tmrGetDetails;
        private System.ComponentModel.IContainer components;

        public FrmSMSSettings()
        {
            // Required for Windows Form Designer support
            InitializeComponent();

            // Every read and write of the stored settings in this dialog goes through this
            // handler.
            dataHandler = AppDataHandler.Instance;

            //custom configurations
            this.Text = GUIFuncLib.ActiveLang.getString(Common.SMS);
            GUIFuncLib.initDialogImages(this, true, "SMS Settings", 50, this.Height - 65);

            //messages text
            lblMsg.Font = GUIFuncLib.ActiveSkin.FONTS_DATA;
            lblMsg.ForeColor = GUIFuncLib.ActiveSkin.COLORS_FORE_MESSAGE_TEXT;

            // Chained assignment gives every label, checkbox and text box the skin's data font,
            // replacing the fonts set in InitializeComponent.
            chkDefSMSC.Font = chkReqStatus.Font = lblAddSIMTel.Font = lblAddSMSCNo.Font = //msg & labels
                lblMsgClass.Font = lblMsgValid.Font = lblSig.Font =
                txtSMSCNo.Font = txtSIMTelNo.Font = txtSig.Font = GUIFuncLib.ActiveSkin.FONTS_DATA;

            GUIFuncLib.initImgButton28(imgButtonOk);
            imgButtonOk.Caption = "&" + GUIFuncLib.ActiveLang.getString(Common.Ok);

            GUIFuncLib.initImgButton28(imgButtonCancel);
            imgButtonCancel.Caption = "&" + GUIFuncLib.ActiveLang.getString(Common.Cancel);

            GUIFuncLib.initCombo(flexComboBoxMsgClass);
            GUIFuncLib.initCombo(flexComboBoxMsgValid);

			//wording
            lblMsg.Text = GUIFuncLib.ActiveLang.getString(Common.AmendSMSSettings);
            // These texts replace the designer's wording because they run later; lblAddSMSCNo and
            // lblAddSIMTel end up with different language keys than the designer used.
            chkDefSMSC.Text = GUIFuncLib.ActiveLang.getString(Common.UseDef_SMSCNo);
            lblAddSMSCNo.Text = GUIFuncLib.ActiveLang.getString(Common.Add_SMSCNo);
            lblAddSIMTel.Text = GUIFuncLib.ActiveLang.getString(Common.Add_SIMTelNo);
            lblMsgClass.Text =GUIFuncLib.ActiveLang.getString(Common.MsgClass);
            lblMsgValid.Text = GUIFuncLib.ActiveLang.getString(Common.MsgValidOpt);
            chkReqStatus.Text = GUIFuncLib.ActiveLang.getString(Common.ReqStatus);
            lblSig.Text = GUIFuncLib.ActiveLang.getString(Common.Signature);

            m_blnActivated = false;
            m_strSMSCNo = "";

            // Zeroes the padding, including the Top value of 24 set in InitializeComponent.
            DockPadding.Right =
                DockPadding.Left = DockPadding.Top = 0;

            MaximizeBox = false;
            MinimizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;

		}


        /// <summary>
        /// populates the Message Validity and Class respective combos 
        /// with values obtained from the appdatahandler
        /// </summary>
        private void addMsgComboItems()
        {
            string strMsgValid;
            string strMsgClass;

            // Stored values are read first so the combos can be preselected once their items are
            // added.
            strMsgValid = dataHandler.ReadKey("KeySMSValidity");
            strMsgClass = dataHandler.ReadKey("KeySMSClass");


            // Each item pairs a translated caption with a value string. The value, not the
            // caption, is what imgButtonOk_Click parses into the validity byte and saves under
            // KeySMSValidity.
            FlexListItem[] itemsCol = {  new FlexListItem(GUIFuncLib.ActiveLang.getString(Common.OneHour),"11",null),
                                         new FlexListItem(GUIFuncLib.ActiveLang.getString(Common.OneDay), "167",null),
                                         new FlexListItem(GUIFuncLib.ActiveLang.getString(Common.OneWeek), "193",null),
                                         new FlexListItem(GUIFuncLib.ActiveLang.getString(Common.OneMonth), "196",null)};
                                    

            flexComboBoxMsgValid.Items.AddRange(itemsCol);
            // Selects the item whose value matches the stored validity string.
            GUIFuncLib.FindByValueInFlexCombo(flexComboBoxMsgValid,strMsgValid,true);


            // Class items use the same digit as caption and value, so a stored class of "2"
            // selects the item showing 2.
            itemsCol = new FlexListItem[]
                        {   new FlexListItem("0","0",null),
					        new FlexListItem("1", "1",null),
					        new FlexListItem("2", "2",null),
					        new FlexListItem("3", "3",null)
					    };

            flexComboBoxMsgClass.Items.AddRange(itemsCol);

            GUIFuncLib.FindByValueInFlexCombo(flexComboBoxMsgClass,strMsgClass,true);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child components are released only on an explicit dispose, not from the finalizer
			// path.
			if( disposing && components != null )
				components.Dispose();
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
            this.lblAddSMSCNo = new CyreZo.ZMLabel();
            this.chkDefSMSC = new CyreZo.ZMCheckBox();
            this.lblMsgValid = new CyreZo.ZMLabel();
            this.lblMsgClass = new CyreZo.ZMLabel();
            this.lblAddSIMTel = new CyreZo.ZMLabel();
            this.lblSig = new CyreZo.ZMLabel();
            this.chkReqStatus = new CyreZo.ZMCheckBox();
            this.txtSMSCNo = new CyreZo.ZMTextBox();
            this.flexComboBoxMsgValid = new CyreZo.FlexComboBox();
            this.flexComboBoxMsgClass = new CyreZo.FlexComboBox();
            this.txtSIMTelNo = new CyreZo.ZMTextBox();
            this.txtSig = new CyreZo.ZMTextBox();
            this.imgButtonOk = new CyreZo.ImgButton();
            this.lblMsg = new CyreZo.ZMLabel();
            this.imgButtonCancel = new CyreZo.ImgButton();
            this.tmrGetDetails = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            //
            // lblAddSMSCNo
            //
            this.lblAddSMSCNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblAddSMSCNo.Location = new System.Drawing.Point(24, 97);
            this.lblAddSMSCNo.Name = "lblAddSMSCNo";
            this.lblAddSMSCNo.Size = new System.Drawing.Size(248, 16);
            this.lblAddSMSCNo.TabIndex = 5;
            this.lblAddSMSCNo.Text = GUIFuncLib.ActiveLang.getString(Common.Label_AddSMSCServiceCentreNumber);
            //
            // chkDefSMSC
            //
            this.chkDefSMSC.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkDefSMSC.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.chkDefSMSC.Location = new System.Drawing.Point(24, 64);
            this.chkDefSMSC.Name = "chkDefSMSC";
            this.chkDefSMSC.Size = new System.Drawing.Size(152, 24);
            this.chkDefSMSC.TabIndex = 4;
            this.chkDefSMSC.Text = GUIFuncLib.ActiveLang.getString(Common.UseDef_SMSCNo);
            this.chkDefSMSC.CheckedChanged += new System.EventHandler(this.chkDefSMSC_CheckedChanged);
            //
            // lblMsgValid
            //
            this.lblMsgValid.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblMsgValid.Location = new System.Drawing.Point(24, 129);
            this.lblMsgValid.Name = "lblMsgValid";
            this.lblMsgValid.Size = new System.Drawing.Size(248, 16);
            this.lblMsgValid.TabIndex = 7;
            this.lblMsgValid.Text = GUIFuncLib.ActiveLang.getString(Common.MsgValidOpt);
            //
            // lblMsgClass
            //
            this.lblMsgClass.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblMsgClass.Location = new System.Drawing.Point(24, 161);
            this.lblMsgClass.Name = "lblMsgClass";
            this.lblMsgClass.Size = new System.Drawing.Size(248, 16);
            this.lblMsgClass.TabIndex = 9;
            this.lblMsgClass.Text = GUIFuncLib.ActiveLang.getString(Common.MsgClass);
            //
            // lblAddSIMTel
            //
            this.lblAddSIMTel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblAddSIMTel.Location = new System.Drawing.Point(24, 193);
            this.lblAddSIMTel.Name = "lblAddSIMTel";
            this.lblAddSIMTel.Size = new System.Drawing.Size(272, 16);
            this.lblAddSIMTel.TabIndex = 11;
            this.lblAddSIMTel.Text = GUIFuncLib.ActiveLang.getString(Common.Label_AddSIMTelephoneNumber);
            //
            // lblSig
            //
            this.lblSig.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblSig.Location = new System.Drawing.Point(24, 225);
            this.lblSig.Name = "lblSig";
            this.lblSig.Size = new System.Drawing.Size(248, 16);
            this.lblSig.TabIndex = 13;
            this.lblSig.Text = GUIFuncLib.ActiveLang.getString(Common.Signature);
            //
            // chkReqStatus
            //
            this.chkReqStatus.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkReqStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.chkReqStatus.Location = new System.Drawing.Point(24, 256);
            this.chkReqStatus.Name = "chkReqStatus";
            this.chkReqStatus.Size = new System.Drawing.Size(152, 24);
            this.chkReqStatus.TabIndex = 15;
            this.chkReqStatus.Text = GUIFuncLib.ActiveLang.getString(Common.ReqStatus);
            //
            // txtSMSCNo
            //
            this.txtSMSCNo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSMSCNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtSMSCNo.Location = new System.Drawing.Point(280, 96);
            this.txtSMSCNo.MaxLength = 25;
            this.txtSMSCNo.Name = "txtSMSCNo";
            this.txtSMSCNo.Size = new System.Drawing.Size(200, 22);
            this.txtSMSCNo.TabIndex = 6;
            this.txtSMSCNo.Text = "";
            this.txtSMSCNo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTextKeyDown);
            //
            // flexComboBoxMsgValid
            //
            this.flexComboBoxMsgValid.BackGroundColorDropDown = System.Drawing.SystemColors.Control;
            this.flexComboBoxMsgValid.BackGroundColorDropDownTwo = System.Drawing.Color.Empty;
            this.flexComboBoxMsgValid.BorderColor = System.Drawing.Color.Black;
            this.flexComboBoxMsgValid.CaptionImage = null;
            this.flexComboBoxMsgValid.DefaultBGColor = System.Drawing.Color.White;
            this.flexComboBoxMsgValid.DefaultSelColor = System.Drawing.Color.Cyan;
            this.flexComboBoxMsgValid.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.flexComboBoxMsgValid.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.flexComboBoxMsgValid.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.flexComboBoxMsgValid.ForeSelColor = System.Drawing.Color.Black;
            this.flexComboBoxMsgValid.HorizontalItemMargin = 0;
            this.flexComboBoxMsgValid.ImageWidth = 0;
            this.flexComboBoxMsgValid.IndicatorColor = System.Drawing.Color.Black;
            this.flexComboBoxMsgValid.ItemSelectionMode = CyreZo.FlexListBoxSelMode.Text;
            this.flexComboBoxMsgValid.Location = new System.Drawing.Point(280, 128);
            this.flexComboBoxMsgValid.Name = "flexComboBoxMsgValid";
            this.flexComboBoxMsgValid.Size = new System.Drawing.Size(200, 23);
            this.flexComboBoxMsgValid.TabIndex = 8;
            this.flexComboBoxMsgValid.VerticalItemMargin = 0;
            //
            // flexComboBoxMsgClass
            //
            this.flexComboBoxMsgClass.BackGroundColorDropDown = System.Drawing.SystemColors.Control;
            this.flexComboBoxMsgClass.BackGroundColorDropDownTwo = System.Drawing.Color.Empty;
            this.flexComboBoxMsgClass.BorderColor = System.Drawing.Color.Black;
            this.flexComboBoxMsgClass.CaptionImage = null;
            this.flexComboBoxMsgClass.DefaultBGColor = System.Drawing.Color.White;
            this.flexComboBoxMsgClass.DefaultSelColor = System.Drawing.Color.Cyan;
            this.flexComboBoxMsgClass.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.flexComboBoxMsgClass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.flexComboBoxMsgClass.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.flexComboBoxMsgClass.ForeSelColor = System.Drawing.Color.Black;
            this.flexComboBoxMsgClass.HorizontalItemMargin = 0;
            this.flexComboBoxMsgClass.ImageWidth = 0;
            this.flexComboBoxMsgClass.IndicatorColor = System.Drawing.Color.Black;
            this.flexComboBoxMsgClass.ItemSelectionMode = CyreZo.FlexListBoxSelMode.Text;
            this.flexComboBoxMsgClass.Location = new System.Drawing.Point(280, 160);
            this.flexComboBoxMsgClass.Name = "flexComboBoxMsgClass";
            this.flexComboBoxMsgClass.Size = new System.Drawing.Size(200, 23);
            this.flexComboBoxMsgClass.TabIndex = 10;
            this.flexComboBoxMsgClass.VerticalItemMargin = 0;
            //
            // txtSIMTelNo
            //
            this.txtSIMTelNo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSIMTelNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtSIMTelNo.Location = new System.Drawing.Point(280, 192);
            this.txtSIMTelNo.MaxLength = 15;
            this.txtSIMTelNo.Name = "txtSIMTelNo";
            this.txtSIMTelNo.Size = new System.Drawing.Size(200, 22);
            this.txtSIMTelNo.TabIndex = 12;
            this.txtSIMTelNo.Text = "";
            this.txtSIMTelNo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTextKeyDown);
            //
            // txtSig
            //
            this.txtSig.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSig.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtSig.Location = new System.Drawing.Point(280, 224);
            this.txtSig.MaxLength = 10;
            this.txtSig.Name = "txtSig";
            this.txtSig.Size = new System.Drawing.Size(200, 22);
            this.txtSig.TabIndex = 14;
            this.txtSig.Text = "";
            this.txtSig.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTextKeyDown);
            //
            // imgButtonOk
            //
            this.imgButtonOk.AutoSize = false;
            this.imgButtonOk.Caption = "";
            this.imgButtonOk.CaptionAtBottom = false;
            this.imgButtonOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.imgButtonOk.ImageOff = null;
            this.imgButtonOk.ImageOn = null;
            this.imgButtonOk.Location = new System.Drawing.Point(272, 310);
            this.imgButtonOk.Name = "imgButtonOk";
            this.imgButtonOk.ShowFocusRect = false;
            this.imgButtonOk.Size = new System.Drawing.Size(80, 24);
            this.imgButtonOk.TabIndex = 16;
            this.imgButtonOk.Click += new System.EventHandler(this.imgButtonOk_Click);
            //
            // lblMsg
            //
            this.lblMsg.Location = new System.Drawing.Point(24, 40);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(464, 24);
            this.lblMsg.TabIndex = 3;
            this.lblMsg.Text = GUIFuncLib.ActiveLang.getString(Common.AmendSMSSettings);
            //
            // imgButtonCancel
            //
            this.imgButtonCancel.AutoSize = false;
            this.imgButtonCancel.Caption = "";
            this.imgButtonCancel.CaptionAtBottom = false;
            this.imgButtonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.imgButtonCancel.ImageOff = null;
            this.imgButtonCancel.ImageOn = null;
            this.imgButtonCancel.Location = new System.Drawing.Point(376, 310);
            this.imgButtonCancel.Name = "imgButtonCancel";
            this.imgButtonCancel.ShowFocusRect = false;
            this.imgButtonCancel.Size = new System.Drawing.Size(80, 24);
            this.imgButtonCancel.TabIndex = 17;
            this.imgButtonCancel.Click += new System.EventHandler(this.imgButtonCancel_Click);
            //
            // tmrGetDetails
            //
            this.tmrGetDetails.Interval = 500;
            this.tmrGetDetails.Tick += new System.EventHandler(this.tmrGetDetails_Tick);
            //
            // FrmSMSSettings
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
            this.ClientSize = new System.Drawing.Size(496, 344);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.imgButtonCancel,
                                                                          this.lblMsg,
                                                                          this.imgButtonOk,
                                                                          this.txtSig,
                                                                          this.txtSIMTelNo,
                                                                          this.flexComboBoxMsgClass,
                                                                          this.flexComboBoxMsgValid,
                                                                          this.txtSMSCNo,
                                                                          this.chkReqStatus,
                                                                          this.lblSig,
                                                                          this.lblAddSIMTel,
                                                                          this.lblMsgClass,
                                                                          this.lblMsgValid,
                                                                          this.chkDefSMSC,
                                                                          this.lblAddSMSCNo});
            this.DockPadding.Top = 24;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "FrmSMSSettings";
            this.Text = "FrmSMSSettings";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FrmSMSSettings_Closing);
            this.Load += new System.EventHandler(this.FrmSMSSettings_Load);
            this.Activated += new System.EventHandler(this.FrmSMSSettings_Activated);
            this.Controls.SetChildIndex(this.lblAddSMSCNo, 0);
            this.Controls.SetChildIndex(this.chkDefSMSC, 0);
            this.Controls.SetChildIndex(this.lblMsgValid, 0);
            this.Controls.SetChildIndex(this.lblMsgClass, 0);
            this.Controls.SetChildIndex(this.lblAddSIMTel, 0);
            this.Controls.SetChildIndex(this.lblSig, 0);
            this.Controls.SetChildIndex(this.chkReqStatus, 0);
            this.Controls.SetChildIndex(this.txtSMSCNo, 0);
            this.Controls.SetChildIndex(this.flexComboBoxMsgValid, 0);
            this.Controls.SetChildIndex(this.flexComboBoxMsgClass, 0);
            this.Controls.SetChildIndex(this.txtSIMTelNo, 0);
            this.Controls.SetChildIndex(this.txtSig, 0);
            this.Controls.SetChildIndex(this.imgButtonOk, 0);
            this.Controls.SetChildIndex(this.lblMsg, 0);
            this.Controls.SetChildIndex(this.imgButtonCancel, 0);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The combos must be filled here because the OK handler reads their selected items.
        /// </summary>
        private void FrmSMSSettings_Load(object sender, System.EventArgs e)
        {
            addMsgComboItems();

            txtSig.Text = dataHandler.ReadKey("KeySIMSignature");
            txtSIMTelNo.Text = dataHandler.ReadKey("KeySMSTelephone");
            // bool.Parse accepts only "True" or "False" (case-insensitive). Any other stored text
            // throws here, and nothing in this handler catches it.
            chkReqStatus.Checked = bool.Parse(dataHandler.ReadKey("FlagReqSMSStatus"));
        }

        private void FrmSMSSettings_Activated(object sender, EventArgs e)
        {

            if (!m_blnActivated)
            {

                // Defers restoring the default-SMSC checkbox until the form has been shown, since
                // checking it may query the plugin.
                tmrGetDetails.Enabled = true;
                m_blnActivated = true;

                this.Cursor = Cursors.Default;
            }
        }

        private void FrmSMSSettings_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }


        private void imgButtonCancel_Click(object sender, System.EventArgs e)
        {
            // Closes without sending or writing anything.
            Close();
        }

        private void imgButtonOk_Click(object sender, System.EventArgs e)
        {

            // Defaults: class 1 and validity 0 are used when the matching combo has no selection.
            uint uiMsgValidity = 0;
            int intMsgClass = 0;
            FlexListItem objItem;
            DevicePlugin objPlugin;
            int intMsgC = 1;

            objPlugin = GUIFuncLib.GetActivePlugin(typeof(ISMS));

            // Placeholder settings; all four fields are overwritten before the object is sent.
            SMSSettings objSets = new SMSSettings("", 0, false, 0);
            bool blnRequestDelivery = chkReqStatus.Checked;
            uiMsgValidity = 0;
            intMsgC = 1;
            string strSMSCNo = txtSMSCNo.Text;

            // With no active SMS plugin, nothing is saved and the dialog simply closes.
            if (objPlugin != null)
            {
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    if (flexComboBoxMsgClass.SelectedItem != null)
                    {
                        objItem = (FlexListItem)flexComboBoxMsgClass.SelectedItem;
                        intMsgC = int.Parse(objItem.ItemValue);
                    }
                    else
                    {
                        intMsgC = 1;
                    }

                    if (flexComboBoxMsgValid.SelectedItem != null)
                    {
                        objItem = (FlexListItem)flexComboBoxMsgValid.SelectedItem;
                        uiMsgValidity = uint.Parse(objItem.ItemValue);

                        try
                        {
                            blnRequestDelivery = chkReqStatus.Checked;
                        }
                        catch (Exception ex)
                        {
                            GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
                        }
                    }

                    objSets.MessageClass = intMsgC;
                    objSets.RequestSMSDelivery = blnRequestDelivery;
                    objSets.ServiceCentreNo = strSMSCNo;
                    objSets.ValidityPeriod = (byte)uiMsgValidity;



                    //send data to the sms plugin
                    ((ISMS)objPlugin).Settings = objSets;

                    // Class and validity are stored as their numeric strings so addMsgComboItems
                    // can find them by value next time. Validity is saved as "0" when nothing was
                    // selected.
                    dataHandler.WriteKey("KeySMSClass", intMsgC.ToString());
                    dataHandler.WriteKey("KeySIMSignature", txtSig.Text.Trim());
                    dataHandler.WriteKey("FlagUseDefaultSMSC", chkDefSMSC.Checked.ToString());
                    dataHandler.WriteKey("KeySMSTelephone", txtSIMTelNo.Text);
                    dataHandler.WriteKey("FlagReqSMSStatus", chkReqStatus.Checked.ToString());
                    dataHandler.WriteKey("KeySMSValidity", uiMsgValidity.ToString());
                    // Called once, after all six keys are written.
                    dataHandler.UpdateGUIDataFile();



                    //informative message
                    DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SMS_Save), this, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    // Parse, plugin and write failures are only logged; the user sees no error and
                    // the dialog still closes below.
                    GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
                }
            }

            Close();
        }


        /// <summary>
        /// this subroutine checks if enter key has been pressed
        /// and sends the TAB key to advance to next control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextKeyDown(object sender, KeyEventArgs e)
        {
            // Wired to the three text boxes, so Enter moves focus to the next control the same way
            // Tab does.
            if (e.KeyCode == Keys.Enter)
            {
                System.Windows.Forms.SendKeys.Send("{TAB}");
            }
        }

        /// <summary>
        /// Checking fills txtSMSCNo with the plugin's service centre number; unchecking clears it.
        /// </summary>
        private void chkDefSMSC_CheckedChanged(object sender, System.EventArgs e)
        {
            string res = "";
            int intReturn = 0;

            if (chkDefSMSC.Checked)
            {
                DevicePlugin objPlugin = GUIFuncLib.GetActivePlugin(typeof(ISMS));

                if (objPlugin != null)
                {
                    try
                    {
                        this.Cursor = Cursors.WaitCursor;

                        // An empty cache means no number has been fetched yet, so the plugin is
                        // asked.
                        if (m_strSMSCNo == "")
                        {
                            SMSSettings objSets;

                            objSets = ((ISMS)objPlugin).Settings;
                            if (objSets.ServiceCentreNo != null)
                            {
                                res = objSets.ServiceCentreNo;
                            }
                            else
                            {
                                // A null number from the plugin sets intReturn to -1, which makes
                                // the next block throw with -1 appended to the message.
                                intReturn = -1;
                            }

                            if (intReturn != 0)
                            {
                                throw new ApplicationException(GUIFuncLib.ActiveLang.getString(Common.SMS_Getting_Error) + intReturn.ToString());
                            }

                            m_strSMSCNo = res;
                        }
                        else
                        {
                            res = m_strSMSCNo;
                        }
                    }
                    catch (Exception ex)
                    {
                        GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
                        // After any failure the text box is cleared rather than left with stale
                        // text.
                        res = "";
                    }
                    finally
                    {
                        this.Cursor = Cursors.Default;
                    }
                }

                // When no plugin is active, res is still empty, so the box is cleared.
                txtSMSCNo.Text = res;

            }
            else
            {
                // The cached m_strSMSCNo is kept, so checking again fills the box without querying
                // the plugin.
                txtSMSCNo.Text = "";
            }

        }

        private void tmrGetDetails_Tick(object sender, System.EventArgs e)
        {
            //this timer is only to simulate an activated event
            tmrGetDetails.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
            // The checkbox raises CheckedChanged only when its value changes. A stored "False" on
            // the unchecked box therefore does nothing, while "True" triggers the plugin query.
            chkDefSMSC.Checked = bool.Parse(dataHandler.ReadKey("FlagUseDefaultSMSC"));
            this.Cursor = Cursors.Default;
        }
    }
}
