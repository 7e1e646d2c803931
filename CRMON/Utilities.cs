/*
 * Helpers for a OneNote add-in that works with CRM: they find the currently viewed OneNote object,
 * export it to a file in the temp folder, read crmID Meta tags from OneNote XML, strip strings
 * down to letters and digits, and turn OneNote error codes into readable messages. PublishNotes
 * ties these together. It shows the Publish dialog, which writes the chosen scope back into
 * _PublishScope, maps that scope to an objectType, gets the object's ID through GetActiveObjectID,
 * and asks OneNote to publish it. Errors from reading the hierarchy are shown through ShowMessage,
 * and the caller gets null or an empty string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Office.Interop.OneNote;

using crmON;

namespace CRMON
{
   public class Utilities
   {
      #region Public enums

      public enum entityType
      {
         account,
         contact
      }

      /// <summary>
      /// GetActiveObjectID picks the XML element name from this value; anything other than
      /// Notebook, Section or SectionGroup is looked up as a Page.
      /// </summary>
      public enum objectType
      {
         Notebook,
         Section,
         Page,
         SectionGroup
      }

      /// <summary>
      /// PublishNotes maps each value to an extension and OneNote format: HTML to .mht, msOneNote
      /// to .one, msWord to .doc, PDF to .pdf. It is ignored when a notebook is exported.
      /// </summary>
      public enum publishType
      {
         HTML,
         msOneNote,
         msWord,
         PDF,
      }

      #endregion

      #region Private members

      /// <summary>
      /// Namespace of OneNote's hierarchy XML; GetActiveObjectID binds it to the prefix "one" so
      /// its XPath queries match.
      /// </summary>
      private string _Namespace = "http://schemas.microsoft.com/office/onenote/2007/onenote";
      /// <summary>
      /// Written by the Publish dialog (0 for Cancel, 1 page, 2 section, 3 notebook) and read by
      /// PublishNotes right after the dialog closes. It is never reset here, so a dialog closed
      /// without OK or Cancel leaves the previous value in place.
      /// </summary>
      public int _PublishScope = 0;

      #endregion

      #region Public Subs

      /// <summary>
      /// Takes the last space-separated word of the message, lowercases it and removes every '.',
      /// then looks it up among the listed codes. A message ending in "0x8004200A." becomes
      /// "0x8004200a" and shows "Error navigating to page in OneNote."; the lowercasing is what
      /// lets upper-case hex digits match the lower-case cases. A null message throws at Split.
      /// </summary>
      public void ShowMessage(string errorMessage, MessageBoxIcon icon, string callingAppName)
      {
         string[] words = errorMessage.Split(' ');
         string error = words[words.Length - 1];
         error = error.ToLower().Replace(".", "");

         switch (error)
         {
            case "0x80042000":
               MessageBox.Show("Malformed XML from OneNote.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042001":
               MessageBox.Show("Invalid XML from OneNote.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042002":
               MessageBox.Show("Error creating section in OneNote.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042003":
               MessageBox.Show("Error opening section in OneNote.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042004":
               MessageBox.Show("Section does not exist in OneNote.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042005":
               MessageBox.Show("Page does not exist in OneNote.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042006":
               MessageBox.Show("File does not exist.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042007":
               MessageBox.Show("Error inserting image in OneNote.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042008":
               MessageBox.Show("Error inserting ink in OneNote.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042009":
               MessageBox.Show("Error inserting HTML in OneNote.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x8004200a":
               MessageBox.Show("Error navigating to page in OneNote.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x8004200b":
               MessageBox.Show("OneNote section is read only.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x8004200c":
               MessageBox.Show("OneNote page is read only.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x8004200d":
               MessageBox.Show("Error inserting outline text in OneNote.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x8004200e":
               MessageBox.Show("OneNote page object does not exist on page.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x8004200f":
               MessageBox.Show("OneNote binary object does not exist on page.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042010":
               MessageBox.Show("Last modified date in OneNote object did not match.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042011":
               MessageBox.Show("Group does not exist in OneNote section.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042012":
               MessageBox.Show("OneNote page not in specified group.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042013":
               MessageBox.Show("No active selection or IP in OneNote.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042014":
               MessageBox.Show("Object does not exist in OneNote.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042015":
               MessageBox.Show("OneNote notebook does not exist.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042016":
               MessageBox.Show("Error inserting file into OneNote.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042017":
               MessageBox.Show("Invalid name.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042018":
               MessageBox.Show("Folder does not exist.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x80042019":
               MessageBox.Show("Invalid search query.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x8004201a":
               MessageBox.Show("File already exists.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x8004201b":
               MessageBox.Show("OneNote section encrypted and locked.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x8004201c":
               MessageBox.Show("OneNote extensibility is disabled.", callingAppName,
                                MessageBoxButtons.OK, icon);
               break;
            case "0x8004201d":
               MessageBox.Show("OneNote hierarchy is not yet synchronized.", callingAppName,
                               MessageBoxButtons.OK, icon);
               break;
            // Any unrecognised final word, including an empty message, shows the original message
            // unchanged.
            default:
               MessageBox.Show(errorMessage, callingAppName, MessageBoxButtons.OK, icon);
               break;
         }
      }

      /// <summary>
      /// Returns the OneNote ID of the currently viewed object of the given kind, or null after
      /// telling the user when the hierarchy can't be read or none is marked as viewed.
      /// </summary>
      public string GetActiveObjectID(Utilities.objectType obj, string callingAppName)
      {
         string xml = string.Empty;

         IApplication oneNote = new Microsoft.Office.Interop.OneNote.Application();

         try
         {
            // Reads the hierarchy from the root (empty start ID) down to page level, so notebooks,
            // section groups, sections and pages all sit in one XML document that the queries
            // below can search.
            oneNote.GetHierarchy(string.Empty, HierarchyScope.hsPages, out xml);
         }
         catch (Exception ex)
         {
            // OneNote errors surface as exceptions whose message ends in the error code, which
            // ShowMessage translates; the null return tells the caller the message has already
            // been shown.
            this.ShowMessage(ex.Message, MessageBoxIcon.Error, callingAppName);
            return null;
         }

         // Load the OneNote page. 
         XmlDocument xmlOneNote = new XmlDocument();
         xmlOneNote.LoadXml(xml);

         // Set up the namespace manager and search criteria.
         XmlNamespaceManager xnm = new XmlNamespaceManager(xmlOneNote.NameTable);
         // Without this binding the "one:" prefix in the queries below could not be resolved.
         xnm.AddNamespace("one", _Namespace);

         XmlElement xe;

         // SelectSingleNode returns the first element in document order whose isCurrentlyViewed
         // attribute is exactly "true", or null if there is none.
         switch (obj)
         {
            case Utilities.objectType.Notebook:
               xe = (XmlElement)xmlOneNote.SelectSingleNode("//one:Notebook[@isCurrentlyViewed=\"true\"]", xnm);
               break;
            case Utilities.objectType.Section:
               xe = (XmlElement)xmlOneNote.SelectSingleNode("//one:Section[@isCurrentlyViewed=\"true\"]", xnm);
               break;
            case Utilities.objectType.SectionGroup:
               xe = (XmlElement)xmlOneNote.SelectSingleNode("//one:SectionGroup[@isCurrentlyViewed=\"true\"]", xnm);
               break;
            default:
               xe = (XmlElement)xmlOneNote.SelectSingleNode("//one:Page[@isCurrentlyViewed=\"true\"]", xnm);
               break;
         }

         string id = null;

         if (xe == null)
         {
            // The same page-worded message is shown whichever object kind was requested.
            this.ShowMessage("Unable to determine the active OneNote page." + 
                              "  Check to ensure OneNote is currently running, and then try again. ",
                              MessageBoxIcon.Error, callingAppName);
         }
         else
         {
            // GetAttribute returns an empty string, not null, when the element has no ID
            // attribute, so a found element never yields null.
            id = xe.GetAttribute("ID");
         }

         return id;
      }

      /// <summary>
      /// Returns content with every character removed except codes 48–57, 65–90 and 97–122, the
      /// ASCII digits and letters; other Unicode letters go too. The enumerator walks the original
      /// string while i tracks the position in the shrinking copy, and a removal leaves i in place
      /// because the next character shifts into it. Example "A-b c1": 'A' kept (i=1), '-' removed
      /// at 1, 'b' kept (i=2), ' ' removed, 'c' and '1' kept, giving "Abc1". An empty string
      /// returns empty; null throws.
      /// </summary>
      public string RemoveNonTextChars(string content)
      {
         IEnumerator enm = content.GetEnumerator();
         
         int i = 0;

         while (enm.MoveNext())
         {
            if (Convert.ToInt32(enm.Current) < 48 || Convert.ToInt32(enm.Current) > 122)
            {
               content = content.Remove(i, 1);
            }
            else if (Convert.ToInt32(enm.Current) == 58)
            {
               // Codes 58 through 64 sit between the digits and the upper-case letters and are
               // removed one branch each.
               content = content.Remove(i, 1);
            }
            else if (Convert.ToInt32(enm.Current) == 59)
            {
               content = content.Remove(i, 1);
            }
            else if (Convert.ToInt32(enm.Current) == 60)
            {
               content = content.Remove(i, 1);
            }
            else if (Convert.ToInt32(enm.Current) == 61)
            {
               content = content.Remove(i, 1);
            }
            else if (Convert.ToInt32(enm.Current) == 62)
            {
               content = content.Remove(i, 1);
            }
            else if (Convert.ToInt32(enm.Current) == 63)
            {
               content = content.Remove(i, 1);
            }
            else if (Convert.ToInt32(enm.Current) == 64)
            {
               content = content.Remove(i, 1);
            }
            else if (Convert.ToInt32(enm.Current) == 91)
            {
               // Codes 91 through 96 sit between the upper- and lower-case letters and are removed
               // the same way.
               content = content.Remove(i, 1);
            }
            else if (Convert.ToInt32(enm.Current) == 92)
            {
               content = content.Remove(i, 1);
            }
            else if (Convert.ToInt32(enm.Current) == 93)
            {
               content = content.Remove(i, 1);
            }
            else if (Convert.ToInt32(enm.Current) == 94)
            {
               content = content.Remove(i, 1);
            }
            else if (Convert.ToInt32(enm.Current) == 95)
            {
               content = content.Remove(i, 1);
            }
            else if (Convert.ToInt32(enm.Current) == 96)
            {
               content = content.Remove(i, 1);
            }
            else
            {
               // Only a kept character advances i.
               ++i;
            }
         }

         return content;
      }

      /// <summary>
      /// GetElementsByTagName matches the qualified name, so only descendants written with the
      /// prefix "one" are found. Returns true as soon as one Meta element has name "crmID" and
      /// non-empty content; a crmID Meta with no content attribute, or with content "", does not
      /// count.
      /// </summary>
      public bool CheckForPreviousContactCreation(XmlElement xmlOE)
      {
         XmlNodeList nodes = xmlOE.GetElementsByTagName("one:Meta");

         for (int i = 0; i < nodes.Count; i++)
         {
            XmlElement xe = (XmlElement)nodes[i];

            if (xe.GetAttribute("name") == "crmID" &&
                xe.GetAttribute("content") != "")
            {
               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Returns the content of the first Meta element named "crmID", even if that content is
      /// empty, and "" if there is none. Because it stops at the first crmID, it can return ""
      /// where CheckForPreviousContactCreation returns true, when an empty crmID Meta comes before
      /// a filled one.
      /// </summary>
      public string GetContactGuidFromOneNote(XmlElement xmlOE)
      {
         XmlNodeList nodes = xmlOE.GetElementsByTagName("one:Meta");

         string theGuid = "";

         for (int i = 0; i < nodes.Count; i++)
         {
            XmlElement xe = (XmlElement)nodes[i];

            if (xe.GetAttribute("name") == "crmID")
            {
               theGuid = xe.GetAttribute("content");
               break;
            }
         }

         return theGuid;
      }

      /// <summary>
      /// Asks the user for the scope, exports the active page, section or notebook to %temp%, and
      /// returns the file path. It returns "" when the user cancels or nothing of that kind is viewed.
      /// </summary>
      public string PublishNotes(string fileName, int iIndex, publishType pt, string callingAppName)
      {         
         UpdateCRM u = new UpdateCRM();
         GetDataFromCrm d = new GetDataFromCrm();

         Microsoft.Office.Interop.OneNote.Application oneNote = new Microsoft.Office.Interop.OneNote.Application();

         Utilities.objectType oType;

         string temp = Environment.GetEnvironmentVariable("temp");
         string filePath = "";

         crmON.Publish publishScope = new crmON.Publish(this);
         // ShowDialog blocks until the dialog closes; the dialog holds this object and writes its
         // choice into _PublishScope, so the switch below must run after it.
         publishScope.ShowDialog();

         switch (_PublishScope)
         {
            case 0:
               // Cancel returns "" before OneNote is asked for anything.
               return "";

            case 1:
               oType = Utilities.objectType.Page;
               break;

            case 2:
               oType = Utilities.objectType.Section;
               break;

            case 3:
               oType = Utilities.objectType.Notebook;
               break;

            // Values outside 0–3 fall back to exporting the page.
            default:
               oType = Utilities.objectType.Page;
               break;
         }

         string activeObjectID = this.GetActiveObjectID(oType, callingAppName);
         // GetActiveObjectID has already shown a message when it returns null.
         if (activeObjectID == null)
            return "";

         // Drops the extension and the other dots: "a.b.c.d" gives "abc".
         string[] arr = fileName.Split('.');

         string strippedFileName = arr[0];

         // The loop stops before the last piece, the extension; a name without any dot has only
         // one piece and is kept whole, so "notes" stays "notes".
         for (int i = 1; i < arr.Length - 1; i++)
         {
            strippedFileName += arr[i];
         }

         fileName = strippedFileName;

         // A notebook is always exported as a .onepkg package, whatever publishType was asked for.
         if (oType == Utilities.objectType.Notebook)
         {
            filePath = temp + @"\" + fileName + ".onepkg";
            // Any earlier export with the same name is deleted first so the new one can be written
            // to that path; the same pattern repeats for each format below.
            if (System.IO.File.Exists(filePath))
               System.IO.File.Delete(filePath);
            oneNote.Publish(activeObjectID, filePath, PublishFormat.pfOneNotePackage, null);
         }
         else
         {
            switch (pt)
            {
               case publishType.PDF:
                  filePath = temp + @"\" + fileName + ".pdf";
                  if (System.IO.File.Exists(filePath))
                     System.IO.File.Delete(filePath);
                  oneNote.Publish(activeObjectID, filePath, PublishFormat.pfPDF, null);
                  break;
               case publishType.msWord:
                  filePath = temp + @"\" + fileName + ".doc";
                  if (System.IO.File.Exists(filePath))
                     System.IO.File.Delete(filePath);
                  oneNote.Publish(activeObjectID, filePath, PublishFormat.pfWord, null);
                  break;
               case publishType.HTML:
                  filePath = temp + @"\" + fileName + ".mht";
                  if (System.IO.File.Exists(filePath))
                     System.IO.File.Delete(filePath);
                  oneNote.Publish(activeObjectID, filePath, PublishFormat.pfMHTML, null);
                  break;
               case publishType.msOneNote:
                  filePath = temp + @"\" + fileName + ".one";
                  if (System.IO.File.Exists(filePath))
                     System.IO.File.Delete(filePath);
                  oneNote.Publish(activeObjectID, filePath, PublishFormat.pfOneNote, null);
                  break;
               // A publishType value outside the four members exports nothing and leaves filePath
               // as "".
               default:
                  break;
            }
         }

         // Example: temp "C:\T", fileName "report.v2.txt", page scope and PDF give
         // "C:\T\reportv2.pdf".
         return filePath;
      }

      #endregion

   }
}
