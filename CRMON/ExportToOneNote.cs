/*
 * Copies a CRM contact or account into a OneNote page as a two-column table, and opens CRM
 * attachments in OneNote. SendEntityToOneNote picks the target page, fetches the record with all
 * columns, turns each fixed row label into a value through GetContactData or GetAccountData, wraps
 * non-empty pairs with AssembleRow, and writes the page in one UpdatePageContent call.
 * OpenAttachmentInOneNote waits for a file and opens it either as a .one section or by unpacking
 * it as a package. CRM access goes through a GetDataFromCrm instance held in a field.
 */
using System;
using System.Xml;

namespace CRMON
{
    public class ExportToOneNote
    {
        /// <summary>
        /// Local to this class; it is a distinct type from GetDataFromCrm.entityType even though
        /// the member names match.
        /// </summary>
        public enum entityType
        {
            contact,
			account
	    }

        /// <summary>
        /// Supplies the CRM service and the note lookup used for the Notes rows.
        /// </summary>
        GetDataFromCrm _crm = new GetDataFromCrm();
        /// <summary>
        /// Supplies the active OneNote object ids, the message box helper and the label
        /// normalisation used by the field lookups.
        /// </summary>
        Utilities _Utils = new Utilities();

        /// <summary>
        /// An error while creating the new account page is shown and ends the export before CRM is
        /// called. Errors from Retrieve are not caught here and reach the caller. callingAppName is
        /// only passed through to the message and lookup helpers.
        /// </summary>
        public  void SendEntityToOneNote(Guid entityID, entityType eType, string callingAppName)
        {
            crmON.crmsvc_welsatia.CrmService service = _crm.GetCrmService();
            Microsoft.Office.Interop.OneNote.Application oApp = new Microsoft.Office.Interop.OneNote.Application();

            string pageID = string.Empty;
            string sectionID = string.Empty;

            // Accounts get a fresh page so the title built below can be set on it; a contact is
            // written into whatever page is currently active.
            if (eType == entityType.account)
            {

                sectionID = _Utils.GetActiveObjectID(Utilities.objectType.Section, callingAppName);

                try
                {
                    // The new page id comes back through pageID and is placed in the page XML
                    // later, so this step must succeed before the table is built.
                    oApp.CreateNewPage(sectionID, out pageID, Microsoft.Office.Interop.OneNote.NewPageStyle.npsBlankPageWithTitle);
                    oApp.NavigateTo(pageID, "", false);
                }
                catch (Exception inner)
                {
                    _Utils.ShowMessage(inner.Message, System.Windows.Forms.MessageBoxIcon.Error, callingAppName);
                    return;
                }

            }
            else
            {
                pageID = _Utils.GetActiveObjectID(Utilities.objectType.Page, callingAppName);
            }
            

            /*
             * Call CRM to retreive the passed entity id
             */
            service.Credentials = System.Net.CredentialCache.DefaultCredentials;

            /*
             * Build data table to be inserted in to new OneNote page
             */
            crmON.crmsvc_welsatia.contact co = null;
            crmON.crmsvc_welsatia.account ac = null ;

            string[] rowData = null ;

            string Anchor = "";                        
            string pageTitle = "";  
 
            // Only the record object matching eType is filled in, and the row loop uses the same
            // test to choose which one to read.
            switch (eType)
            {
                case entityType.contact:
                     co = (crmON.crmsvc_welsatia.contact)service.Retrieve(crmON.crmsvc_welsatia.EntityName.contact.ToString(), entityID, new crmON.crmsvc_welsatia.AllColumns());                    
                    // Anchor is the record id in braces and upper case; it goes into every row as
                    // crmID metadata so each row can be tied back to the record.
                    Anchor = "{" + co.contactid.Value.ToString().ToUpper() + "}";
                    // The order of these labels is the order of the table rows; each label needs a
                    // matching case in GetContactData, otherwise its value is empty and the row is
                    // skipped.
                    rowData = new string[] { "First Name", "Last Name", "Day phone", "Home Phone", "Cell", "Address", "Address 2", "City", "State", "Zip Code", "E-mail", "Fax", "Notes" };
                    break;                    

                case entityType.account:                    
                    ac = (crmON.crmsvc_welsatia.account)service.Retrieve(crmON.crmsvc_welsatia.EntityName.account.ToString(), entityID, new crmON.crmsvc_welsatia.AllColumns());
                    Anchor = "{" + ac.accountid.Value.ToString().ToUpper() + "}";
                    // Account rows, in table order; Account Name also supplies the page title.
                    rowData = new string[] { "Account Name", "Account number", "Address", "Address 2", "City", "State", "Zip Code", "Fax", "Phone", "Web Site", "Primary Contact", "Notes"}; 
                    break;
            }

            

            string pageContent = "";
            string fieldVal = "";
            string anchorRow = "";
    
             for (int currentRow = 0; currentRow < rowData.Length; currentRow++)
             {
                                     
                 if (eType == entityType.contact) 
                {
                    fieldVal = GetContactData(co, rowData[currentRow], service, callingAppName);
                }
                else
                {
                    fieldVal = GetAccountData(ac, rowData[currentRow], service, callingAppName);
                    // The title comes straight from ac.name and is escaped, so names containing &
                    // or < still form valid XML; contact pages get no title element.
                    if (rowData[currentRow].ToLower() == "account name")
                    {
                        pageTitle = "<one:Title><one:OE><one:T>" + System.Security.SecurityElement.Escape(ac.name) + "</one:T></one:OE></one:Title>";
                    }
                }                 
           
                // Rows whose value is null or empty are left out entirely, so a contact with no
                // fax gives no Fax row.
                if (fieldVal != "" && fieldVal != null)
                {
                    anchorRow += AssembleRow(rowData[currentRow], fieldVal, Anchor);
                }

            } //End For

           // The page element carries the target pageID so UpdatePageContent writes into that
           // page; the rows go between this opening and newPageEnd.
           string newPage = "<?xml version=\"1.0\"?>"
                + "<one:Page xmlns:one=\"http://schemas.microsoft.com/office/onenote/2007/onenote\" ID=\"" + pageID + "\">"
                + pageTitle
                + " <one:Outline>"
               + "  <one:OEChildren>   "
               + "   <one:OE>    <one:Table bordersVisible=\"true\">";
                      
                 
                string newPageEnd = "    </one:Table>   </one:OE>" 
                + "  </one:OEChildren>" 
               + " </one:Outline></one:Page>";

                string tblReslt = newPage + anchorRow + newPageEnd;
                          
            // A failure here is only shown as a message, and the method returns normally either
            // way.
            try 
            {
                // Update the page content in OneNote
                oApp.UpdatePageContent(tblReslt, DateTime.MinValue); 
            }catch(Exception inner){
                 _Utils.ShowMessage(inner.Message, System.Windows.Forms.MessageBoxIcon.Error, callingAppName);
             }

        }//End Send to one note

