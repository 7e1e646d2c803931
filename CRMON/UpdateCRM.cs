/*
 * Turns the n-by-4 rows that GetDataFromOneNote reads from the page (label, cell text, paragraph
 * objectID, stored crmID) into CRM contact and account records through the CrmService web service.
 * PopulateContact and PopulateAccount match each row's label to an entity field. Creates send the
 * filled entity and then write the new ID back onto the same page paragraphs. Updates and deletes
 * instead parse the ID already stored in row 0, column 3. Notes are made as annotations only after
 * the record ID is known. UploadAttachment hangs a file off such an annotation.
 */
using System;
using System.Windows.Forms;
using System.IO;
using crmON;
using crmON.crmsvc_welsatia;

namespace CRMON
{
    /// <summary>
    /// Creates, updates and deletes CRM contacts and accounts from rows read off the note page, and
    /// attaches notes and uploaded files. A note row sets _AddNote and _NoteText during populate;
    /// each create or update consumes and clears them.
    /// </summary>
    public class UpdateCRM
    {
        /// <summary>
        /// Public so the AccountList dialog, which is handed this instance, can write the chosen
        /// account into it; GetAccountID reads it only after the dialog closes.
        /// </summary>
        public Guid _AccountId;
        /// <summary>
        /// Used only to stamp the created record ID onto the page paragraphs listed in column 2 of
        /// the row array.
        /// </summary>
        private GetDataFromOneNote _OnCrm = new GetDataFromOneNote();
        /// <summary>
        /// Supplies the CrmService for notes and uploads, and resolves list indexes to record IDs
        /// in UploadAttachment.
        /// </summary>
        private GetDataFromCrm _Crm = new GetDataFromCrm();
        private Utilities _Utils = new Utilities();
        /// <summary>
        /// Set only by a note or notes row in PopulateContact, so it is checked after populate has
        /// run and before the next populate starts.
        /// </summary>
        private bool _AddNote;
        /// <summary>
        /// Holds the value text of the last note row seen; it becomes both the subject and the body
        /// of the annotation.
        /// </summary>
        private string _NoteText = "";

        #region entityType
        /// <summary>
        /// The member names are passed through ToString as the CRM entity names in AddNoteToEntity,
        /// so renaming a member changes which entity type a note is linked to.
        /// </summary>
        public enum entityType
        {
            contact,
            account
        }
        #endregion

        /// <summary>
        /// On success, returns the new contact ID and stamps it into the page. If Create fails,
        /// Guid.Empty is both returned and written back to the page.
        /// </summary>
        public Guid CreateContact(CrmService service, contact crmContact, string[,] contactData, string callingAppName)
        {
            #region Create the contact

            // Populate runs before the Create call so that any note row has already set _AddNote
            // when the check after Create is reached.
            crmContact = PopulateContact(crmContact, contactData);

            
            // Starting at Guid.Empty lets the catch tell the two failure points apart: it stays
            // empty only if Create itself threw.
            Guid newContactId = Guid.Empty;
            try
            {
                // Create returns the ID that CRM assigns; the note can only be linked once this ID
                // exists.
                newContactId = service.Create(crmContact);
                if (_AddNote)
                {
                    AddNoteToEntity(newContactId, UpdateCRM.entityType.contact, _NoteText);
                }
            }
            catch(Exception)
            {
                // For example, if Create throws, the ID is still empty and the first message is
                // shown; if Create succeeds but the note call throws, the ID is set and the second
                // message is shown.
                _Utils.ShowMessage(newContactId == Guid.Empty ? "Unable to create contact in CRM." : "Contact created in CRM, but unable to add its note.", MessageBoxIcon.Error, callingAppName);
            }
            
            #endregion
            // Runs even after a failed create, so the page rows receive the empty GUID.
            _OnCrm.UpdateContactInOneNote(newContactId, callingAppName, contactData);
            // Cleared after every call so a note from this table is not attached to the next
            // record.
            _AddNote = false;
            _NoteText = "";
            // Callers get Guid.Empty on a failed create, the same value that was just written to
            // the page.
            return newContactId;
        }

