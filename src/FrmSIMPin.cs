/*
 * Shows a dialog that collects a SIM PIN, and a PUK or a new PIN, for one of five modes picked by
 * the constructor string: enable, disable, change, enter, or enter PUK. The constructor sets
 * localized captions and hides the fields a mode does not use. The option button's handler checks
 * the visible fields for that mode, then gets the active SIM device plugin and calls the matching
 * credential operation. If the SIM then reports PIN-locked but not PUK-locked, the dialog switches
 * itself to PUK entry and stays open; otherwise it usually closes. Each close tells the SIM plugin
 * controller to re-check its settings menu.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ClientInterfaces;
using ApplicationConstants;

namespace CyreZo
{
	using GUIFuncLib = global::GUIFuncLib.GUIFuncLib;
	using AppDataHandler = global::AppDataHandler.AppDataHandler;
	public class FrmSIMPin : RoundForm
	{
		private System.ComponentModel.Container components = null;
		private int intPinCtr;
		private int intPukCtr;
		/// <summary>
		/// Mode string that the click handler branches on; it is rewritten to Enter_PUK when the
		/// SIM becomes PIN-locked.
		/// </summary>
		private string m_strOption;
		private AppDataHandler dataHandler=null;
		private ZMTextBox txtSIMPin;
		private ZMTextBox txtSIMPinConf; 
		private ImgButton imgButtonCancel;
		private ImgButton imgButtonOption;
		private ZMCheckBox chkSIMPin;
		private ZMLabel lblSIMPin;
		private ZMLabel lblSIMPinConf;
		private ZMLabel lblNewPin;
		private ZMTextBox txtNewPin;
		private int intSIM_PIN_Attempts;

		public FrmSIMPin(string strOption)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			dataHandler = AppDataHandler.Instance;

			intPinCtr = 0;
			intPukCtr = 0;

			// The option string is used both as a mode and as a language lookup key for the title.
			this.Text = GUIFuncLib.ActiveLang.getString(Common.SIM_Pin) +" "+GUIFuncLib.ActiveLang.getString(strOption);
			GUIFuncLib.initDialogImages(this,true,"Sim Pin",50,this.Height-65);
			// Chained assignment gives every label, box and the checkbox the skin's data font.
			lblSIMPin.Font = lblSIMPinConf.Font=chkSIMPin.Font=lblSIMPin.Font = lblSIMPinConf.Font =txtSIMPin.Font=txtSIMPinConf.Font=lblNewPin.Font=txtNewPin.Font=GUIFuncLib.ActiveSkin.FONTS_DATA;

			GUIFuncLib.initImgButton28(imgButtonCancel);
			GUIFuncLib.initImgButton28(imgButtonOption);

			imgButtonCancel.Caption = "&"+GUIFuncLib.ActiveLang.getString(Common.Cancel);
			// A string that matches none of the modes keeps the designer's texts and visibility.
			if(strOption ==Common.Enable)
			{
				imgButtonOption.Caption = "&"+GUIFuncLib.ActiveLang.getString(Common.Enable);
				chkSIMPin.Text = GUIFuncLib.ActiveLang.getString(Common.Enable)+" "+GUIFuncLib.ActiveLang.getString(Common.SIM_Pin);
				// Enable and Disable hide and disable the new-PIN row, so only the PIN and its
				// confirmation are shown.
				lblNewPin.Visible = txtNewPin.Visible = lblNewPin.Enabled = txtNewPin.Enabled = false;
				lblSIMPin.Text = GUIFuncLib.ActiveLang.getString(Common.EnterSimPin);
				lblSIMPinConf.Text  = GUIFuncLib.ActiveLang.getString(Common.ConfirmSIMPIN);
			}
			else if(strOption == Common.Disable)
			{
				imgButtonOption.Caption = "&"+GUIFuncLib.ActiveLang.getString(Common.Disable);
				chkSIMPin.Text = GUIFuncLib.ActiveLang.getString(Common.Disable)+" "+GUIFuncLib.ActiveLang.getString(Common.SIM_Pin);
				lblNewPin.Visible = txtNewPin.Visible = lblNewPin.Enabled = txtNewPin.Enabled = false;
				lblSIMPin.Text = GUIFuncLib.ActiveLang.getString(Common.EnterSimPin);
				lblSIMPinConf.Text  = GUIFuncLib.ActiveLang.getString(Common.ConfirmSIMPIN);
			}
			else if(strOption == Common.Change)
			{
				// Inserting "&" before "h" makes that letter the access key, e.g. "Change" becomes
				// "C&hange" for Alt+H; every "h" in the localized text gets an ampersand.
				imgButtonOption.Caption = GUIFuncLib.ActiveLang.getString(Common.Change).Replace("h","&h");
				chkSIMPin.Text = GUIFuncLib.ActiveLang.getString(Common.Change)+" "+GUIFuncLib.ActiveLang.getString(Common.SIM_Pin);
				lblSIMPin.Text = GUIFuncLib.ActiveLang.getString(Common.EnterSimPin);
				lblNewPin.Text = GUIFuncLib.ActiveLang.getString(Common.EnterNewSimPin);
				lblSIMPinConf.Text  = GUIFuncLib.ActiveLang.getString(Common.ConfirmSIMPIN);
			}
			else if(strOption ==Common.Enter)
			{
				imgButtonOption.Caption = "&"+GUIFuncLib.ActiveLang.getString(Common.Enter);
				chkSIMPin.Visible = false;
				lblNewPin.Visible = txtNewPin.Visible = lblNewPin.Enabled = txtNewPin.Enabled = false;
				// Enter hides the confirmation row, so the click handler skips the confirmation
				// checks.
				lblSIMPinConf.Visible = txtSIMPinConf.Visible = false;	
				imgButtonCancel.Visible = true;
			}
			else if(strOption == Common.Enter_PUK)
			{
				imgButtonOption.Caption = "&"+GUIFuncLib.ActiveLang.getString(Common.Enter_PUK);
				chkSIMPin.Visible = false;
				lblNewPin.Visible = txtNewPin.Visible = lblNewPin.Enabled = txtNewPin.Enabled = false;
				// In PUK mode the confirmation box is relabeled to take the PUK; its text is
				// passed as the first argument to EnterCredentials.
				lblSIMPinConf.Text = GUIFuncLib.ActiveLang.getString(Common.Enter_PUK);
				lblSIMPin.Text = GUIFuncLib.ActiveLang.getString(Common.EnterSimPin);
				imgButtonCancel.Visible = true;
				intPinCtr = 3;
			}
				
			// Stored for the click handler.
			m_strOption = strOption;

			this.DockPadding.Top = 0;
			// The designer sets a top padding of 24; it is reset here to 0.
			this.DockPadding.Left = this.DockPadding.Right = 0;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.lblSIMPin = new ZMLabel();
			this.lblSIMPinConf = new ZMLabel();
			this.txtSIMPin = new ZMTextBox();
			this.txtSIMPinConf = new ZMTextBox();
			this.imgButtonCancel = new ImgButton();
			this.imgButtonOption = new ImgButton();
			this.chkSIMPin = new ZMCheckBox();
			this.lblNewPin = new ZMLabel();
			this.txtNewPin = new ZMTextBox();
			this.SuspendLayout();
			// 
			// lblSIMPin
			// 
			this.lblSIMPin.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSIMPin.Location = new System.Drawing.Point(32, 74);
			this.lblSIMPin.Name = "lblSIMPin";
			this.lblSIMPin.Size = new System.Drawing.Size(192, 16);
			this.lblSIMPin.TabIndex = 4;
			this.lblSIMPin.Text = GUIFuncLib.ActiveLang.getString(Common.EnterSimPin);
			// 
			// lblSIMPinConf
			// 
			this.lblSIMPinConf.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSIMPinConf.Location = new System.Drawing.Point(32, 108);
			this.lblSIMPinConf.Name = "lblSIMPinConf";
			this.lblSIMPinConf.Size = new System.Drawing.Size(192, 16);
			this.lblSIMPinConf.TabIndex = 6;
			this.lblSIMPinConf.Text = GUIFuncLib.ActiveLang.getString(Common.ConfirmSIMPIN);
			// 
			// txtSIMPin
			// 
			this.txtSIMPin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtSIMPin.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtSIMPin.Location = new System.Drawing.Point(232, 72);
			this.txtSIMPin.MaxLength = 8;
			this.txtSIMPin.Name = "txtSIMPin";
			this.txtSIMPin.PasswordChar = '*';
			this.txtSIMPin.Size = new System.Drawing.Size(168, 22);
			this.txtSIMPin.TabIndex = 5;
			this.txtSIMPin.Text = "";
			this.txtSIMPin.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTextKeyDown);
			// 
			// txtSIMPinConf
			// 
			this.txtSIMPinConf.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtSIMPinConf.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtSIMPinConf.Location = new System.Drawing.Point(232, 104);
			this.txtSIMPinConf.MaxLength = 8;
			this.txtSIMPinConf.Name = "txtSIMPinConf";
			this.txtSIMPinConf.PasswordChar = '*';
			this.txtSIMPinConf.Size = new System.Drawing.Size(168, 22);
			this.txtSIMPinConf.TabIndex = 7;
			this.txtSIMPinConf.Text = "";
			this.txtSIMPinConf.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTextKeyDown);
			// 
			// imgButtonCancel
			// 
			this.imgButtonCancel.AutoSize = false;
			this.imgButtonCancel.Caption = "&Cancel";
			this.imgButtonCancel.CaptionAtBottom = false;
			this.imgButtonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.imgButtonCancel.ImageOff = null;
			this.imgButtonCancel.ImageOn = null;
			this.imgButtonCancel.Location = new System.Drawing.Point(200, 181);
			this.imgButtonCancel.Name = "imgButtonCancel";
			this.imgButtonCancel.ShowFocusRect = true;
			this.imgButtonCancel.Size = new System.Drawing.Size(80, 24);
			this.imgButtonCancel.TabIndex = 8;
			this.imgButtonCancel.Click += new System.EventHandler(this.imgButtonCancel_Click);
			// 
			// imgButtonOption
			// 
			this.imgButtonOption.AutoSize = false;
			this.imgButtonOption.Caption = "&Enable";
			this.imgButtonOption.CaptionAtBottom = false;
			this.imgButtonOption.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.imgButtonOption.ImageOff = null;
			this.imgButtonOption.ImageOn = null;
			this.imgButtonOption.Location = new System.Drawing.Point(304, 181);
			this.imgButtonOption.Name = "imgButtonOption";
			this.imgButtonOption.ShowFocusRect = true;
			this.imgButtonOption.Size = new System.Drawing.Size(80, 24);
			this.imgButtonOption.TabIndex = 9;
			this.imgButtonOption.Click += new System.EventHandler(this.imgButtonOption_Click);
			// 
			// chkSIMPin
			// 
			this.chkSIMPin.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkSIMPin.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkSIMPin.Location = new System.Drawing.Point(32, 32);
			this.chkSIMPin.Name = "chkSIMPin";
			this.chkSIMPin.Size = new System.Drawing.Size(304, 24);
			this.chkSIMPin.TabIndex = 3;
			this.chkSIMPin.Text = GUIFuncLib.ActiveLang.getString(Common.EnterSimPin);
			// 
			// lblNewPin
			// 
			this.lblNewPin.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblNewPin.Location = new System.Drawing.Point(32, 142);
			this.lblNewPin.Name = "lblNewPin";
			this.lblNewPin.Size = new System.Drawing.Size(192, 16);
			this.lblNewPin.TabIndex = 10;
			this.lblNewPin.Text = GUIFuncLib.ActiveLang.getString(Common.EnterNewSimPin);
			// 
			// txtNewPin
			// 
			this.txtNewPin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtNewPin.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtNewPin.Location = new System.Drawing.Point(232, 136);
			this.txtNewPin.MaxLength = 8;
			this.txtNewPin.Name = "txtNewPin";
			this.txtNewPin.PasswordChar = '*';
			this.txtNewPin.Size = new System.Drawing.Size(168, 22);
			this.txtNewPin.TabIndex = 11;
			this.txtNewPin.Text = "";
			// 
			// FrmSIMPin
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
			this.ClientSize = new System.Drawing.Size(408, 216);
			this.Controls.Add(this.txtNewPin);
			this.Controls.Add(this.lblNewPin);
			this.Controls.Add(this.chkSIMPin);
			this.Controls.Add(this.imgButtonOption);
			this.Controls.Add(this.imgButtonCancel);
			this.Controls.Add(this.txtSIMPinConf);
			this.Controls.Add(this.txtSIMPin);
			this.Controls.Add(this.lblSIMPinConf);
			this.Controls.Add(this.lblSIMPin);
			this.DockPadding.Top = 24;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "FrmSIMPin";
			this.Text = "FrmSIMPin";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FrmSIMPin_Closing);
			this.Load += new System.EventHandler(this.FrmSIMPin_Load);
			this.Controls.SetChildIndex(this.lblSIMPin, 0);
			this.Controls.SetChildIndex(this.lblSIMPinConf, 0);
			this.Controls.SetChildIndex(this.txtSIMPin, 0);
			this.Controls.SetChildIndex(this.txtSIMPinConf, 0);
			this.Controls.SetChildIndex(this.imgButtonCancel, 0);
			this.Controls.SetChildIndex(this.imgButtonOption, 0);
			this.Controls.SetChildIndex(this.chkSIMPin, 0);
			this.Controls.SetChildIndex(this.lblNewPin, 0);
			this.Controls.SetChildIndex(this.txtNewPin, 0);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Validates input for the current mode, then runs one SIM plugin operation and decides
		/// whether to close; each failed check shows a message, focuses the bad field and returns.
		/// </summary>
		private void imgButtonOption_Click(object sender, System.EventArgs e)
		{

			int intStatus = 0;
			DevicePlugin plugin=null;
			// Only the length is checked: 3 characters are rejected, 4 to 8 are accepted, since
			// the boxes cap input at 8.
			int MIN_DIGIT = 4;

			// Enter_PUK is in neither validation branch, so PUK mode goes straight to the plugin
			// call.
			if(m_strOption == Common.Enter || m_strOption == Common.Enable || m_strOption == Common.Disable)
			{
				// The checkbox must be ticked whenever it is visible; Enter mode hides it, so this
				// check is skipped there.
				if(chkSIMPin.Visible && !chkSIMPin.Checked)
				{
					if(m_strOption == Common.Enable)
						DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.ReconfSimEnable),this,MessageBoxButtons.OK,MessageBoxIcon.Information);
					else if(m_strOption == Common.Disable)
						DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.ReconfSimDisable),this,MessageBoxButtons.OK,MessageBoxIcon.Information);
	
					chkSIMPin.Focus();
					return;
				}
		
				if(txtSIMPin.Text.Length < MIN_DIGIT)
				{
					DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_Digit_4),this,MessageBoxButtons.OK,MessageBoxIcon.Error); 
					txtSIMPin.Focus();
					return;
				}
		
				// The confirmation checks apply only while that box is visible.
				if(txtSIMPinConf.Text.Length < MIN_DIGIT && txtSIMPinConf.Visible == true)
				{
					DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_Digit_4),this,MessageBoxButtons.OK,MessageBoxIcon.Error); 
					txtSIMPinConf.Focus();
					return;
				}
		
				if(txtSIMPin.Text != txtSIMPinConf.Text && txtSIMPinConf.Visible == true)
				{
					DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_Enter_Valid_Pin),this,MessageBoxButtons.OK,MessageBoxIcon.Error); 
					txtSIMPin.Focus();
					return;
				}
			}
			else if(m_strOption == Common.Change)
			{
				// Change asks for the current PIN twice, with the confirmation matched against it,
				// plus a new PIN.
				if(chkSIMPin.Visible && !chkSIMPin.Checked)
				{
					DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.ReconfSimChange),this,MessageBoxButtons.OK,MessageBoxIcon.Error); 
					chkSIMPin.Focus();
					return;
				}
		
				if(txtSIMPin.Text.Length < MIN_DIGIT)
				{
					DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_Digit_4),this,MessageBoxButtons.OK,MessageBoxIcon.Error); 
					txtSIMPin.Focus();
					return;
				}
		
				if(txtSIMPinConf.Text.Length < MIN_DIGIT)
				{
					DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_Digit_4),this,MessageBoxButtons.OK,MessageBoxIcon.Error); 
					txtSIMPinConf.Focus();
					return;
				}
		
				if(txtSIMPin.Text != txtSIMPinConf.Text)
				{
					DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_Enter_Valid_Pin),this,MessageBoxButtons.OK,MessageBoxIcon.Error); 
					txtSIMPin.Focus();
					return;
				}
		
				// The new PIN only has its length checked; nothing compares it with the current
				// PIN.
				if(txtNewPin.Text.Length < MIN_DIGIT)
				{
					DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_Digit_4),this,MessageBoxButtons.OK,MessageBoxIcon.Error); 
					txtNewPin.Focus();
					return;
				}
			}

			// Stays true unless an operation fails or the PUK switch below happens.
			bool blClose = true;

			plugin = GUIFuncLib.GetActivePlugin(typeof(ISIM));
			// With no active SIM plugin nothing runs and no message is shown, so the dialog stays
			// open.
			if(plugin != null)
			{
				try
				{
					if (m_strOption == Common.Enter || m_strOption == Common.Enter_PUK)
					{
						// A PIN-locked, not PUK-locked SIM gets the confirmation box text first
						// and the PIN box text second. Otherwise a SIM with PIN lock on and not
						// ready gets just the PIN. If neither state holds, no call is made and the
						// dialog closes.
						if (((ISIM)plugin).SIMStatus.getStatus(SIMStateType.SIM_STATE_PIN_LOCKED) && !((ISIM)plugin).SIMStatus.getStatus(SIMStateType.SIM_STATE_PUK_LOCKED))
						{
							intStatus = (((ISIM)plugin).EnterCredentials(txtSIMPinConf.Text.Trim(), txtSIMPin.Text.Trim())) ? 0 : 1;
							if(intStatus != 0)
							{
								DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_Inv_Pin_Puk),this,MessageBoxButtons.OK,MessageBoxIcon.Error); 
								blClose = false;
							}
						}
						else if (((ISIM)plugin).SIMStatus.getStatus(SIMStateType.SIM_STATE_PIN_LOCK) && !((ISIM)plugin).SIMStatus.getStatus(SIMStateType.SIM_STATE_READY))
						{
							intStatus = (((ISIM)plugin).EnterCredentials(txtSIMPin.Text.Trim(), "")) ? 0 : 1;
							if(intStatus != 0)						
							{
								DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_Ivalid_Pin),this,MessageBoxButtons.OK,MessageBoxIcon.Error); 
								blClose = false;
							}
						}
					}
					else if(m_strOption == Common.Enable)
					{
						// True asks the plugin to turn the PIN requirement on; Disable passes
						// false with the same PIN.
						intStatus = (((ISIM)plugin).EnableCredentials(true,txtSIMPin.Text))? 0:1;
						if(intStatus != 0)
						{
							DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_PIN_En_Error),this,MessageBoxButtons.OK,MessageBoxIcon.Error); 
							blClose = false;
						}
						else
							DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_PIN_En_Suc),this,MessageBoxButtons.OK,MessageBoxIcon.Information); 
					}
					else if(m_strOption == Common.Disable)
					{
						intStatus = (((ISIM)plugin).EnableCredentials(false,txtSIMPin.Text))? 0:1;
						if(intStatus != 0)
						{
							DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_PIN_Ds_Error),this,MessageBoxButtons.OK,MessageBoxIcon.Error); 
							blClose = false;
						}
						else
							DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_PIN_Ds_Suc),this,MessageBoxButtons.OK,MessageBoxIcon.Information); 
					}
					else if(m_strOption == Common.Change)
					{
						// Passes the current PIN and the new PIN without trimming.
						intStatus = (((ISIM)plugin).ChangeCredentials(txtSIMPin.Text,txtNewPin.Text))? 0:1;
						if(intStatus != 0)
						{
							DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_PIN_CH_Error),this,MessageBoxButtons.OK,MessageBoxIcon.Error); 
							blClose = false;
						}
						else
							DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_PIN_CH_Suc),this,MessageBoxButtons.OK,MessageBoxIcon.Information); 
					}
					// Runs after every operation: a SIM that is now PIN-locked but not PUK-locked
					// turns this dialog into PUK entry. Hiding Cancel removes that way out, and
					// the rewritten mode makes the next click take the PUK path. The last two
					// label assignments win, so the PIN box keeps its PIN label and the
					// confirmation box is labeled for the PUK.
					if(((ISIM)plugin).SIMStatus.getStatus(SIMStateType.SIM_STATE_PIN_LOCKED) && !((ISIM)plugin).SIMStatus.getStatus(SIMStateType.SIM_STATE_PUK_LOCKED))
					{
						blClose = false;
						lblSIMPin.Text = GUIFuncLib.ActiveLang.getString(Common.SIM_En_PUK );
						lblSIMPinConf.Text = GUIFuncLib.ActiveLang.getString(Common.SIM_En_PIN);
						imgButtonOption.Caption = "&"+GUIFuncLib.ActiveLang.getString(Common.Enter_PUK);
						chkSIMPin.Visible = false;
						lblNewPin.Visible = txtNewPin.Visible = lblNewPin.Enabled = txtNewPin.Enabled = false;
						lblSIMPin.Visible=lblSIMPinConf.Visible= true;
						txtSIMPinConf.Visible =true;
						lblSIMPinConf.Text = GUIFuncLib.ActiveLang.getString(Common.Enter_PUK);
						lblSIMPin.Text = GUIFuncLib.ActiveLang.getString(Common.EnterSimPin);
						imgButtonCancel.Visible = false;
						m_strOption = Common.Enter_PUK;
						this.Text = GUIFuncLib.ActiveLang.getString(Common.SIM_Pin) +" "+GUIFuncLib.ActiveLang.getString(m_strOption);
					}

					// Closing raises the Closing handler below.
					if(blClose) Close();
				}
				catch (Exception )
				{
					// Any exception from the plugin calls shows a generic error; Close is skipped,
					// so the dialog stays open.
					DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SIM_Enter_Error),this,MessageBoxButtons.OK,MessageBoxIcon.Error); 
				}
			}
		}

		private void FrmSIMPin_Load(object sender, System.EventArgs e)
		{
		}

		private void OnTextKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter moves focus forward by a simulated Tab instead of pressing a button; only the
			// PIN and confirmation boxes use this handler.
			if (e.KeyCode == Keys.Enter)
				SendKeys.Send("{TAB}");

		}

		private void imgButtonCancel_Click(object sender, System.EventArgs e)
		{
			// Goes through the same Closing handler as a successful close.
			Close();
		}

		private void FrmSIMPin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Runs on every close, whether after success or after Cancel.
			SimPlugin.simPluginController.checkSettingsMenu(true);
		}
	}
}
