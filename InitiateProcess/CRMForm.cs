/*
 * Runs a Windows Forms window that moves contact and account data between OneNote and CRM. On the
 * CRM tab, a Show button fills entityListView and sets _EntityType. The download and upload
 * buttons then pass the selected row index, together with that type, to the helper objects. On the
 * OneNote tab, a table read by GetDataFromOneNote is created, updated or deleted in CRM through
 * UpdateCRM, according to the action code that same object exposes. Each created entity is added
 * to the session list. A Show button must be used before downloading or uploading, or the row
 * indexes and entity type will not match.
 */
using System;
using System.Windows.Forms;
using CRMON;
using crmON.crmsvc_welsatia;

namespace InitiateProcess
{
    public class CRMForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button createContactBttn;
        private System.Windows.Forms.Button sendToOneNoteBttn;
        private System.Windows.Forms.Button getContactBttn;
        /// <summary>
        /// Read by the download and upload handlers to choose between account calls and contact
        /// calls for the selected row index.
        /// </summary>
        private int _EntityType;

        /// <summary>
        /// Besides returning the OneNote table, this object exposes the action code and cancel flag
        /// that the create handlers read right after calling GetEntityFromOneNote.
        /// </summary>
        private GetDataFromOneNote _OnCrm = new GetDataFromOneNote();
        /// <summary>
        /// Writes to CRM: the create, update and delete calls, the attachment uploads, and the
        /// account lookup used when a new contact is associated.
        /// </summary>
        private UpdateCRM _Crm = new UpdateCRM();
        /// <summary>
        /// Writes CRM data into OneNote, either by opening an attachment URL on a page or by
        /// exporting a record by its id.
        /// </summary>
        private ExportToOneNote _Crm2On = new ExportToOneNote();
        /// <summary>
        /// Supplies the CRM service, the contact and account lists, field values by row index, and
        /// attachment URLs.
        /// </summary>
        private GetDataFromCrm _EntityData = new GetDataFromCrm();
        private Utilities _Utils = new Utilities();

        /// <summary>
        /// Used as the window title and passed as the caption argument to the helper calls and
        /// message boxes.
        /// </summary>
        private string _AppName = "OneNote <-> CRM";
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button closeBttn;
        private System.Windows.Forms.Label sessionContactsLbl;
        private System.Windows.Forms.Button getAccountsBttn;
        private System.Windows.Forms.Button attchFileBttn;
        private System.Windows.Forms.ListView entityListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Button createAccountBttn;
        /// <summary>
        /// Gets one row per created account or contact through DisplayCreatedEntity; the Clear
        /// button empties it.
        /// </summary>
        private System.Windows.Forms.ListView sessionEntityListBx;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button clearBttn;

        public CRMForm()
        {
            InitializeComponent();
            // Sets the title after InitializeComponent so that it matches _AppName; the designer
            // sets the same text.
            this.Text = _AppName;
        }