        /// <summary>
        /// The record ID comes from row 0, column 3, the crmID read from the page; a null or
        /// malformed value throws before any CRM call.
        /// </summary>
        public bool UpdateContact(CrmService service, contact crmContact, string[,] contactData, string callingAppName)
        {
            // No message is shown on failure here, unlike the create methods; callers must report
            // a false result themselves.
            bool objectUpdated;
            // This parse sits outside the try, so a bad or missing crmID propagates to the caller
            // and is not turned into false.
            Guid updateContactID = new Guid(contactData[0, 3]);
            // The key is created before populating so the ID can be set on it afterwards.
            crmContact.contactid = new Key();

            #region Update the contact

            // The return value is ignored because PopulateContact assigns fields on the same
            // instance it is given.
            PopulateContact(crmContact, contactData);

            // The ID from the page is what identifies which CRM record the Update call changes.
            crmContact.contactid.Value = updateContactID;
            try
            {
                service.Update(crmContact);
                // The note is added only after a successful update; if AddNoteToEntity throws, the
                // update has already happened yet false is returned.
                if (_AddNote)
                {
                    AddNoteToEntity(updateContactID, UpdateCRM.entityType.contact, _NoteText);
                }
                objectUpdated = true;
            }
            catch(Exception)
            {
                // Any exception from Update or from the note call lands here, so false does not
                // tell the caller whether the record itself changed.
                objectUpdated = false;
            }

            #endregion

            // Cleared on both success and failure, so a failed update does not leave a note
            // pending for the next record.
            _AddNote = false;
            _NoteText = "";
            return objectUpdated;
        }

        /// <summary>
        /// Uses row 0's stored crmID; the other rows and crmContact are not read. Any service
        /// failure is reported only as false.
        /// </summary>
        public bool DeleteContact(CrmService service, contact crmContact, string[,] contactData, string callingAppName)
        {
            // Like UpdateContact, failures are swallowed and reported only through this flag.
            bool objectDeleted;
            // Parsed outside the try: a null crmID in row 0 throws to the caller instead of
            // returning false.
            Guid deleteContactID = new Guid(contactData[0, 3]);

            try
            {
                // The entity name passed is the enum member's text, contact, which the service
                // uses to find the record type.
                service.Delete(EntityName.contact.ToString(), deleteContactID);
                objectDeleted = true;
            }
            catch (Exception)
            {
                objectDeleted = false;
            }
            return objectDeleted;
        }
        
        /// <summary>
        /// Same flow as CreateContact.
        /// </summary>
        public Guid CreateAccount(CrmService service, account crmAccount, string[,] accountData, string callingAppName)
        {
            #region Create the account

            // PopulateAccount fills the passed instance and returns it, so reassigning here leaves
            // the same object in place.
            crmAccount = PopulateAccount(crmAccount, accountData);


            // Empty until Create returns, which lets the catch choose the right message as in
            // CreateContact.
            Guid newAccountId = Guid.Empty;
            try
            {
                newAccountId = service.Create(crmAccount);
                if (_AddNote)
                {
                    // This runs only if _AddNote was left set, since PopulateAccount never sets
                    // it.
                    AddNoteToEntity(newAccountId, UpdateCRM.entityType.account, _NoteText);
                }
            }
            catch (Exception)
            {
                // Same message choice as for contacts: an empty ID means Create failed; a set ID
                // means only the note failed.
                _Utils.ShowMessage(newAccountId == Guid.Empty ? "Unable to create account in CRM." : "Account created in CRM, but unable to add its note.", MessageBoxIcon.Error, callingAppName);
            }

            #endregion
            // Writes the account ID back through the same page method used for contacts.
            _OnCrm.UpdateContactInOneNote(newAccountId, callingAppName, accountData);
            // Clearing here drops any note flag left over from another call, so it is not applied
            // to a later account.
            _AddNote = false;
            _NoteText = "";
            // On failure the empty GUID is both returned and stamped onto the page rows.
            return newAccountId;
        }