        /// <summary>
        /// Build each row in the table that is inserted in to OneNote
        /// </summary>
        /// <param name="strFieldName">Header name of the field</param>
        /// <param name="strContent">The content to be inserted in the cell</param>
        /// <param name="strContactID">ID of a row thet will be needed to update crm</param>
        /// <returns></returns>
        private string AssembleRow(string strFieldName, string strContent, string strContactID)
        {
            // Only the value is XML-escaped (for example "A & B" becomes "A &amp; B"); the label
            // is inserted as given, so labels must not contain XML special characters.
            string strRow = "     <one:Row>" +
            "      <one:Cell>" +
            "       <one:OEChildren>" +
            "        <one:OE>" +
            "         <one:T>" + strFieldName + ":</one:T>" +
            "        </one:OE>" +
            "       </one:OEChildren>" +
           "      </one:Cell>" +
            "      <one:Cell>" +
            "       <one:OEChildren>" +
            "        <one:OE>" +
            "         <one:Meta name=\"crmID\" content=\"" + strContactID + "\" />" +
            "         <one:T>" + System.Security.SecurityElement.Escape(strContent) + "</one:T>" +
            "        </one:OE>" +
            "       </one:OEChildren>" +
            "      </one:Cell>" +
            "     </one:Row>";

            return strRow;

        }//End AssembleRow