        /// <summary>
        /// Reads the selected OneNote table and, depending on the choice the user made there,
        /// creates, updates or deletes a CRM contact.
        /// </summary>
        private void createContactBttn_Click(object sender, EventArgs e)
        {
            // These starting values are passed by value to the helper methods below, so any
            // assignment inside a helper does not change these locals.
            bool success = false;
            Guid contactId = Guid.Empty;

            // _CancelCreateUpdateForm and _CreateEntity on _OnCrm are read only after this call,
            // so the call has to come before the checks below.
            string[,] onContact = _OnCrm.GetEntityFromOneNote(true, _AppName);

            // A null table with a zero cancel flag means no usable table was found; a null table
            // with a non-zero flag means the user cancelled, so the method returns without a
            // message.
            if (onContact == null && _OnCrm._CancelCreateUpdateForm == 0)
            {
                _Utils.ShowMessage("A contact in OneNote must be formatted in a two-column table, with the field names in the left column and the contact information in the right column.  Please add or select a valid contact and try again.", MessageBoxIcon.Asterisk, _AppName);
                return;
            }
            else if (onContact != null)
            {
                // The service call runs as the signed-in Windows user through DefaultCredentials.
                CrmService service = _EntityData.GetCrmService();
                service.Credentials = System.Net.CredentialCache.DefaultCredentials;

                // An empty contact object goes to whichever helper the action code picks, along
                // with the OneNote table.
                contact crmContact = new contact();
                // 1 means create, 2 update and 3 delete; any other value falls back to create.
                switch (_OnCrm._CreateEntity)
                {
                    case 1:
                        CreateContact(service, contactId, crmContact, onContact);
                        break;

                    case 2:
                        UpdateContact(service, crmContact, onContact, success);
                        break;

                    case 3:
                        DeleteContact(service, crmContact, onContact, success);
                        break;

                    default:
                        CreateContact(service, contactId, crmContact, onContact);
                        break;
                }
            }
            else return;
        }
        /// <summary>
        /// Account counterpart of createContactBttn_Click, with the same null, cancel and
        /// action-code rules.
        /// </summary>
        private void createAccountBttn_Click(object sender, EventArgs e)
        {
            // Same starting values as in the contact handler, passed by value to the account
            // helpers.
            bool success = false;
            Guid accountId = Guid.Empty;

            // As with contacts, the cancel flag and action code are read only after this call.
            string[,] onAccount = _OnCrm.GetEntityFromOneNote(true, _AppName);

            if (onAccount == null && _OnCrm._CancelCreateUpdateForm == 0)
            {
                _Utils.ShowMessage("An account in OneNote must be formatted in a two-column table, with the field names in the left column and the account information in the right column.  Please add or select a valid account and try again.", MessageBoxIcon.Asterisk, _AppName);
                return;
            }
            else if (onAccount != null)
            {

                // The account calls use the signed-in Windows user's credentials, as the contact
                // calls do.
                CrmService service = _EntityData.GetCrmService();
                service.Credentials = System.Net.CredentialCache.DefaultCredentials;

                account crmAccount = new account();
                switch (_OnCrm._CreateEntity)
                {
                    case 1:
                        CreateAccount(service, accountId, crmAccount, onAccount);
                        break;

                    case 2:
                        UpdateAccount(service, crmAccount, onAccount, success);
                        break;

                    case 3:
                        DeleteAccount(service, crmAccount, onAccount, success);
                        break;

                    default:
                        CreateAccount(service, accountId, crmAccount, onAccount);
                        break;
                }
            }
            else return;
        }

        /// <summary>
        /// Downloads notes for the selected list row, using a stored attachment when there is one
        /// and otherwise exporting the record's fields.
        /// </summary>
        private void sendToOneNoteBttn_Click(object sender, System.EventArgs e)
        {
            int selectedItem;

            // The active page id is fetched before the selection check, so it is requested even
            // when the method then returns with a warning. Only the attachment path uses it.
            string onActivePageID = _Utils.GetActiveObjectID(Utilities.objectType.Page, _AppName);

            try
            {
                // With nothing selected, SelectedItems[0] throws, and the catch turns that into
                // the "select first" warning.
                selectedItem = entityListView.SelectedItems[0].Index;
            }
            catch (System.Exception)
            {
                _Utils.ShowMessage("An account or contact must be selected before sending to OneNote.  Please select an account or contact and then try again.", MessageBoxIcon.Warning, _AppName);
                return;
            }

            // Every branch of the switch below assigns this variable, including the default
            // branch, so it is always set before the empty check.
            string attachmentURL;

            // _EntityType is set only by the Show Accounts (1) and Show Contacts (0) buttons, so
            // row indexes refer to whichever list was loaded last. Its initial value is 0, which
            // means contacts.
            switch (_EntityType)
            {
                case 1:
                    // selectedItem is a row position in the list, not a record id; the helper
                    // turns it back into a record using the list that was loaded last.
                    attachmentURL = _EntityData.GetAttachmentFromEntity(selectedItem, GetDataFromCrm.entityType.account, _AppName);
                    break;

                default:
                    attachmentURL = _EntityData.GetAttachmentFromEntity(selectedItem, GetDataFromCrm.entityType.contact, _AppName);
                    break;
            }




            // An empty URL means the record has no stored notes, so the record's fields are
            // exported instead.
            if (attachmentURL != "")
            {
                _Crm2On.OpenAttachmentInOneNote(attachmentURL, onActivePageID, _AppName);
                return;
            }
            else
            {
                // The id field matches the entity type, accountid for accounts and contactid for
                // contacts, because SendToOneNote parses that field's text as a Guid.
                switch (_EntityType)
                {
                    case 1:
                        SendToOneNote(GetDataFromCrm.entityType.account, GetDataFromCrm.entityData.accountid, selectedItem);
                        break;

                    default:
                        SendToOneNote(GetDataFromCrm.entityType.contact, GetDataFromCrm.entityData.contactid, selectedItem);
                        break;
                }
            }
        }