        /// <summary>
        /// Mirrors UpdateContact for accounts: parse row 0's crmID, populate, set the key, call
        /// Update, then attach any pending note; it returns false on any failure in the service or
        /// note call.
        /// </summary>
        public bool UpdateAccount(CrmService service, account crmAccount, string[,] accountData, string callingAppName)
        {
            bool objectUpdated;
            // Row 0 must carry the account's crmID in column 3, or the Guid constructor throws.
            Guid updateAccountID = new Guid(accountData[0, 3]);
            // The key object must exist before its Value is set after populate; PopulateAccount
            // does not touch it.
            crmAccount.accountid = new Key();

            #region Update the account

            // Return value not needed, as the fields are set on crmAccount itself.
            PopulateAccount(crmAccount, accountData);

            // Links the populated account to the existing CRM record parsed from the page.
            crmAccount.accountid.Value = updateAccountID;
            try
            {
                service.Update(crmAccount);
                if (_AddNote)
                {
                    AddNoteToEntity(updateAccountID, UpdateCRM.entityType.account, _NoteText);
                }
                objectUpdated = true;
            }
            catch (Exception)
            {
                // No message is shown; an exception from either Update or the note call gives
                // false.
                objectUpdated = false;
            }

            #endregion
            // Reset on every path that reaches here, whatever the result.
            _AddNote = false;
            _NoteText = "";
            return objectUpdated;
        }

        /// <summary>
        /// Deletes the account whose ID is stored in row 0, column 3; the account argument is not
        /// read, and service errors give false.
        /// </summary>
        public bool DeleteAccount(CrmService service, account crmAccount, string[,] accountData, string callingAppName)
        {
            bool objectDeleted;
            // A null or malformed stored ID throws here, outside the try, rather than returning
            // false.
            Guid deleteAccountID = new Guid(accountData[0, 3]);

            try
            {
                // Uses the enum member text account as the entity name for the delete.
                service.Delete(EntityName.account.ToString(), deleteAccountID);
                objectDeleted = true;
            }
            catch (Exception)
            {
                objectDeleted = false;
            }
            // True only when the Delete call returned without an exception.
            return objectDeleted;
        }

        /// <summary>
        /// Shows the account picker modally; the dialog is expected to set _AccountId on this
        /// instance. Returns Guid.Empty if nothing is chosen.
        /// </summary>
        public Guid GetAccountID(CrmService service, Guid contactId, string callingAppName)
        {
            // Reset first so that closing the dialog without a choice returns Guid.Empty instead
            // of a previous selection.
            _AccountId = Guid.Empty;
            GetDataFromCrm _CrmAccount = new GetDataFromCrm();
            // The full account list is fetched each time and handed to the dialog for display and
            // selection.
            BusinessEntity[] entity = _CrmAccount.GetEntities(GetDataFromCrm.entityType.account, callingAppName);
            // The dialog gets this instance so it can assign _AccountId directly.
            AccountList frmAccList = new AccountList(this, entity, service);

            // ShowDialog blocks until the user closes the form, so _AccountId is final when read
            // below.
            frmAccList.ShowDialog();
            frmAccList.Dispose();

            // Either the account set by the dialog or the Guid.Empty from the reset above.
            return _AccountId;


        }

        /// <summary>
        /// Creates a plain-text annotation linked to the entity; the note text is also used as the
        /// subject. The entity type name must match the CRM logical name, which the enum member
        /// names supply.
        /// </summary>
        public Guid AddNoteToEntity(Guid entityID, UpdateCRM.entityType eType, string noteText)
        {
            // Gets its own service from _Crm rather than using the service passed to the create
            // and update methods.
            CrmService service = _Crm.GetCrmService();
            annotation a = new annotation();
            a.notetext = noteText;
            a.subject = noteText;
            a.isdocument = new CrmBoolean();
            // False marks the annotation as text only; UploadAttachment attaches the file
            // afterwards through a separate upload request.
            a.isdocument.Value = false;
            // The lookup links the annotation to the record with this ID; together with the type
            // code it says which record the note belongs to.
            a.objectid = new Lookup();
            a.objectid.Value = entityID;
            EntityNameReference enr = new EntityNameReference();
            // For example, entityType.account gives the string account as the type code.
            enr.Value = eType.ToString();
            a.objecttypecode = enr;

            // The annotation is wrapped in a create target so it can be sent through a generic
            // CreateRequest via Execute.
            TargetCreateAnnotation target = new TargetCreateAnnotation();
            target.Annotation = a;

            //Create the request object.
            CreateRequest create = new CreateRequest();

            //Set the properties of the request object.
            create.Target = target;

            //Execute the request.
            CreateResponse created = (CreateResponse)service.Execute(create);

            // UploadAttachment needs this annotation ID to attach its file; the create and update
            // methods ignore it.
            return created.id;
        }

