/*
 * Reads CRM records for the OneNote export and attachment features. GetCrmService finds the
 * service root URL, either from the product's own registry key, by copying it from the CRM
 * client's settings, or by asking the user, and returns a service that uses the current Windows
 * credentials. GetEntities runs an all-columns query for a record type, and GetEntityData reads
 * one property from the record at a given index of that result. GetAttachmentFromEntity uses such
 * an id to find a OneNote annotation through GetOneNoteAnnotation and downloads its file into a
 * notebook folder.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace CRMON
{
    public class GetDataFromCrm
    {
        Utilities _Utils = new Utilities();
        /// <summary>
        /// Set by GetCrmService to a service root ending in "/2006/"; the service URL is this value
        /// plus CrmService.asmx.
        /// </summary>
        public string _CrmWebServiceRootUrl = "";
        /// <summary>
        /// Also the name of the subkey under HKEY_CURRENT_USER\Software that holds this program's
        /// own copy of the platform root.
        /// </summary>
        public string _ProductName = "CRM2OneNote";

        /// <summary>
        /// Registry path of the CRM client settings, read under HKEY_CURRENT_USER.
        /// </summary>
        private string _CrmRegKey = "Software\\Microsoft\\MSCRMClient";
        private string platformRootValue = "PlatformRoot";
        
        /// <summary>
        /// Member names are compared as text with CRM property names, so each must match a property
        /// name exactly.
        /// </summary>
        public enum entityData
        {
            contactid,
			accountid,
			name,
			firstname,
			lastname,
			fullname,
			telephone1,
			address1_telephone1,
			address1_line1,
			address1_line2,
			city,
			state,
			country,
			address1_composite,
			emailaddress1
        }

        /// <summary>
        /// Member names double as CRM entity names in queries and as the prefix of their id
        /// property, for example account gives accountid.
        /// </summary>
        public enum entityType
        {
            contact,
			account
        }

        /// <summary>
        /// Queries every record of eType again on each call and returns one property of the record
        /// at index as text; the index must match the order of that query's results. Returns ""
        /// when the record has no property of that name.
        /// </summary>
        public string GetEntityData(int index, entityType eType, entityData eRequestedData, string callingAppName)
        {
            string entityVal = "";

            crmON.crmsvc_welsatia.BusinessEntity[] _DynamicEntities = GetEntities(eType, callingAppName) ;

            crmON.crmsvc_welsatia.DynamicEntity dynamicEntity = (crmON.crmsvc_welsatia.DynamicEntity)_DynamicEntities[index];

            for (int i = 0; i < dynamicEntity.Properties.Length; i++)
            {

                crmON.crmsvc_welsatia.Property p = dynamicEntity.Properties[i];
                
                if (eRequestedData.ToString() == p.Name)
                {
                    // The id property is a key property and is rendered as "{GUID}" in upper case,
                    // the form callers pass to new Guid; any other matched property is read as a
                    // string property.
                    if (eRequestedData.ToString() == eType.ToString() + "id")
                    {
                        entityVal = "{" + ((crmON.crmsvc_welsatia.KeyProperty)p).Value.Value.ToString().ToUpper() + "}";
                        break;
                    }
                    else
                    {
                        entityVal = ((crmON.crmsvc_welsatia.StringProperty)p).Value;
                        break;
                    }
                }//End if

            }//End for

            return entityVal;
        }

        public crmON.crmsvc_welsatia.BusinessEntity[] GetEntities(entityType eType, string callingAppName)
        {
            // A separate instance supplies the service, so the URL it resolves is stored on that
            // instance rather than on this one.
            GetDataFromCrm _crm = new GetDataFromCrm();
            crmON.crmsvc_welsatia.CrmService service = _crm.GetCrmService();
            // Build the query to retrieve all entities of the requested type

            crmON.crmsvc_welsatia.QueryExpression query = new crmON.crmsvc_welsatia.QueryExpression();

            service.Credentials = System.Net.CredentialCache.DefaultCredentials;

            // The enum name is used as the CRM entity name, for example account.
            query.EntityName = eType.ToString();
            query.ColumnSet = new crmON.crmsvc_welsatia.AllColumns();

            crmON.crmsvc_welsatia.RetrieveMultipleRequest efReq = new crmON.crmsvc_welsatia.RetrieveMultipleRequest();
            // Results come back as DynamicEntity objects with a Properties array, which is what
            // GetEntityData and the account list dialog cast to.
            efReq.ReturnDynamicEntities = true;
            efReq.Query = query;

            crmON.crmsvc_welsatia.BusinessEntity[] _DynamicEntities = null;

            try
            {
                crmON.crmsvc_welsatia.RetrieveMultipleResponse response = (crmON.crmsvc_welsatia.RetrieveMultipleResponse)service.Execute(efReq);

                 _DynamicEntities = response.BusinessEntityCollection.BusinessEntities;
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // On a SOAP fault the detail text is shown and null is returned.
                _Utils.ShowMessage(ex.Detail.InnerText, MessageBoxIcon.Error, callingAppName);                
            }
            return _DynamicEntities;
        }

        /// <summary>
        /// Resolves the service root on every call. The product's own registry key wins; if it is
        /// missing it is created from the CRM client's PlatformRoot; if neither exists the user is
        /// prompted. With a platform root of X, the service URL becomes X/2006/CrmService.asmx.
        /// </summary>
        public crmON.crmsvc_welsatia.CrmService GetCrmService()
        {
            // read the CRM client's registry settings
            Microsoft.Win32.RegistryKey develCrmClientKey =
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey(this._CrmRegKey);

            // check to see if we've setup our own registry entry
            Microsoft.Win32.RegistryKey currentUserCrmClientKey =
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\" + this._ProductName);

            // if not, create one using the CRM client settings
            if (currentUserCrmClientKey == null && develCrmClientKey != null)
            {
                // Copies the client's PlatformRoot into the product key so later calls find it
                // there, then reopens the key read-only for the read below.
                Microsoft.Win32.RegistryKey key =
                    Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\" + this._ProductName);
                key.SetValue("PlatformRoot", develCrmClientKey.GetValue(this.platformRootValue));
                key.Close();
                currentUserCrmClientKey =
                    Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\" + this._ProductName);
            }

            // The client key is needed only for that copy.
            if (develCrmClientKey != null)
                develCrmClientKey.Close();

            // If our own configuration is present, then use it.
            if (currentUserCrmClientKey != null)
            {
                // Expects a PlatformRoot value in the product key; the value is read once and the
                // key is then closed.
                string platformRoot = currentUserCrmClientKey.GetValue(this.platformRootValue).ToString();
                this._CrmWebServiceRootUrl = string.Format("{0}/2006/", platformRoot);
                currentUserCrmClientKey.Close();
            }
            else
            {
                // Otherwise, we'll ask the user for the service url
                crmON.GetServiceUrl getServiceUrl = new crmON.GetServiceUrl(this);
                // The dialog receives this instance, and the loop below ends only once
                // _CrmWebServiceRootUrl on it is non-empty.
                getServiceUrl.ShowDialog();
                // if the user cancels out of the form, we'll keep re-showing the dialog
                // until they select and update the values
                while ((this._CrmWebServiceRootUrl == ""))
                {
                    getServiceUrl.ShowDialog();
                }
            }

            crmON.crmsvc_welsatia.CrmService service = new crmON.crmsvc_welsatia.CrmService();
            service.Credentials = System.Net.CredentialCache.DefaultCredentials;
            service.Url = this._CrmWebServiceRootUrl + "CrmService.asmx";
            return service;
        }

        /// <summary>
        /// Downloads the OneNote attachment of the record at index in the full record list and
        /// returns its local path, or "" when no annotation with a file name is found.
        /// </summary>
        public string GetAttachmentFromEntity(int index, entityType eType, string callingAppName)
        {

            string rsltFilePath = "";
            // Sent as the AttachmentType query value of the download request.
            string attachmentTypeCode = "5";
            string downloadPath = "";
            crmON.crmsvc_welsatia.CrmService service = GetCrmService();
            Microsoft.Office.Interop.OneNote.Application oApp = new Microsoft.Office.Interop.OneNote.Application();

            string fileExtension = "";

            string[] uriArry1 = service.Url.Split('/');
            string fileDownloadURL = "http://" + uriArry1[2] + "/Activities/Attachment/Download.aspx";

            service.Credentials = System.Net.CredentialCache.DefaultCredentials;
            //create the column set that will be associated with this version of the entity
            //we need to only load the columns we need
            crmON.crmsvc_welsatia.ColumnSet columns = new crmON.crmsvc_welsatia.ColumnSet();
            // Names the id column, for example contactid; only the contact retrieve below uses
            // this narrower column set.
            columns.Attributes = new string[] { eType + "id" };

            Guid g = Guid.Empty;

            switch (eType)
            {
                case entityType.account:
                    try
                    {
                        // Retrieve the Entity.
                        g = new Guid(GetEntityData(index, entityType.account, entityData.accountid, callingAppName));
                        // g is assigned before Retrieve runs, so a SOAP fault here still leaves
                        // the record id in place for the annotation lookup.
                        service.Retrieve(crmON.crmsvc_welsatia.EntityName.account.ToString(), g, new crmON.crmsvc_welsatia.AllColumns());
                    }
                    catch (System.Web.Services.Protocols.SoapException ex)
                    {
                        _Utils.ShowMessage(ex.Detail.InnerText, MessageBoxIcon.Error, callingAppName);                        
                    }
                    break;

                // Any type other than account is handled as a contact.
                default:
                    try
                    {
                        g = new Guid(GetEntityData(index, entityType.contact, entityData.contactid, callingAppName));
                        service.Retrieve(crmON.crmsvc_welsatia.EntityName.contact.ToString(), g, columns);
                    }
                    catch (System.Web.Services.Protocols.SoapException ex)
                    {
                        _Utils.ShowMessage(ex.Detail.InnerText, MessageBoxIcon.Error, callingAppName);
                        
                    }
                    break;

            }//End switch

           
            //send a simple WhoAmI call, this should force the cookies to refresh
        
            crmON.crmsvc_welsatia.WhoAmIRequest who = new crmON.crmsvc_welsatia.WhoAmIRequest();

           service.Execute(who); 

            //return the one note annotation if it has a filename.
            crmON.crmsvc_welsatia.annotation baseAnnote = GetOneNoteAnnotation(service, g, callingAppName);
 
            //used for downloding
            string attachmentId;
            
            //used for placing in default OneNote notebook
            string sDefaultLoc;
            string hierarchy;


            // Nothing is downloaded unless the chosen annotation has a file name; in that case the
            // result stays "".
            if (baseAnnote != null && baseAnnote.filename != null)
            {
                oApp.GetHierarchy("", Microsoft.Office.Interop.OneNote.HierarchyScope.hsSections, out hierarchy);

                // Get the defaults saved location.                               
                oApp.GetSpecialLocation(Microsoft.Office.Interop.OneNote.SpecialLocation.slDefaultNotebookFolder, out sDefaultLoc);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(hierarchy);

                // Create a namespace manager and add the namespace.
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2007/onenote");

                // Grab the path of the notebook. This could be different than the default location.                
                XmlElement root = (XmlElement)doc.SelectSingleNode("//one:Notebook[@isCurrentlyViewed=\"true\"]", nsmgr);

                // Needs a notebook marked isCurrentlyViewed in the section hierarchy; its path
                // attribute is the folder of that open notebook.
                string curNotebook = root.GetAttribute("path");
     
                string[] strArry = baseAnnote.filename.Split('.');
                fileExtension = strArry[strArry.Length - 1];

                // Files ending in .one go straight into the current notebook's folder; anything
                // else, such as a package, goes to a _Crm_Notes folder under the default notebook
                // location.
                if (fileExtension == "one")
                {
                    downloadPath = curNotebook;                                       
                }
                else
                {
                    downloadPath = sDefaultLoc + "\\_Crm_Notes";
                }

                System.IO.Directory.CreateDirectory(downloadPath);
                rsltFilePath = downloadPath + "\\" + System.IO.Path.GetFileName(baseAnnote.filename);

                // An earlier copy with the same name is removed first, so the download replaces
                // it.
                if (System.IO.File.Exists(rsltFilePath))
                {
                    System.IO.File.Delete(rsltFilePath);
                }


                attachmentId = baseAnnote.annotationid.Value.ToString();
                System.Net.WebClient webClient = new System.Net.WebClient();
                webClient.Credentials = System.Net.CredentialCache.DefaultCredentials;
                // The query names the annotation by its id, and the request uses the current
                // Windows credentials, as the service does.
                string completeUri = fileDownloadURL + "?AttachmentType=" + attachmentTypeCode + "&AttachmentId=" + attachmentId;

                webClient.DownloadFile(completeUri, rsltFilePath);
            }

            return rsltFilePath;

        }//End GetAttachmentFromEntity


        /// <summary>
        /// Annotations are matched on objectid equal to entityID. The method returns the last one
        /// in the query result whose file name ends in .one or .onepkg, scanning from the end. A
        /// SOAP fault is shown as a warning and gives null.
        /// </summary>
        public crmON.crmsvc_welsatia.annotation GetOneNoteAnnotation(crmON.crmsvc_welsatia.CrmService service, Guid entityID, string callingAppName)
        {
            //Placeholder for the file name
            string fileName;
            string fileExtension = "";

            service.Credentials = System.Net.CredentialCache.DefaultCredentials;

            //attempt to scan the CRM for annotations associated with this entity.
            crmON.crmsvc_welsatia.QueryByAttribute regardingAnnotation = new crmON.crmsvc_welsatia.QueryByAttribute
            {
                Attributes = new string[] { "objectid" },
                ColumnSet = new crmON.crmsvc_welsatia.AllColumns(),
                EntityName = "annotation",
                Values = new object[] { entityID }

            };

            crmON.crmsvc_welsatia.BusinessEntityCollection results = null;

            try
            {
                results = service.RetrieveMultiple(regardingAnnotation);
            }
            catch (System.Web.Services.Protocols.SoapException  ex)
            {
                _Utils.ShowMessage(ex.Detail.InnerText, MessageBoxIcon.Warning, callingAppName);                
            }

            if (results == null)
            {
                return null;
            }

            int totalRecordCount = results.BusinessEntities.Length;

            crmON.crmsvc_welsatia.annotation note = null;

            if (totalRecordCount > 0)
            {
                // Counts down from the last index; the loop test i < totalRecordCount always
                // holds, so the explicit i < 0 check is what ends the scan after index 0.
                for (int i = totalRecordCount - 1; i < totalRecordCount; i--)
                {

                    if (i < 0)
                    {
                        break;
                    }


                    note = (crmON.crmsvc_welsatia.annotation)results.BusinessEntities[i];

                    fileName = note.filename;
                    
                    
                    // An annotation without a file name is not cleared. If no match is found, the
                    // result is the index-0 annotation when that one has no file name, and null
                    // otherwise.
                    if (fileName != null)
                    {
                        string[] strArry = fileName.Split('.');
                        fileExtension = strArry[strArry.Length - 1];
                        // The extension comparison is exact and case-sensitive: "a.onepkg"
                        // matches, but "a.ONE" does not.
                        if (fileExtension == "one" || fileExtension == "onepkg")
                        {
                            break;
                        }
                        note = null;
                    }
                }//End for
            }
            
            return note;
            

        }//End GetOneNoteAnnotation

    }// End Class
}