        /// <summary>
        /// Items are added in array order, so a ListView index is the same as the index passed to
        /// GetEntityData for the later download and upload calls.
        /// </summary>
        private void getContactBttn_Click(object sender, System.EventArgs e)
        {
            // The type is set and the old rows are cleared before the fetch, so the list and
            // _EntityType change together.
            _EntityType = 0;

            entityListView.Items.Clear();

            // The array is used only for its Length. The cell text comes from GetEntityData,
            // called by index.
            BusinessEntity[] contactArray = _EntityData.GetEntities(GetDataFromCrm.entityType.contact, _AppName);

            // The columns are rebuilt on each load because the contact and account views have
            // different columns, and this replaces the single Name column from the designer.
            entityListView.Columns.Clear();
            entityListView.Columns.Add("Name", 120, HorizontalAlignment.Left);
            entityListView.Columns.Add("Phone", 120, HorizontalAlignment.Left);
            entityListView.Columns.Add("Address", 120, HorizontalAlignment.Left);
            entityListView.Columns.Add("E-mail", 120, HorizontalAlignment.Left);

            // Each row makes four GetEntityData calls. The SubItems order must match the column
            // order: name, phone, address, e-mail.
            for (int i = 0; i < contactArray.Length; i++)
            {
                ListViewItem ListItem = new ListViewItem(_EntityData.GetEntityData(i, GetDataFromCrm.entityType.contact, GetDataFromCrm.entityData.fullname, _AppName));
                ListItem.SubItems.Add(_EntityData.GetEntityData(i, GetDataFromCrm.entityType.contact, GetDataFromCrm.entityData.address1_telephone1, _AppName));
                ListItem.SubItems.Add(_EntityData.GetEntityData(i, GetDataFromCrm.entityType.contact, GetDataFromCrm.entityData.address1_composite, _AppName));
                ListItem.SubItems.Add(_EntityData.GetEntityData(i, GetDataFromCrm.entityType.contact, GetDataFromCrm.entityData.emailaddress1, _AppName));
                entityListView.Items.Add(ListItem);
            }
        }

        /// <summary>
        /// Loads the account list the same way as the contact list, but with three columns. Here
        /// address comes before phone, which is the reverse of the contact layout.
        /// </summary>
        private void getAccountsBttn_Click(object sender, System.EventArgs e)
        {
            _EntityType = 1;

            entityListView.Items.Clear();

            // As with contacts, only Length is used; each cell is fetched by index.
            BusinessEntity[] accountArray = _EntityData.GetEntities(GetDataFromCrm.entityType.account, _AppName);

            entityListView.Columns.Clear();
            entityListView.Columns.Add("Name", 90, HorizontalAlignment.Left);
            entityListView.Columns.Add("Address", 120, HorizontalAlignment.Left);
            entityListView.Columns.Add("Main Phone", 120, HorizontalAlignment.Left);

            for (int i = 0; i < accountArray.Length; i++)
            {
                // The cell order follows the columns above: name, then address, then main phone.
                ListViewItem ListItem = new ListViewItem(_EntityData.GetEntityData(i, GetDataFromCrm.entityType.account, GetDataFromCrm.entityData.name, _AppName));
                ListItem.SubItems.Add(_EntityData.GetEntityData(i, GetDataFromCrm.entityType.account, GetDataFromCrm.entityData.address1_composite, _AppName));
                ListItem.SubItems.Add(_EntityData.GetEntityData(i, GetDataFromCrm.entityType.account, GetDataFromCrm.entityData.address1_telephone1, _AppName));
                entityListView.Items.Add(ListItem);
            }
        }