        #region Populate Contact Fields
        /// <summary>
        /// Maps each row's normalised label to a contact field. Labels that match no case are
        /// ignored. When several rows map to the same field, the later row wins. Assigns fields on
        /// the passed instance and returns it.
        /// </summary>
        private contact PopulateContact(contact c, string[,] s)
        {
            #region Populate the contact fields

            // Length counts every cell, so dividing by the 4 columns gives the row count; for
            // example, 5 rows give 20 / 4 = 5 loop passes.
            for (int i = 0; i < (s.Length / 4); i++)
            {

                // A row whose value cell was empty has a null label; a null string matches no case
                // and there is no default, so the row is skipped. Case labels must be lower case
                // because labels were lower-cased when read.
                switch (s[i, 0])
                {
                    #region First Name
                    case "firstname":
                        c.firstname = s[i, 1];
                        break;
                    // A bare name label fills the first name, not the full name.
                    case "name":
                        c.firstname = s[i, 1];
                        break;
                    case "fullname":
                        c.fullname = s[i, 1];
                        break;
                    case "givenname":
                        c.firstname = s[i, 1];
                        break;
                    #endregion
                    #region Middle Name
                    case "middlename":
                        c.middlename = s[i, 1];
                        break;
                    case "middleinitial":
                        c.middlename = s[i, 1];
                        break;
                    #endregion
                    #region Last Name
                    case "lastname":
                        c.lastname = s[i, 1];
                        break;
                    case "surname":
                        c.lastname = s[i, 1];
                        break;
                    #endregion
                    #region Address 1
                    // All of these labels set the first street line; if a table has both address
                    // and street, the lower row's value is kept.
                    case "address":
                        c.address1_line1 = s[i, 1];
                        break;
                    case "street":
                        c.address1_line1 = s[i, 1];
                        break;
                    case "streetaddress":
                        c.address1_line1 = s[i, 1];
                        break;
                    case "mailingaddress":
                        c.address1_line1 = s[i, 1];
                        break;
                    case "address1":
                        c.address1_line1 = s[i, 1];
                        break;
                    case "street1":
                        c.address1_line1 = s[i, 1];
                        break;
                    case "streetaddress1":
                        c.address1_line1 = s[i, 1];
                        break;
                    case "mailingaddress1":
                        c.address1_line1 = s[i, 1];
                        break;
                    case "addressline1":
                        c.address1_line1 = s[i, 1];
                        break;
                    case "primaryaddress":
                        c.address1_line1 = s[i, 1];
                        break;
                    // The post office box is kept in its own field, separate from the street
                    // lines.
                    case "pobox":
                        c.address1_postofficebox = s[i, 1];
                        break;
                    case "postofficebox":
                        c.address1_postofficebox = s[i, 1];
                        break;
                    #endregion
                    #region Address 2
                    case "address2":
                        c.address1_line2 = s[i, 1];
                        break;
                    case "street2":
                        c.address1_line2 = s[i, 1];
                        break;
                    case "streetaddress2":
                        c.address1_line2 = s[i, 1];
                        break;
                    case "mailingaddress2":
                        c.address1_line2 = s[i, 1];
                        break;
                    case "addressline2":
                        c.address1_line2 = s[i, 1];
                        break;
                    #endregion
                    #region Address 3
                    case "address3":
                        c.address1_line3 = s[i, 1];
                        break;
                    case "street3":
                        c.address1_line3 = s[i, 1];
                        break;
                    case "streetaddress3":
                        c.address1_line3 = s[i, 1];
                        break;
                    case "mailingaddress3":
                        c.address1_line3 = s[i, 1];
                        break;
                    case "addressline3":
                        c.address1_line3 = s[i, 1];
                        break;
                    #endregion
                    #region City
                    case "city":
                        c.address1_city = s[i, 1];
                        break;
                    #endregion
                    #region County
                    case "county":
                        c.address1_county = s[i, 1];
                        break;
                    #endregion
                    #region Country
                    case "country":
                        c.address1_country = s[i, 1];
                        break;
                    #endregion
                    #region State
                    case "state":
                        c.address1_stateorprovince = s[i, 1];
                        break;
                    // The short form st is also treated as a state or province.
                    case "st":
                        c.address1_stateorprovince = s[i, 1];
                        break;
                    case "province":
                        c.address1_stateorprovince = s[i, 1];
                        break;
                    #endregion
                    #region Zip Code
                    case "zip":
                        c.address1_postalcode = s[i, 1];
                        break;
                    case "zipcode":
                        c.address1_postalcode = s[i, 1];
                        break;
                    case "postalcode":
                        c.address1_postalcode = s[i, 1];
                        break;
                    #endregion
                    #region Main Telephone
                    // These labels all feed the main telephone, while the home and evening labels
                    // below go to the second telephone.
                    case "dayphone":
                        c.telephone1 = s[i, 1];
                        break;
                    case "phone":
                        c.telephone1 = s[i, 1];
                        break;
                    case "phone1":
                        c.telephone1 = s[i, 1];
                        break;
                    case "phonenumber":
                        c.telephone1 = s[i, 1];
                        break;
                    case "telephone":
                        c.telephone1 = s[i, 1];
                        break;
                    case "telephonenumber":
                        c.telephone1 = s[i, 1];
                        break;
                    case "workphone":
                        c.telephone1 = s[i, 1];
                        break;
                    case "worknumber":
                        c.telephone1 = s[i, 1];
                        break;
                    #endregion
                    #region Telephone 2
                    case "phone2":
                        c.telephone2 = s[i, 1];
                        break;
                    case "eveningphone":
                        c.telephone2 = s[i, 1];
                        break;
                    case "eveningnumber":
                        c.telephone2 = s[i, 1];
                        break;
                    case "homephone":
                        c.telephone2 = s[i, 1];
                        break;
                    #endregion
                    #region Mobile
                    case "mobilephone":
                        c.mobilephone = s[i, 1];
                        break;
                    case "cellphone":
                        c.mobilephone = s[i, 1];
                        break;
                    case "cell":
                        c.mobilephone = s[i, 1];
                        break;
                    #endregion
                    #region Fax
                    case "fax":
                        c.fax = s[i, 1];
                        break;
                    #endregion
                    #region Email
                    // email and email1 both set the first address, so only email2 and email3 reach
                    // the other two fields.
                    case "email":
                        c.emailaddress1 = s[i, 1];
                        break;
                    case "email1":
                        c.emailaddress1 = s[i, 1];
                        break;
                    case "email2":
                        c.emailaddress2 = s[i, 1];
                        break;
                    case "email3":
                        c.emailaddress3 = s[i, 1];
                        break;
                    #endregion
                    #region Job Title
                    case "job":
                        c.jobtitle = s[i, 1];
                        break;
                    case "jobtitle":
                        c.jobtitle = s[i, 1];
                        break;
                    #endregion
                    #region Department
                    case "department":
                        c.department = s[i, 1];
                        break;
                    #endregion
                    #region Description
                    case "description":
                        c.description = s[i, 1];
                        break;
                    #endregion
                    #region Employee ID
                    case "employeeid":
                        c.employeeid = s[i, 1];
                        break;
                    #endregion
                    #region Manager Name
                    case "managername":
                        c.managername = s[i, 1];
                        break;
                    #endregion
                    #region Manager Phone
                    case "managerphone":
                        c.managerphone = s[i, 1];
                        break;
                    #endregion
                    #region Nickname
                    case "nickname":
                        c.nickname = s[i, 1];
                        break;
                    #endregion
                    #region Pager
                    case "pager":
                        c.pager = s[i, 1];
                        break;
                    #endregion
                    #region Primary Contact
                    // These labels set the address's primary contact name, not a separate linked
                    // contact.
                    case "primarycontact":
                        c.address1_primarycontactname = s[i, 1];
                        break;
                    case "primarycontactname":
                        c.address1_primarycontactname = s[i, 1];
                        break;
                    case "contactname":
                        c.address1_primarycontactname = s[i, 1];
                        break;
                    #endregion
                    #region UPS
                    case "ups":
                        c.address1_upszone = s[i, 1];
                        break;
                    case "upszone":
                        c.address1_upszone = s[i, 1];
                        break;
                    #endregion
                    #region Salutation
                    case "salutation":
                        c.salutation = s[i, 1];
                        break;
                    #endregion
                    #region Spouse's Name
                    case "spousesname":
                        c.spousesname = s[i, 1];
                        break;
                    case "spousename":
                        c.spousesname = s[i, 1];
                        break;
                    case "nameofspouse":
                        c.spousesname = s[i, 1];
                        break;
                    #endregion
                    #region Suffix
                    case "suffix":
                        c.suffix = s[i, 1];
                        break;
                    #endregion
                    #region Web Url
                    case "websiteurl":
                        c.websiteurl = s[i, 1];
                        break;
                    case "website":
                        c.websiteurl = s[i, 1];
                        break;
                    #endregion
                    #region Assistant
                    case "assistant":
                        c.assistantname = s[i, 1];
                        break;
                    case "assistantname":
                        c.assistantname = s[i, 1];
                        break;
                    #endregion
                    #region Assistant Phone
                    case "assistantphone":
                        c.assistantphone = s[i, 1];
                        break;
                    #endregion
                    #region Children's Names
                    case "children":
                        c.childrensnames = s[i, 1];
                        break;
                    case "childrensnames":
                        c.childrensnames = s[i, 1];
                        break;
                    #endregion
                    #region External User Id
                    case "externaluserid":
                        c.externaluseridentifier = s[i, 1];
                        break;
                    case "externaluseridentifier":
                        c.externaluseridentifier = s[i, 1];
                        break;
                    case "externalid":
                        c.externaluseridentifier = s[i, 1];
                        break;
                    #endregion
                    #region Ftp Url
                    case "ftp":
                        c.ftpsiteurl = s[i, 1];
                        break;
                    case "ftpsite":
                        c.ftpsiteurl = s[i, 1];
                        break;
                    case "ftpsiteurl":
                        c.ftpsiteurl = s[i, 1];
                        break;
                    #endregion
                    #region Government ID
                    case "governmentid":
                        c.governmentid = s[i, 1];
                        break;
                    case "gid":
                        c.governmentid = s[i, 1];
                        break;
                    #endregion
                    #region Notes
                    // A note row is held in the fields rather than put on the contact, because the
                    // annotation needs the record ID, which exists only after create or update.
                    case "note":
                        // A note row reaches here only with a non-empty value, because empty rows
                        // have a null label; if several note rows exist, the last one's text is
                        // used.
                        _AddNote = true;
                        _NoteText = s[i, 1];
                        break;
                    case "notes":
                        _AddNote = true;
                        _NoteText = s[i, 1];
                        break;
                    #endregion
                }
            }

            #endregion
            // Fields whose labels never appeared stay as they were on the passed contact.
            return c;
        }

