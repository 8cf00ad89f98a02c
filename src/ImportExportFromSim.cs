/*
 * Runs a modal dialog that copies the application's contacts to a SIM card or reads SIM contacts
 * into the application, depending on the flag given to the constructor. One button does the work.
 * It first reads Import or Export. Clicking it switches the caption to Cancel and runs beginExport
 * or beginImport synchronously on the UI thread. While the SIM handler works, it reports progress
 * through onPercentTaskCompleted, which pumps messages so a Cancel click can set cancelProcess and
 * hands that flag back to stop the task. isProcessing blocks closing during a run, and every run
 * ends by closing the form.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using ClientInterfaces;
using ApplicationConstants;


namespace CyreZo
{
	using GUIFuncLib = global::GUIFuncLib.GUIFuncLib;
	using AppDataHandler = global::AppDataHandler.AppDataHandler;
	using LanguageHandler = global::LanguageHandler.LanguageHandler;
	public class ImportExportFromSim : RoundForm
	{
		private ZMLabel lblDirection = null;
		private ImgButton btnCancel = null;	
		private ProgressBar prgbarStatus = null;
		private ZMLabel lblStatus = null;
        private SaveFileDialog dlgExport = null;
        private OpenFileDialog dlgImport = null;
        /// <summary>
        /// Chosen once in the constructor: true sends contacts to the SIM, false reads them from
        /// it; it decides the title and the starting button caption.
        /// </summary>
        private bool isExport;
        /// <summary>
        /// Created in initImportExportSimFunction; the begin methods act on it only when it is a
        /// SIMImpExpHandler, and it reports progress only when an ISIM plugin was found.
        /// </summary>
        private ImportExportHandler impexpHandler;
        /// <summary>
        /// True while a begin method runs; ImportExportFromSim_Closing uses it to refuse closing,
        /// and the Cancel click only requests cancellation while it is set.
        /// </summary>
        private bool isProcessing;
        /// <summary>
        /// Set by the Cancel click and read in onPercentTaskCompleted, which passes it back through
        /// the handler's progress callback; reset to false at the start of each run.
        /// </summary>
        private bool cancelProcess;
        

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private LanguageHandler langHandler = null;
		private AppDataHandler dataHandler = null;
		private BugsHandler bugHandler = null;
        

		/// <summary>
		/// IsExporting is stored before initImportExportSimFunction runs, because that method picks
		/// the title and button caption from it.
		/// </summary>
		public ImportExportFromSim(bool IsExporting)
		{
			InitializeComponent();

            isExport = IsExporting;
            
            impexpHandler = null;
            isProcessing = false;
            cancelProcess = false;
            
			langHandler = LanguageHandler.Instance;
			dataHandler = AppDataHandler.Instance;
			bugHandler = BugsHandler.Instance;
			GUIFuncLib.initDialogImages(this,true,"Import Contacts",50,this.Height-65);
            GUIFuncLib.initImgButton28(btnCancel);
            
			// Runs before the click handler is attached and the button enabled, so the button
			// already shows Import or Export when the user can first click it.
			initImportExportSimFunction();
			btnCancel.Click+=new EventHandler(btnCancel_Click);
			// The designer leaves the button disabled; it is enabled only after its caption and
			// handler are in place.
			btnCancel.Enabled=true;			
						
			this.DockPadding.Top=0;
			this.DockPadding.Left =
				this.DockPadding.Right=0;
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
				if(components != null)
					components.Dispose();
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
			this.lblDirection = new ZMLabel();
			this.btnCancel = new ImgButton();
			this.prgbarStatus = new System.Windows.Forms.ProgressBar();
			this.lblStatus = new ZMLabel();
            this.dlgExport = new SaveFileDialog();
            this.dlgImport = new OpenFileDialog();
			this.SuspendLayout();
			// 
			// lblDirection
			// 
			this.lblDirection.Location = new System.Drawing.Point(8, 48);
			this.lblDirection.Name = "lblDirection";
			this.lblDirection.Size = new System.Drawing.Size(328, 23);
			this.lblDirection.TabIndex = 15;
			this.lblDirection.Text = GUIFuncLib.ActiveLang.getString(Common.ClickOnImpExp);
			// 
			// btnCancel
			// 
			this.btnCancel.AutoSize = false;
			this.btnCancel.Caption = "&Cancel";
			this.btnCancel.CaptionAtBottom = false;
			this.btnCancel.Enabled = false;
			this.btnCancel.ImageOff = null;
			this.btnCancel.ImageOn = null;
			this.btnCancel.Location = new System.Drawing.Point(216, 144);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.ShowFocusRect = false;
			this.btnCancel.Size = new System.Drawing.Size(80, 24);
			this.btnCancel.TabIndex = 14;
			// 
			// prgbarStatus
			// 
			this.prgbarStatus.Location = new System.Drawing.Point(8, 104);
			this.prgbarStatus.Name = "prgbarStatus";
			this.prgbarStatus.Size = new System.Drawing.Size(328, 16);
			this.prgbarStatus.TabIndex = 13;
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(8, 72);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(328, 23);
			this.lblStatus.TabIndex = 16;
			// 
            // dlgExport
            // 
            this.dlgExport.DefaultExt = "*.txt";
			// 
			// ImportExportFromSim
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(344, 184);
			this.Controls.Add(this.lblDirection);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.prgbarStatus);
			this.Controls.Add(this.lblStatus);
			this.DockPadding.Top = 22;
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "ImportExportFromSim";
			this.Text = GUIFuncLib.ActiveLang.getString(Common.FormTitle_ImportExportFromSIM);
			this.ResumeLayout(false);
		}
		#endregion

		#region functions
        /// <summary>
        /// Without an active ISIM plugin the handler gets no plugin and no progress subscription,
        /// and the designer's title stays; the button caption is still set from isExport so
        /// btnCancel_Click can tell which run to start.
        /// </summary>
        private void initImportExportSimFunction()
        {
            impexpHandler = new SIMImpExpHandler();
            DevicePlugin plugin = GUIFuncLib.GetActivePlugin(typeof(ISIM));
            if (plugin != null)
            {               
                impexpHandler.RequiredPlugin = plugin;                
                impexpHandler.TaskCompleted +=new PercentTaskCompleteDelegate(onPercentTaskCompleted);
                if (isExport == true)
                    this.Text = langHandler.getString(Common.Contacts_To_SIM_Card);
                else
                    this.Text = langHandler.getString(Common.Contacts_From_SIM_Card);
            }

            this.Closing += new CancelEventHandler(ImportExportFromSim_Closing);
            
            this.lblDirection.Text=langHandler.getString(Common.ClickOnImpExp);
            
            if (isExport == false)
            {
                this.btnCancel.Caption = langHandler.getString(Common.Import);
                if (this.impexpHandler is FileImpExpHandler)
                {
                    this.lblStatus.Text = Common.SelectFile;
                    // The ellipsis still lets btnCancel_Click match, since it looks for the Import
                    // or Export text with IndexOf rather than comparing the whole caption.
                    this.btnCancel.Caption += "...";
                }
            }
            else
            {
                this.btnCancel.Caption = langHandler.getString(Common.Export);
                if (this.impexpHandler is FileImpExpHandler)
                {
                    this.lblStatus.Text = Common.SelectFile;
                    this.btnCancel.Caption += "...";
                }
            }
        }

        /// <summary>
        /// Exports every contact held by the contacts handler through the SIM handler, then closes
        /// the form whether the export finished or threw.
        /// </summary>
        private void beginExport()
        {
            try
            {
                lock (this)
                {
                    isProcessing = true;
                    // Cleared so a Cancel from an earlier click does not make the first progress
                    // callback stop the new task.
                    cancelProcess = false;
                }
                //The Array of the contacts to be exported must be grabbed
                //from the AppDataHandler...
                ZMContactsHandler handler = null;
                try
                {
                    // A failure here is logged and leaves handler null; the Export call below then
                    // throws, and the outer catch logs that too.
                    handler = dataHandler.ContactsHandler;
                }
                catch (Exception e)
                {
                    bugHandler.Log(e,"CyreZo");
                }
                if (this.impexpHandler is SIMImpExpHandler)
                {
                    ((SIMImpExpHandler)this.impexpHandler).Export(handler.CyreZoContacts, ImportExportTargetType.None, null);
                    // Cleared before the finally block's Close, otherwise
                    // ImportExportFromSim_Closing would cancel the close.
                    isProcessing = false;
                }

            }
            catch (Exception ex)
            {
                bugHandler.Log(ex,"CyreZo");
                isProcessing = false;
            }
            finally
            {
                Close();
            }  
        }

        /// <summary>
        /// Reads contacts from the SIM and merges them into the existing list, asking about each
        /// duplicate. It then saves the list and reports how many contacts were added. The form
        /// closes afterwards in every case.
        /// </summary>
        private void beginImport()
        {
            try
            {
                lock (this)
                {
                    isProcessing = true;
                    cancelProcess = false;
                }
                //The Hashtable of the contacts to be imported must be saved
                //into AppDataHandler..
                ZMContactsHandler handler = null;
                try
                {
                    handler = dataHandler.ContactsHandler;
                }
                catch (Exception e)
                {
                    bugHandler.Log(e, "CyreZo");
                }
                Contacts importedContacts = null;
                if (this.impexpHandler is SIMImpExpHandler)
                {
                    // The handler returns a plain object that is cast to Contacts; the result
                    // stays null when the handler is not a SIMImpExpHandler, which skips the
                    // merge.
                    importedContacts = (Contacts) ((SIMImpExpHandler)this.impexpHandler).Import(typeof(Contacts), ImportExportTargetType.None, null);
                    isProcessing = false;
                }
                if (importedContacts != null)
                {
                    int count = 0;
                    
                    lblStatus.Text = Common.ImportStatus_Comparing;

                    Contacts existingContacts;
                    existingContacts = handler.CyreZoContacts;

                    string key;
                    foreach (object o in importedContacts.Keys)
                    {
                        key = o.ToString();
                        // A duplicate is detected by an equal contact name only, not by phone
                        // number or e-mail.
                        if (existingContacts.ContainsAttribute("contactname", importedContacts[key].ContactName))
                        {
                            // Yes skips this imported contact, No adds it anyway as a second
                            // entry, and a Cancel result leaves the loop while keeping what was
                            // added so far.
                            DialogResult result = DisplayMessage.Show(importedContacts[key].ContactName + ": " + langHandler.getString(Common.ContactAlreadyExists), this, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (result == DialogResult.Cancel)
                            {
                                break;
                            }
                            else if (result == DialogResult.No)
                            {
                                // A fresh Contact is built from the imported fields and stored
                                // under the new object's ContactID, not under the imported key.
                                Contact contact = new Contact(importedContacts[key].Email, importedContacts[key].CompanyName, importedContacts[key].ContactName, importedContacts[key].PhoneNumber,importedContacts[key].ContactType);
                                
                                existingContacts.Add(contact.ContactID, contact);

                                count++;
                            }
                        }
                        else
                        {
                            Contact contact = new Contact(importedContacts[key].Email, importedContacts[key].CompanyName, importedContacts[key].ContactName, importedContacts[key].PhoneNumber, importedContacts[key].ContactType);

                            existingContacts.Add(contact.ContactID, contact);

                            // Example: 5 SIM contacts, 2 of them with names already present, Yes
                            // for one duplicate and No for the other gives count 4.
                            count++;
                        }
                    }
                    // Runs once after the loop, also when the loop ended early, so all additions
                    // are saved together.
                    dataHandler.UpdateContacts();
                    DisplayMessage.Show(langHandler.getString(Common.ContactsSaved) + " " + count.ToString(), this, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                bugHandler.Log (ex,"CyreZo");
                isProcessing = false;
            }
            finally
            {
                Close();
            }  
        }

        #endregion
		#region EventHandlers
		//				************Event Handlers*********

		private void onPercentTaskCompleted(byte percentDone, ref bool cancelTask)
		{
			//update progress bar
			System.Windows.Forms.Application.DoEvents();
			// The designer leaves the bar at its default 0 to 100 range, so percentDone must stay
			// within it or the assignment throws.
			this.prgbarStatus.Value = percentDone;
			System.Windows.Forms.Application.DoEvents();
			// The DoEvents calls around the update let the bar repaint and let a Cancel click run
			// during the synchronous task; the flag that click sets is handed back here.
			cancelTask = this.cancelProcess;						
		}

		/// <summary>
		/// One button serves as both start and cancel, told apart by its caption: Cancel is tested
		/// first, then Export, then Import.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			if(btnCancel.Caption == langHandler.getString(Common.Cancel))
			{
				if(isProcessing == true)
					this.cancelProcess = true;
				this.lblStatus.Text=langHandler.getString(Common.Cancelling);
				// Disabled so a second click cannot be taken while the task winds down.
				btnCancel.Enabled=false;				
			}
            else if (btnCancel.Caption.IndexOf(langHandler.getString(Common.Export))>=0)
            {
                lblStatus.Text = langHandler.getString(Common.ExportContact_ExportinProgress);
                btnCancel.Caption = langHandler.getString(Common.Cancel);
                // Lets the new label and caption paint before the export blocks the UI thread.
                Application.DoEvents();
                beginExport();
            }
            else if (btnCancel.Caption.IndexOf(langHandler.getString(Common.Import))>=0)
            {
                lblStatus.Text = langHandler.getString(Common.ImportStatus_Importing);
                btnCancel.Caption = langHandler.getString(Common.Cancel);
                Application.DoEvents();
                beginImport();
            }
		}
        
        
        /// <summary>
        /// Refuses every close request, including the title bar button, while isProcessing is true.
        /// </summary>
        private void ImportExportFromSim_Closing(object sender, CancelEventArgs e)
        {
            //Disable the closing if process is runnings...
            e.Cancel = isProcessing;
        }
        #endregion

        
	}

}