        private void closeBttn_Click(object sender, System.EventArgs e)
        {

            // Application.Exit ends the application's message loop rather than closing only this
            // form.
            Application.Exit();
        }

        /// <summary>
        /// Publishes the current OneNote notes to a file and attaches that file to the selected
        /// record, with a fixed subject line.
        /// </summary>
        private void attchFileBttn_Click(object sender, EventArgs e)
        {
            string subjectSentence = "Attachment from OneNote";

            int selectedItem;
            try
            {
                // The same selection rule as in sendToOneNoteBttn_Click: if nothing is selected,
                // the call throws and the method returns after the warning.
                selectedItem = entityListView.SelectedItems[0].Index;
            }
            catch (Exception)
            {
                _Utils.ShowMessage("An account or contact must be selected before sending to OneNote.  Please select an account or contact and then try again.", MessageBoxIcon.Warning, _AppName);
                return;
            }

            // The fixed file name and the selected row index are passed to PublishNotes. Its
            // return value is the name of the file to upload.
            string attachmentName = _Utils.PublishNotes("_onCrm.one", selectedItem, Utilities.publishType.msOneNote, _AppName);

            // An empty name means no file was published, so nothing is uploaded.
            if (attachmentName != "")
            {
                // The same _EntityType rule as for downloads applies, but this switch uses
                // UpdateCRM's own entityType enum rather than the one from GetDataFromCrm.
                switch (_EntityType)
                {
                    case 1:
                        _Crm.UploadAttachment(selectedItem, UpdateCRM.entityType.account, attachmentName, subjectSentence, _AppName);
                        break;

                    default:
                        _Crm.UploadAttachment(selectedItem, UpdateCRM.entityType.contact, attachmentName, subjectSentence, _AppName);
                        break;
                }
            }
        }

        private void clearBttn_Click(object sender, EventArgs e)
        {
            // Only the rows are removed. Columns added by DisplayCreatedEntity stay in the list.
            sessionEntityListBx.Items.Clear();
        }


        /// <summary>
        /// Truncates or pads s to exactly columnWidth characters. For example, "Contoso Ltd" at
        /// width 8 becomes "Conto...", and "Ann" at width 5 becomes "Ann" followed by two spaces.
        /// When truncation is needed, columnWidth must be at least 3.
        /// </summary>
        private string FormatForColumn(string s, int columnWidth)
        {
            // Remove(columnWidth - 3) keeps the first columnWidth - 3 characters, and the three
            // dots bring the length back to exactly columnWidth. A null s throws at Length.
            if (s.Length > columnWidth)
            {
                s = s.Remove(columnWidth - 3) + "...";
            }
            // After truncation the length already equals columnWidth, so padding happens only for
            // input that started shorter.
            if (s.Length < columnWidth)
            {
                // The loop stops when i reaches columnWidth, so the number of spaces added is
                // columnWidth minus the starting length.
                for (int i = s.Length; i != columnWidth; ++i)
                {
                    s = s + " ";
                }
            }

            return s;
        }


        /// <summary>
        /// The accountId argument is overwritten at once. A Guid.Empty result from UpdateCRM is
        /// treated as a failed create.
        /// </summary>
        private void CreateAccount(CrmService service, Guid accountId, account crmAccount, string[,] onAccount)
        {
            accountId = _Crm.CreateAccount(service, crmAccount, onAccount, _AppName);

            if (accountId != System.Guid.Empty)
            {
                // Only successful creates reach the session list, and they are added before the
                // success message is shown.
                DisplayCreatedEntity(onAccount);
                _Utils.ShowMessage("Account created successfully in CRM!", MessageBoxIcon.Asterisk, _AppName);
                return;
            }
            else
            {
                _Utils.ShowMessage("Account unable to be created in CRM!", MessageBoxIcon.Warning, _AppName);
                return;
            }
        }