        /// <summary>
        /// Account counterpart of PopulateContact: unmatched labels are ignored and later rows
        /// overwrite earlier ones. Note rows are not handled here, so accounts receive notes only
        /// when _AddNote was left set by another call.
        /// </summary>
        private account PopulateAccount(account c, string[,] s)
        {
            #region Populate the fields on the account

            // Same row count as in PopulateContact: total cells divided by 4.
            for (int i = 0; i < (s.Length / 4); i++)
            {

                // Some labels map differently than for contacts: name sets the account name here
                // but the first name there, and phone sets the address telephone here.
                switch (s[i, 0])
                {
                    #region Account Number
                    // The account number is copied as the cell text with no format check.
                    case "accountnumber":
                        c.accountnumber = s[i, 1];
                        break;
                    #endregion
                    #region City
                    case "city":
                        c.address1_city = s[i, 1];
                        break;
                    #endregion
                    #region Country
                    case "country":
                        c.address1_country = s[i, 1];
                        break;
                    #endregion
                    #region County
                    case "county":
                        c.address1_county = s[i, 1];
                        break;
                    #endregion
                    #region Address Fax
                    // fax1 goes to the address fax, while plain fax goes to the account's main fax
                    // field.
                    case "fax1":
                        c.address1_fax = s[i, 1];
                        break;
                    #endregion
                    #region Address Lines
                    // address and address1 both set the first line; headquarters, mainaddress,
                    // addressline1 and primaryaddress below also write it.
                    case "address":
                        c.address1_line1 = s[i, 1];
                        break;
                    case "address1":
                        c.address1_line1 = s[i, 1];
                        break;
                    case "address2":
                        c.address1_line2 = s[i, 1];
                        break;
                    case "address3":
                        c.address1_line3 = s[i, 1];
                        break;
                    case "headquarters":
                        c.address1_line1 = s[i, 1];
                        break;
                    case "mainaddress":
                        c.address1_line1 = s[i, 1];
                        break;
                    #endregion
                    #region Address Name
                    case "addressname":
                        c.address1_name = s[i, 1];
                        break;
                    #endregion
                    #region Zip Code
                    case "zip":
                        c.address1_postalcode = s[i, 1];
                        break;
                    case "zipcode":
                        c.address1_postalcode = s[i, 1];
                        break;
                    case "postalcode":
                        c.address1_postalcode = s[i, 1];
                        break;
                    // addressline1 and primaryaddress are further aliases for the first street
                    // line.
                    case "addressline1":
                        c.address1_line1 = s[i, 1];
                        break;
                    case "primaryaddress":
                        c.address1_line1 = s[i, 1];
                        break;
                    #endregion
                    #region PO Box
                    case "pobox":
                        c.address1_postofficebox = s[i, 1];
                        break;
                    case "postofficebox":
                        c.address1_postofficebox = s[i, 1];
                        break;
                    #endregion
                    #region Primary Contact
                    case "primarycontact":
                        c.address1_primarycontactname = s[i, 1];
                        break;
                    // A row labelled contact sets only the primary contact name text on the
                    // account, not a link to a contact record.
                    case "contact":
                        c.address1_primarycontactname = s[i, 1];
                        break;
                    #endregion
                    #region State/Province
                    case "state":
                        c.address1_stateorprovince = s[i, 1];
                        break;
                    case "province":
                        c.address1_stateorprovince = s[i, 1];
                        break;
                    #endregion
                    #region Phone
                    // Here phone means the address telephone; the account's main telephone is set
                    // only by mainphone.
                    case "phone":
                        c.address1_telephone1 = s[i, 1];
                        break;
                    case "telephone":
                        c.address1_telephone1 = s[i, 1];
                        break;
                    #endregion
                    #region UPS Zone
                    case "ups":
                        c.address1_upszone = s[i, 1];
                        break;
                    case "upszone":
                        c.address1_upszone = s[i, 1];
                        break;
                    #endregion
                    #region Description
                    case "description":
                        c.description = s[i, 1];
                        break;
                    case "accountdescription":
                        c.description = s[i, 1];
                        break;
                    #endregion
                    #region Email Address
                    case "email":
                        c.emailaddress1 = s[i, 1];
                        break;
                    case "mainemail":
                        c.emailaddress1 = s[i, 1];
                        break;
                    #endregion
                    #region Fax
                    case "fax":
                        c.fax = s[i, 1];
                        break;
                    #endregion
                    #region Ftp URL
                    case "ftpsite":
                        c.ftpsiteurl = s[i, 1];
                        break;
                    case "ftp":
                        c.ftpsiteurl = s[i, 1];
                        break;
                    #endregion
                    #region Name/Account Name
                    // accountname, name and account all set the account's name; if several appear,
                    // the last row wins.
                    case "accountname":
                        c.name = s[i, 1];
                        break;
                    case "name":
                        c.name = s[i, 1];
                        break;
                    case "account":
                        c.name = s[i, 1];
                        break;
                    #endregion
                    #region SIC Code
                    // The SIC code is stored as the raw cell text.
                    case "sic":
                        c.sic = s[i, 1];
                        break;
                    #endregion
                    #region Ticker Symbol
                    // All ticker-style labels fill the tickersymbol field.
                    case "stockticker":
                        c.tickersymbol = s[i, 1];
                        break;
                    case "stock":
                        c.tickersymbol = s[i, 1];
                        break;
                    case "ticker":
                        c.tickersymbol = s[i, 1];
                        break;
                    case "tickersymbol":
                        c.tickersymbol = s[i, 1];
                        break;
                    case "stocksymbol":
                        c.tickersymbol = s[i, 1];
                        break;
                    #endregion
                    #region Telephone 1
                    // mainphone is the one label that fills the account's main telephone field.
                    case "mainphone":
                        c.telephone1 = s[i, 1];
                        break;
                    #endregion
                    #region Website URL
                    // All of these web-related labels set the same website field.
                    case "web":
                        c.websiteurl = s[i, 1];
                        break;
                    case "website":
                        c.websiteurl = s[i, 1];
                        break;
                    case "webpage":
                        c.websiteurl = s[i, 1];
                        break;
                    case "url":
                        c.websiteurl = s[i, 1];
                        break;
                    case "websiteurl":
                        c.websiteurl = s[i, 1];
                        break;
                    case "internet":
                        c.websiteurl = s[i, 1];
                        break;
                    case "internetsite":
                        c.websiteurl = s[i, 1];
                        break;
                    case "interneturl":
                        c.websiteurl = s[i, 1];
                        break;
                    #endregion
                }
            }

            #endregion

            // Fields not named in the table keep whatever values the passed account already had.
            return c;
        }

