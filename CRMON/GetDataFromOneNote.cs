/*
 * Reads the selected table on the active OneNote page into a string grid and later writes a crmID
 * Meta tag back onto the same cells. GetEntityFromOneNote loads the page XML, finds the selected
 * Outline and fills one grid row per table Row: label, value text, the value OE's objectID and any
 * Meta content. UpdateContactInOneNote uses column 2 of that grid to find each OE again, swaps its
 * Meta children for one crmID Meta and sends the page back. The warning dialog gets this instance,
 * and the code reads _CreateEntity once the dialog closes.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using OneNote=Microsoft.Office.Interop.OneNote;

namespace CRMON
{
    public class GetDataFromOneNote
    {
        /// <summary>
        /// Zero after the warning dialog means stop. It is reset to zero at the start of each read.
        /// </summary>
        public int _CreateEntity;
        public int _CancelCreateUpdateForm;
        private Utilities _Utils = new Utilities();
        /// <summary>
        /// Once true, the previous-creation check is skipped for the remaining rows. It is set back
        /// to false before the grid is returned.
        /// </summary>
        private bool _ProceedWithEntityCreateUpdate;
        /// <summary>
        /// The "one" prefix used in XPath queries and in created elements is bound to this
        /// namespace.
        /// </summary>
        private string _Namespace = "http://schemas.microsoft.com/office/onenote/2007/onenote";

        /// <summary>
        /// Returns null if there is no active page, the page content can't be read, no Outline is
        /// selected, the selected Outline has no rows, or the user declines in the warning dialog.
        /// </summary>
        public string[,] GetEntityFromOneNote(bool _WarnIfPreviouslyCreated, string callingAppName)
        {
            // The choice made in ExistingEntityWarning holds only for the table it was made for.
            _CreateEntity = 0;
            _CancelCreateUpdateForm = 0;

            //Start the onenote app and get the active page id
            OneNote.Application onApp = new OneNote.ApplicationClass();
            string pageId = _Utils.GetActiveObjectID(Utilities.objectType.Page, callingAppName);
            if (pageId == null)
            {
                return null;
            }

            //create xml document from page content
            string xml = null;
            XmlDocument doc = new XmlDocument();
            try
            {
                // Fetching with piSelection is what makes the selected attribute appear, which the
                // Outline search below depends on.
                onApp.GetPageContent(pageId, out xml, OneNote.PageInfo.piSelection);
            }
            catch (Exception ex)
            {
                _Utils.ShowMessage(ex.Message, MessageBoxIcon.Error,  callingAppName);
                return null;
            }
            doc.LoadXml(xml);

            //create root element and namespace
            XmlElement root = doc.DocumentElement;
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("one", _Namespace);

            //search for selected node
            #region search for selected node
            XmlElement selectedNode;
            // Only the first selected Outline is read.
            selectedNode = (XmlElement)root.SelectSingleNode("//one:Outline[@selected]", nsmgr);
            if (selectedNode != null)
            {
                XmlNodeList selectedRows = selectedNode.GetElementsByTagName("one:Row");
                if (selectedRows.Count == 0)
                {
                    return null;
                }
                // Column 0 holds the lower-cased label, 1 the value text, 2 the value OE's
                // objectID and 3 the last Meta content.
                string[,] retVal = new string[selectedRows.Count,4];
                XmlElement labelCell;
                XmlElement valueChild;
                XmlElement valueCell;
                XmlElement valueChildren;
                XmlElement valueOE;
                string metaData;

                if (selectedRows != null)
                {
                    for (int i = 0; i < selectedRows.Count; i++)
                    {
                        // Each row is expected to hold a label cell followed by a value cell whose
                        // first child's first child is the OE carrying the value.
                        labelCell = (XmlElement)selectedRows[i].FirstChild;
                        valueCell = (XmlElement)labelCell.NextSibling;
                        valueChildren = (XmlElement)valueCell.FirstChild;
                        valueOE = (XmlElement)valueChildren.FirstChild;

                        // The check runs only until the user has agreed once. For example, with
                        // three rows already marked as created, the dialog is shown for the first
                        // row only.
                        if (!_ProceedWithEntityCreateUpdate)
                        {
                            if (_WarnIfPreviouslyCreated)
                            {
                                bool contactHasBeenCreated = _Utils.CheckForPreviousContactCreation(valueOE);
                                if (contactHasBeenCreated)
                                {
                                    ExistingContact.ExistingEntityWarning ew = new ExistingContact.ExistingEntityWarning(this, callingAppName);
                                    ew.ShowDialog();
                                    ew.Dispose();

                                    if (_CreateEntity == 0)
                                    {
                                        return null;
                                    }
                                    else
                                    {
                                        _ProceedWithEntityCreateUpdate = true;
                                    }
                                }
                            }
                        }

                        #region check for empty cells

                        // A row whose value cell is empty keeps all four grid entries null.
                        if (valueCell.InnerText != "")
                        {


                            // The label is normalised so that callers can match it regardless of
                            // case or stray characters.
                            retVal[i, 0] = _Utils.RemoveNonTextChars(labelCell.InnerText).ToLower();
                            retVal[i, 1] = valueCell.InnerText;
                            retVal[i, 2] = valueOE.GetAttribute("objectID");

                            //start getting attribute data
                            valueChild = (XmlElement)valueOE.FirstChild;
                            metaData = "";
                            // If an OE has several Meta children, only the content of the last one
                            // is kept.
                            while (valueChild != null)
                            {
                                if (valueChild.Name == "one:Meta")
                                {
                                    metaData = valueChild.GetAttribute("content");
                                    valueChild = (XmlElement)valueChild.NextSibling;
                                }
                                else
                                {
                                    valueChild = (XmlElement)valueChild.NextSibling;
                                }
                            }
                            // Column 3 stays null when the OE has no Meta child with content.
                            if (metaData != "")
                            {
                                retVal[i, 3] = metaData;
                            }
                            //stop getting attribute data

                        }
                        #endregion
                    }
                }
                _ProceedWithEntityCreateUpdate = false;
                return retVal;
            }
            #endregion
            return null;
        }

        /// <summary>
        /// Fetches the page again rather than reusing the XML read earlier, so the objectIDs in
        /// column 2 must still exist on the active page.
        /// </summary>
        public void UpdateContactInOneNote(Guid crmContactGuid, string callingAppName, string[,] entityObjects)
        {
            OneNote.Application onApp = new OneNote.ApplicationClass();
            XmlDocument doc = new XmlDocument();
            string pageId = _Utils.GetActiveObjectID(Utilities.objectType.Page, callingAppName);
            
            string xml = null;
            try
            {
                onApp.GetPageContent(pageId, out xml, OneNote.PageInfo.piSelection);
            }
            catch (Exception ex)
            {
                _Utils.ShowMessage(ex.Message, MessageBoxIcon.Error, callingAppName);
                return;
            }


            doc.LoadXml(xml);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("one", _Namespace);
            

            // Length counts every cell, so dividing by the four columns gives the row count; a 5×4
            // grid has Length 20, which gives 5 rows.
            for (int i = 0; i < entityObjects.Length/4; i++)
            {
                XmlElement meta = doc.CreateElement("one:Meta", _Namespace);
                // Finds the OE by the objectID stored in column 2 of the grid; a row with no
                // matching OE is skipped.
                XmlElement OE = (XmlElement)doc.SelectSingleNode("//one:OE[@objectID=\"" + entityObjects[i,2] + "\"]", nsmgr);
                if (OE == null)
                {
                    continue;
                }
                XmlElement metaElement = (XmlElement)OE.FirstChild;
                while (metaElement != null)
                {
                    if(metaElement.Name == "one:Meta")
                    {
                        XmlElement removed = metaElement;
                        // The next sibling is taken before removal, because a removed node no
                        // longer has siblings to walk to.
                        metaElement = (XmlElement)metaElement.NextSibling;
                        OE.RemoveChild(removed);
                    }
                    else
                    {
                        metaElement = (XmlElement)metaElement.NextSibling;
                    }
                }
                // Old Meta children are gone at this point, so the OE ends up with exactly one
                // Meta, placed first.
                OE.PrependChild(meta);
                meta.SetAttribute("name", "crmID");
                // The GUID is written in upper case and wrapped in braces, for example
                // "{0F8FAD5B-D9CB-469F-A165-70867728950E}".
                meta.SetAttribute("content", "{" + crmContactGuid.ToString().ToUpper() + "}");
            }

            // The whole page XML, including nodes that were not changed, is sent back in one call.
            onApp.UpdatePageContent(doc.OuterXml, DateTime.MinValue);
        }
    }
}