        /// <summary>
        /// The guard and the success handling are the same as in UpdateContact, but for accounts.
        /// </summary>
        private void UpdateAccount(CrmService service, account crmAccount, string[,] onAccount, bool success)
        {
            // Column 2 of the first row must be non-empty before the service is called. If it is
            // empty, success keeps the value passed in and the failure message is shown.
            if (onAccount[0, 2] != "")
                success = _Crm.UpdateAccount(service, crmAccount, onAccount, _AppName);

            // The caller passes false, so an empty id cell always ends in the failure message
            // without any service call.
            if (success)
            {
                _Utils.ShowMessage("Account updated successfully in CRM!", MessageBoxIcon.Asterisk, _AppName);
                return;
            }
            else
            {
                _Utils.ShowMessage("Unable to update account in CRM.  The account may not exist.", MessageBoxIcon.Warning, _AppName);
                return;
            }
        }

        /// <summary>
        /// Same guard as UpdateAccount, on cell [0, 2]; reading that cell needs a table with at
        /// least three columns.
        /// </summary>
        private void DeleteAccount(CrmService service, account crmAccount, string[,] onAccount, bool success)
        {
            if (onAccount[0, 2] != "")
                success = _Crm.DeleteAccount(service, crmAccount, onAccount, _AppName);

            if (success)
            {
                _Utils.ShowMessage("Account deleted successfully in CRM!", MessageBoxIcon.Asterisk, _AppName);
                return;
            }
            else
            {
                _Utils.ShowMessage("Unable to delete account in CRM.  The account may not exist.", MessageBoxIcon.Warning, _AppName);
                return;
            }
        }