        #endregion
        /// <summary>
        /// Creates a note on the CRM record at the given list index, uploads the file as its
        /// attachment, and then deletes the local file. The file is deleted only if every step
        /// before succeeds, because any exception skips the deletion.
        /// </summary>
        public void UploadAttachment(int index, UpdateCRM.entityType eType, string filePath, string annotation, string callingAppName)
        {
            // The same kind of service as AddNoteToEntity gets, used here for the upload request.
            CrmService service = _Crm.GetCrmService();

            Guid regardingObjectId;
            // Only account is handled explicitly; every other value of eType is treated as a
            // contact.
            switch (eType)
            {
                case entityType.account:
                    // index addresses the entity list held by GetDataFromCrm; the returned ID
                    // string must parse as a GUID.
                    regardingObjectId = new Guid(_Crm.GetEntityData(index, GetDataFromCrm.entityType.account, GetDataFromCrm.entityData.accountid, callingAppName));
                    break;
                default:
                    // Contacts are looked up by index in the contact list, with the contactid
                    // field parsed as the GUID.
                    regardingObjectId = new Guid(_Crm.GetEntityData(index, GetDataFromCrm.entityType.contact, GetDataFromCrm.entityData.contactid, callingAppName));
                    break;
            }
            //get the filename
            // Keeps the text after the last backslash; for C:\temp\mail.msg the name is mail.msg.
            // A path with forward slashes only is kept whole.
            string[] splitArray = filePath.Split('\\');
            // The last element of the split is the name; a path ending in a backslash would give
            // an empty name.
            string fileName = splitArray[splitArray.Length - 1];

            // The annotation must exist before the upload request, which refers to it by ID.
            Guid annotationId = AddNoteToEntity(regardingObjectId, eType, annotation);

            // The file content travels as a base64 string because the upload request takes its
            // data as text.
            string base64blockstring = String.Empty;
            // FileMode.Open throws if the file is missing; the annotation has already been created
            // by then, so it stays without an attachment.
            using (FileStream fs = new FileStream(filePath, FileMode.Open))
            {
                // The buffer is sized to the whole file so it can be encoded in one step.
                byte[] filebytes = new byte[fs.Length];
                // A single Read call with a size cast to int limits this to files under 2 GB and
                // assumes the stream returns all bytes in one read.
                fs.Read(filebytes, 0, (int)fs.Length);
                // Base64 makes the payload about four thirds of the file size; for example, a
                // 3000-byte file becomes 4000 characters.
                base64blockstring = Convert.ToBase64String(filebytes);
            }

            //Upload actual file through uploadfromdata annotation request
            UploadFromBase64DataAnnotationRequest upldReq = new UploadFromBase64DataAnnotationRequest();
            // Ties the upload to the annotation just created for the regarding record.
            upldReq.AnnotationId = annotationId;
            upldReq.FileName = fileName;
            // Every upload is labelled message/rfc822 whatever the file's actual type.
            upldReq.MimeType = "message/rfc822";
            upldReq.Base64Data = base64blockstring;

            // If Execute throws, the success message and the file deletion below are both skipped.
            service.Execute(upldReq);
            // The message is shown before the delete, so a failure in File.Delete comes after the
            // user has been told the upload succeeded.
            _Utils.ShowMessage("Notes successfully uploaded!", MessageBoxIcon.Information, callingAppName);
            // The upload has already succeeded here, so the local copy is removed; callers must
            // not expect the file afterwards.
            if (File.Exists(filePath))
            {
                // Deletes the local file now that its content is stored on the CRM annotation.
                File.Delete(filePath);
            }
        }
    }
}