        /// <summary>
        /// An empty fileName does nothing; otherwise the file may still be arriving and is waited
        /// for below.
        /// </summary>
        public void OpenAttachmentInOneNote(string fileName, string oneNoteHierarchyID, string callingAppName)
        {
         
            Microsoft.Office.Interop.OneNote.Application oApp = new Microsoft.Office.Interop.OneNote.Application();
            string oneNoteID;

            string fileExtension = "";

            // The extension is the text after the last dot, compared case-sensitively: "notes.one"
            // gives "one", while "Notes.ONE" goes to the package branch.
            string[] strArry = fileName.Split('.');
            
            fileExtension = strArry[strArry.Length - 1];

            if (fileName != "")
            {
                // Polls once a second for up to ten tries, about ten seconds, and leaves the loop
                // as soon as the file exists.
                for (int i = 0; i < 10; i++)
                {
                    if (System.IO.File.Exists(fileName))
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                if (System.IO.File.Exists(fileName))
                {
                    if (fileExtension == "one")
                    {
                        oApp.OpenHierarchy(fileName, null, out oneNoteID, Microsoft.Office.Interop.OneNote.CreateFileType.cftNone);
                        oApp.NavigateTo(oneNoteID, null, false);

                    }
                    else
                    {
                        // Any other extension is treated as a package: it is unpacked into a fixed
                        // folder under the default notebook folder, and the file that OpenPackage
                        // reports is opened as a hierarchy.
                        string path;
                        oApp.GetSpecialLocation(Microsoft.Office.Interop.OneNote.SpecialLocation.slDefaultNotebookFolder, out path);

                        string newNotebookTempName = "_CRM_Notebook";
                        string newNotebookFolderTempLocation = path + "\\" + newNotebookTempName;
                        // CreateDirectory does nothing when the folder already exists, so repeated
                        // opens reuse the same folder.
                        System.IO.Directory.CreateDirectory(newNotebookFolderTempLocation);

                        string zonefile;

                        oApp.OpenPackage(fileName, newNotebookFolderTempLocation, out zonefile);
                        oApp.OpenHierarchy(zonefile, null, out oneNoteID, Microsoft.Office.Interop.OneNote.CreateFileType.cftNone);
                        // The notebook check and a one-second pause both come before navigation to
                        // the newly opened notebook.
                        EnsureSync(newNotebookTempName);
                        System.Threading.Thread.Sleep(1000);

                        oApp.NavigateTo(oneNoteID, null, false);

                    }                    
                }
                else
                {
                    _Utils.ShowMessage("Unable to load " + fileName + " into OneNote!",  System.Windows.Forms.MessageBoxIcon.Warning, callingAppName);
                }
            }
      }

        /// <summary>
        /// Reports whether any top-level notebook in the hierarchy has a name attribute exactly
        /// equal to folderName.
        /// </summary>
        bool EnsureSync(string folderName)
        {
            Microsoft.Office.Interop.OneNote.Application oApp = new Microsoft.Office.Interop.OneNote.Application();

            string hier;
            oApp.GetHierarchy(null, Microsoft.Office.Interop.OneNote.HierarchyScope.hsNotebooks, out hier);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(hier);
            XmlElement root = doc.DocumentElement;
            // The first child of the root is tested here, and the loop continues with the siblings
            // that follow it.
            XmlElement notebook = (XmlElement)(root.FirstChild);
            string name = notebook.GetAttribute("name");

            if (name == folderName)
            {
                return true;
            }
            else
            {
                // Steps sibling by sibling; reaching the end without a match falls through to
                // false.
                while (notebook != null)
                {
                    notebook = (XmlElement)(notebook.NextSibling);
                    if (notebook == null)
                    {
                        break;
                    }
                    name = notebook.GetAttribute("name");
                    if (name == folderName)
                    {
                        return true;
                    }
                }

            }

            return false;
        }


        /// <summary>
        /// Maps a table label to a contact field. The case labels are the row labels lower-cased
        /// with spaces and hyphens dropped (Day phone to dayphone, E-mail to email); an unmatched
        /// label returns "" and its row is skipped.
        /// </summary>
        private string GetContactData(crmON.crmsvc_welsatia.contact cntct, string fieldName, crmON.crmsvc_welsatia.CrmService service, string callingAppName)
        {
            string strRtn = "";


            switch (_Utils.RemoveNonTextChars(fieldName).ToLower())
            {
                case "firstname":
                    strRtn = cntct.firstname;
                    break;

                case "lastname":
                    strRtn = cntct.lastname;
                    break;

                case "address":
                    strRtn = cntct.address1_line1;
                    break;

                case "address2":
                    strRtn = cntct.address1_line2;
                    break;

                case "city":
                    strRtn = cntct.address1_city;
                    break;

                case "state":
                    strRtn = cntct.address1_stateorprovince;
                    break;

                case "zipcode":
                    strRtn = cntct.address1_postalcode;
                    break;

                case "dayphone":
                    strRtn = cntct.telephone1;
                    break;

                case "email":
                    strRtn = cntct.emailaddress1;
                    break;

                case "cell":
                    strRtn = cntct.mobilephone;
                    break;

                case "fax":
                    strRtn = cntct.fax;
                    break;

                case "homephone":
                    strRtn = cntct.telephone2;
                    break;                
                
                case "phone":
                    strRtn = cntct.telephone1;
                    break;                
                

                // Notes come from the annotation GetOneNoteAnnotation picks, which costs another
                // CRM query for each call; a null result leaves the cell empty, so the row is
                // dropped.
                case "notes":
                    crmON.crmsvc_welsatia.annotation note = _crm.GetOneNoteAnnotation(service, cntct.contactid.Value, callingAppName) ;
                    if (note != null)
                    {                        
                        strRtn = note.notetext;
                    }
                    break;

                default:
                    strRtn = "";
                    break;
            }

            return strRtn;
        }     

        /// <summary>
        /// Same mapping scheme as GetContactData, applied to the account labels; Web Site maps to
        /// websiteurl and Primary Contact to the lookup's display name.
        /// </summary>
        private string GetAccountData(crmON.crmsvc_welsatia.account acct, string fieldName, crmON.crmsvc_welsatia.CrmService service, string callingAppName)
        {
            string strRtn = "";


            switch (_Utils.RemoveNonTextChars(fieldName).ToLower())
            {
                 case "accountname":
                    strRtn = acct.name;
                break;

                case "accountnumber":
                     strRtn = acct.accountnumber;
                break;

                case "address":
                    strRtn = acct.address1_line1;
                    break;

                case "address2":
                    strRtn = acct.address1_line2;
                    break;

                case "city":
                    strRtn = acct.address1_city;
                    break;

                case "state":
                    strRtn = acct.address1_stateorprovince;
                    break;

                case "zipcode":
                    strRtn = acct.address1_postalcode;
                    break;

                case "fax":
                    strRtn = acct.fax;
                    break;

                case "phone":
                    strRtn = acct.telephone1;
                    break;

                case "website":
                    strRtn = acct.websiteurl;
                    break;

                // The primary contact is a lookup that may be unset; when it is null the value
                // stays empty and the row is dropped.
                case "primarycontact":
                    if (acct.primarycontactid != null)
                    {
                        strRtn = acct.primarycontactid.name;
                    }
                    break;
               

                case "notes":
                    crmON.crmsvc_welsatia.annotation note = _crm.GetOneNoteAnnotation(service, acct.accountid.Value, callingAppName) ;
                    if (note != null)
                    {                   
                        strRtn = note.notetext;
                    }
                    break;

                default:
                    strRtn = "";
                    break;
            }

            return strRtn;
        }

        
    } //End Export Class
}