        /// <summary>
        /// Creates the contact, then optionally links it to an account, then reports the result;
        /// the dialog appears whether or not the create succeeded.
        /// </summary>
        private void CreateContact(CrmService service, Guid contactId, contact crmContact, string[,] onContact)
        {

            // When this returns Guid.Empty, the association question is still asked, and the
            // failure message comes only after the dialog.
            contactId = _Crm.CreateContact(service, crmContact, onContact, _AppName);

            if (MessageBox.Show("Would you like to associate this contact with an account?", _AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The account is looked up after the contact has been created, using the id that
                // was just returned.
                Guid associateAccountId = _Crm.GetAccountID(service, contactId, _AppName);

                // The Customer reference names the account by id and entity type. It is put on
                // crmContact, and it reaches CRM only through the Update below.
                Customer customer = new Customer();
                customer.Value = associateAccountId;
                customer.type = EntityName.account.ToString();

                crmContact.parentcustomerid = customer;

                // Sends the association, unless the account list was cancelled or the contact was not created.
                if (associateAccountId != Guid.Empty && contactId != Guid.Empty)
                {
                    // Update needs the record's key, so the new contact's id is set as contactid
                    // before the call.
                    crmContact.contactid = new Key();
                    crmContact.contactid.Value = contactId;
                    service.Update(crmContact);
                }
            }

            // Guid.Empty from CreateContact means the creation failed.
            if (contactId != System.Guid.Empty)
            {
                DisplayCreatedEntity(onContact);
                _Utils.ShowMessage("Contact created successfully in CRM!", MessageBoxIcon.Asterisk, _AppName);
                return;
            }
            else
            {
                _Utils.ShowMessage("Contact unable to be created in CRM!", MessageBoxIcon.Warning, _AppName);
                return;
            }
        }

        /// <summary>
        /// Same guard and success handling as UpdateAccount, applied to contacts.
        /// </summary>
        private void UpdateContact(CrmService service, contact crmContact, string[,] onContact, bool success)
        {
            // Reading [0, 2] needs at least three columns in the table; an empty cell skips the
            // service call and leaves success false.
            if (onContact[0, 2] != "")
                success = _Crm.UpdateContact(service, crmContact, onContact, _AppName);

            if (success)
            {
                _Utils.ShowMessage("Contact updated successfully in CRM!", MessageBoxIcon.Asterisk, _AppName);
                return;
            }
            else
            {
                _Utils.ShowMessage("Unable to update contact in CRM.  The contact may not exist.", MessageBoxIcon.Warning, _AppName);
                return;
            }
        }

        /// <summary>
        /// Same guard and success handling as DeleteAccount, applied to contacts.
        /// </summary>
        private void DeleteContact(CrmService service, contact crmContact, string[,] onContact, bool success)
        {
            if (onContact[0, 2] != "")
                success = _Crm.DeleteContact(service, crmContact, onContact, _AppName);

            if (success)
            {
                _Utils.ShowMessage("Contact deleted successfully in CRM!", MessageBoxIcon.Asterisk, _AppName);
                return;
            }
            else
            {
                _Utils.ShowMessage("Unable to delete contact in CRM.  The contact may not exist.", MessageBoxIcon.Warning, _AppName);
                return;
            }
        }

        /// <summary>
        /// Looks up the record id for the selected row, then maps GetDataFromCrm's entity type onto
        /// ExportToOneNote's entity type for the export.
        /// </summary>
        private void SendToOneNote(GetDataFromCrm.entityType eType, GetDataFromCrm.entityData eData, int selectedItem)
        {
            // The stored id text must be in GUID format; otherwise the Guid constructor throws.
            Guid entityId = new Guid(_EntityData.GetEntityData(selectedItem, eType, eData, _AppName));

            // Only the contact and account values are handled; any other value exports nothing.
            switch (eType)
            {
                case GetDataFromCrm.entityType.contact:
                    _Crm2On.SendEntityToOneNote(entityId, ExportToOneNote.entityType.contact, _AppName);
                    break;

                case GetDataFromCrm.entityType.account:
                    _Crm2On.SendEntityToOneNote(entityId, ExportToOneNote.entityType.account, _AppName);
                    break;
            }
        }
        /// <summary>
        /// Adds one row to the session list, with each table row shown as "field: value".
        /// </summary>
        private void DisplayCreatedEntity(string[,] s)
        {
            // s.Length counts every cell in the table. Dividing by 4 gives the row count of a
            // four-column table; for example, 6 rows by 4 columns is 24 cells, giving 6. Each
            // column's width is 20 pixels per character of the first field name, so "Name" gives
            // 80.
            for (int c = 0; c < (s.Length / 4); c++)
                sessionEntityListBx.Columns.Add("", s[0, 0].Length * 20);

            // The first row becomes the item text; for example, a row "Name" | "Ann" gives "Name:
            // Ann". New columns are added on every call, so the column count grows with each
            // entity created.
            ListViewItem ListItem1 = new ListViewItem(s[0, 0] + ": " + s[0, 1]);

            // Row 0 is already the item text, so the subitems start at row 1.
            for (int c = 1; c < (s.Length / 4); c++)

                ListItem1.SubItems.Add(s[c, 0] + ": " + s[c, 1]);

            sessionEntityListBx.Items.Add(ListItem1);
        }

        /// <summary>
        /// Disposing components also disposes the ToolTip, since the tooltip was created with that
        /// container; the base class then releases the form's own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The CRM tab holds the entity list and the Show, Download and Upload
        /// buttons. The OneNote tab holds the Create buttons, the session list and Clear, and the
        /// Exit button sits outside the tabs. Layout is suspended while controls are added and
        /// resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CRMForm));
            this.createContactBttn = new System.Windows.Forms.Button();
            this.sendToOneNoteBttn = new System.Windows.Forms.Button();
            this.getContactBttn = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.entityListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.attchFileBttn = new System.Windows.Forms.Button();
            this.getAccountsBttn = new System.Windows.Forms.Button();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.clearBttn = new System.Windows.Forms.Button();
            this.sessionEntityListBx = new System.Windows.Forms.ListView();
            this.createAccountBttn = new System.Windows.Forms.Button();
            this.sessionContactsLbl = new System.Windows.Forms.Label();
            this.closeBttn = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // createContactBttn
            this.createContactBttn.Location = new System.Drawing.Point(143, 9);
            this.createContactBttn.Name = "createContactBttn";
            this.createContactBttn.Size = new System.Drawing.Size(128, 23);
            this.createContactBttn.TabIndex = 0;
            this.createContactBttn.Text = "Create contact in CRM";
            this.toolTip.SetToolTip(this.createContactBttn, "Create a contact from existing content in OneNote (data must be in a table)");
            this.createContactBttn.UseVisualStyleBackColor = true;
            this.createContactBttn.Click += new System.EventHandler(this.createContactBttn_Click);
            // sendToOneNoteBttn
            this.sendToOneNoteBttn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.sendToOneNoteBttn.Location = new System.Drawing.Point(321, 195);
            this.sendToOneNoteBttn.Name = "sendToOneNoteBttn";
            this.sendToOneNoteBttn.Size = new System.Drawing.Size(160, 23);
            this.sendToOneNoteBttn.TabIndex = 2;
            this.sendToOneNoteBttn.Text = "Download Notes to OneNote";
            this.toolTip.SetToolTip(this.sendToOneNoteBttn, "Download OneNote notes from selected entity");
            this.sendToOneNoteBttn.UseVisualStyleBackColor = true;
            this.sendToOneNoteBttn.Click += new System.EventHandler(this.sendToOneNoteBttn_Click);
            // getContactBttn
            this.getContactBttn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.getContactBttn.Location = new System.Drawing.Point(109, 195);
            this.getContactBttn.Name = "getContactBttn";
            this.getContactBttn.Size = new System.Drawing.Size(92, 23);
            this.getContactBttn.TabIndex = 0;
            this.getContactBttn.Text = "Show Contacts";
            this.toolTip.SetToolTip(this.getContactBttn, "Show a lsit of CRM contacts");
            this.getContactBttn.UseVisualStyleBackColor = true;
            this.getContactBttn.Click += new System.EventHandler(this.getContactBttn_Click);
            // tabControl1
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(495, 250);
            this.tabControl1.TabIndex = 2;
            // tabPage1
            this.tabPage1.Controls.Add(this.entityListView);
            this.tabPage1.Controls.Add(this.attchFileBttn);
            this.tabPage1.Controls.Add(this.getAccountsBttn);
            this.tabPage1.Controls.Add(this.sendToOneNoteBttn);
            this.tabPage1.Controls.Add(this.getContactBttn);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(487, 224);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "CRM";
            this.toolTip.SetToolTip(this.tabPage1, "Features available from CRM");
            this.tabPage1.UseVisualStyleBackColor = true;
            // entityListView
            this.entityListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.entityListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.entityListView.FullRowSelect = true;
            this.entityListView.GridLines = true;
            this.entityListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.entityListView.HideSelection = false;
            this.entityListView.Location = new System.Drawing.Point(6, 6);
            this.entityListView.MultiSelect = false;
            this.entityListView.Name = "entityListView";
            this.entityListView.ShowItemToolTips = true;
            this.entityListView.Size = new System.Drawing.Size(475, 182);
            this.entityListView.TabIndex = 6;
            this.entityListView.UseCompatibleStateImageBehavior = false;
            this.entityListView.View = System.Windows.Forms.View.Details;
            // columnHeader1
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 120;
            // attchFileBttn
            this.attchFileBttn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.attchFileBttn.Location = new System.Drawing.Point(226, 195);
            this.attchFileBttn.Name = "attchFileBttn";
            this.attchFileBttn.Size = new System.Drawing.Size(89, 23);
            this.attchFileBttn.TabIndex = 5;
            this.attchFileBttn.Text = "Upload Notes...";
            this.toolTip.SetToolTip(this.attchFileBttn, "Upload notes from OneNote into selected entity");
            this.attchFileBttn.UseVisualStyleBackColor = true;
            this.attchFileBttn.Click += new System.EventHandler(this.attchFileBttn_Click);
            // getAccountsBttn
            this.getAccountsBttn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.getAccountsBttn.Location = new System.Drawing.Point(6, 195);
            this.getAccountsBttn.Name = "getAccountsBttn";
            this.getAccountsBttn.Size = new System.Drawing.Size(97, 23);
            this.getAccountsBttn.TabIndex = 3;
            this.getAccountsBttn.Text = "Show Accounts";
            this.toolTip.SetToolTip(this.getAccountsBttn, "Show a list of CRM accounts");
            this.getAccountsBttn.UseVisualStyleBackColor = true;
            this.getAccountsBttn.Click += new System.EventHandler(this.getAccountsBttn_Click);
            // tabPage2
            this.tabPage2.Controls.Add(this.clearBttn);
            this.tabPage2.Controls.Add(this.sessionEntityListBx);
            this.tabPage2.Controls.Add(this.createAccountBttn);
            this.tabPage2.Controls.Add(this.sessionContactsLbl);
            this.tabPage2.Controls.Add(this.createContactBttn);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(487, 224);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "OneNote";
            this.toolTip.SetToolTip(this.tabPage2, "Features available from OneNote");
            this.tabPage2.UseVisualStyleBackColor = true;
            // clearBttn
            this.clearBttn.Location = new System.Drawing.Point(416, 38);
            this.clearBttn.Name = "clearBttn";
            this.clearBttn.Size = new System.Drawing.Size(59, 21);
            this.clearBttn.TabIndex = 5;
            this.clearBttn.Text = "Clear";
            this.clearBttn.UseVisualStyleBackColor = true;
            this.clearBttn.Click += new System.EventHandler(this.clearBttn_Click);
            // sessionEntityListBx
            this.sessionEntityListBx.AllowColumnReorder = true;
            this.sessionEntityListBx.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.sessionEntityListBx.FullRowSelect = true;
            this.sessionEntityListBx.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.sessionEntityListBx.HideSelection = false;
            this.sessionEntityListBx.Location = new System.Drawing.Point(3, 62);
            this.sessionEntityListBx.MultiSelect = false;
            this.sessionEntityListBx.Name = "sessionEntityListBx";
            this.sessionEntityListBx.ShowItemToolTips = true;
            this.sessionEntityListBx.Size = new System.Drawing.Size(472, 156);
            this.sessionEntityListBx.TabIndex = 4;
            this.sessionEntityListBx.UseCompatibleStateImageBehavior = false;
            this.sessionEntityListBx.View = System.Windows.Forms.View.Details;
            // createAccountBttn
            this.createAccountBttn.Location = new System.Drawing.Point(6, 9);
            this.createAccountBttn.Name = "createAccountBttn";
            this.createAccountBttn.Size = new System.Drawing.Size(131, 23);
            this.createAccountBttn.TabIndex = 3;
            this.createAccountBttn.Text = "Create Account in CRM";
            this.toolTip.SetToolTip(this.createAccountBttn, "Create an account from existing content in OneNote (data must be in a table)");
            this.createAccountBttn.UseVisualStyleBackColor = true;
            this.createAccountBttn.Click += new System.EventHandler(this.createAccountBttn_Click);
            // sessionContactsLbl
            this.sessionContactsLbl.AutoSize = true;
            this.sessionContactsLbl.Location = new System.Drawing.Point(0, 46);
            this.sessionContactsLbl.Name = "sessionContactsLbl";
            this.sessionContactsLbl.Size = new System.Drawing.Size(235, 13);
            this.sessionContactsLbl.TabIndex = 2;
            this.sessionContactsLbl.Text = "Accounts/contacts created in CRM this session:";
            // closeBttn
            this.closeBttn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeBttn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeBttn.Location = new System.Drawing.Point(432, 268);
            this.closeBttn.Name = "closeBttn";
            this.closeBttn.Size = new System.Drawing.Size(75, 23);
            this.closeBttn.TabIndex = 4;
            this.closeBttn.Text = "Exit";
            this.toolTip.SetToolTip(this.closeBttn, "Exit the application");
            this.closeBttn.UseVisualStyleBackColor = true;
            this.closeBttn.Click += new System.EventHandler(this.closeBttn_Click);
            // CRMForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(517, 303);
            this.Controls.Add(this.closeBttn);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(533, 337);
            this.Name = "CRMForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "OneNote <-> CRM";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
