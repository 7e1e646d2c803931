// Stand-in for OneNote's interop assembly (Microsoft.Office.Interop.OneNote). OneNote is a host
// program that can't run here: this keeps its notebooks in one XML file, named by the environment
// variable ONENOTE_STANDIN_FILE, and holds only the types and members that the program calls.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.OneNote
{
    public enum HierarchyScope { hsNotebooks, hsSections, hsPages }
    public enum PageInfo { piSelection }
    public enum NewPageStyle { npsBlankPageWithTitle }
    public enum PublishFormat { pfOneNote, pfOneNotePackage, pfMHTML, pfPDF, pfWord }
    public enum CreateFileType { cftNone }
    public enum SpecialLocation { slDefaultNotebookFolder }
    public enum OneNoteAddIn_Event { }

    public interface IOneNoteAddIn
    {
        bool OnClick(string strActivePageID);
        bool OnEvent(OneNoteAddIn_Event evt, string strParameter);
    }

    public interface IApplication
    {
        void GetHierarchy(string bstrStartNodeID, HierarchyScope hsScope, out string pbstrHierarchyXmlOut);
    }

    public class ApplicationClass : Application
    {
    }

    public class Application : IApplication
    {
        static readonly XNamespace one = "http://schemas.microsoft.com/office/onenote/2007/onenote";

        // OneNote's error codes, which Utilities.ShowMessage turns into messages.
        const string MalformedXml = "0x80042000", SectionMissing = "0x80042004", PageMissing = "0x80042005", ObjectMissing = "0x80042014", FileExists = "0x8004201a";

        static string FilePath { get { return Path.GetFullPath(Environment.GetEnvironmentVariable("ONENOTE_STANDIN_FILE")); } }

        static string NotebookFolder { get { return Path.Combine(Path.GetDirectoryName(FilePath), "Notebooks"); } }

        public void GetHierarchy(string bstrStartNodeID, HierarchyScope hsScope, out string pbstrHierarchyXmlOut)
        {
            XDocument doc = Load();
            XElement start = new XElement(string.IsNullOrEmpty(bstrStartNodeID) ? doc.Root : Find(doc, bstrStartNodeID, ObjectMissing));
            string[] kept = { "Notebooks", "Notebook", "SectionGroup", "Section", "Page" };
            kept = kept.Take(hsScope == HierarchyScope.hsNotebooks ? 2 : hsScope == HierarchyScope.hsSections ? 4 : 5).ToArray();
            start.Descendants().Where(e => !kept.Contains(e.Name.LocalName) && kept.Contains(e.Parent.Name.LocalName)).ToList().ForEach(e => e.Remove());
            foreach (XElement notebook in start.DescendantsAndSelf(one + "Notebook"))
            {
                notebook.SetAttributeValue("path", Path.Combine(NotebookFolder, (string)notebook.Attribute("path") ?? ""));
            }
            pbstrHierarchyXmlOut = Xml(start);
        }

        public void GetPageContent(string bstrPageID, out string pbstrPageXmlOut, PageInfo pageInfoToExport)
        {
            pbstrPageXmlOut = Xml(Find(Load(), bstrPageID, PageMissing, "Page"));
        }

        /// <summary>
        /// Merges the given page into the stored one: an element with an objectID replaces the
        /// element that has it, a Title replaces the Title, anything else is added.
        /// </summary>
        public void UpdatePageContent(string bstrPageChangesXmlIn, DateTime dateExpectedLastModified)
        {
            XElement changes;
            try
            {
                changes = XElement.Parse(bstrPageChangesXmlIn);
            }
            catch (XmlException)
            {
                throw Error(MalformedXml);
            }
            // dateExpectedLastModified is ignored, so the update always goes ahead. OneNote
            // refuses the update when a non-zero date differs from the page's last change.
            XDocument doc = Load();
            XElement page = Find(doc, (string)changes.Attribute("ID"), PageMissing, "Page");
            foreach (XElement change in changes.Elements().ToList())
            {
                string objectID = (string)change.Attribute("objectID");
                XElement old = page.Descendants().FirstOrDefault(e => objectID != null && (string)e.Attribute("objectID") == objectID);
                if (change.Name == one + "Title")
                {
                    old = page.Element(one + "Title");
                    page.SetAttributeValue("name", change.Value);
                }
                if (old != null)
                    old.ReplaceWith(change);
                else
                    page.Add(change);
            }
            Save(doc);
        }

        public void CreateNewPage(string bstrSectionID, out string pbstrPageID, NewPageStyle npsNewPageStyle)
        {
            XDocument doc = Load();
            pbstrPageID = NewID();
            Find(doc, bstrSectionID, SectionMissing, "Section").Add(new XElement(one + "Page", new XAttribute("ID", pbstrPageID), new XAttribute("name", ""),
                new XElement(one + "Title", new XElement(one + "OE", new XElement(one + "T", "")))));
            Save(doc);
        }

        /// <summary>
        /// Makes the object, the first page in it and their parents the currently viewed ones.
        /// </summary>
        public void NavigateTo(string bstrHierarchyObjectID, string bstrObjectID, bool fNewWindow)
        {
            XDocument doc = Load();
            XElement target = Find(doc, bstrHierarchyObjectID, ObjectMissing);
            // bstrObjectID and fNewWindow are ignored. OneNote also moves to that object on the
            // page and can open a new window.
            target = target.DescendantsAndSelf(one + "Page").FirstOrDefault() ?? target;
            doc.Descendants().Attributes("isCurrentlyViewed").Remove();
            foreach (XElement viewed in target.AncestorsAndSelf().Where(e => e != doc.Root))
            {
                viewed.SetAttributeValue("isCurrentlyViewed", "true");
            }
            Save(doc);
        }

        /// <summary>
        /// Writes the object's XML to the file; a page published as a .one file is a section
        /// holding that page, as OneNote writes it. As OneNote does, it refuses a file that exists.
        /// </summary>
        public void Publish(string bstrHierarchyID, string bstrTargetFilePath, PublishFormat pfPublishFormat, string bstrCLSIDofExporter)
        {
            XElement published = Find(Load(), bstrHierarchyID, ObjectMissing);
            if (File.Exists(Local(bstrTargetFilePath)))
                throw Error(FileExists);
            // Every format is written as the same XML, so PDF, MHTML, Word or package targets get
            // no file of that kind, and bstrCLSIDofExporter is ignored.
            if (published.Name == one + "Page" && pfPublishFormat == PublishFormat.pfOneNote)
            {
                published = new XElement(one + "Section", new XAttribute("name", (string)published.Attribute("name")), new XAttribute("ID", NewID()), published);
            }
            File.WriteAllText(Local(bstrTargetFilePath), Xml(published));
        }

        public void OpenPackage(string bstrPathPackage, string bstrPathDest, out string pbstrPathOut)
        {
            // The package is copied unchanged to that name instead of being unpacked into a
            // notebook folder, as OneNote does.
            pbstrPathOut = Path.Combine(Local(bstrPathDest), "Open Notebook.onetoc2");
            File.Copy(Local(bstrPathPackage), pbstrPathOut, true);
        }

        /// <summary>
        /// Opens a section file into the current notebook, or a notebook file as a new notebook,
        /// with new IDs, and returns its ID.
        /// </summary>
        public void OpenHierarchy(string bstrPath, string bstrRelativeToObjectID, out string pbstrObjectID, CreateFileType cftIfNotExist)
        {
            XDocument doc = Load();
            XElement opened = XElement.Load(Local(bstrPath));
            opened.DescendantsAndSelf().Attributes("isCurrentlyViewed").Remove();
            foreach (XAttribute id in opened.DescendantsAndSelf().Attributes("ID"))
            {
                id.Value = NewID();
            }
            // bstrRelativeToObjectID is ignored, so a section always goes into the currently
            // viewed notebook, or else the first one, where OneNote opens it under the given
            // parent.
            if (opened.Name == one + "Section")
            {
                opened.SetAttributeValue("path", Local(bstrPath));
                XElement current = doc.Root.Elements(one + "Notebook").FirstOrDefault(e => e.Attribute("isCurrentlyViewed") != null);
                (current ?? doc.Root.Element(one + "Notebook")).Add(opened);
            }
            else
            {
                opened.SetAttributeValue("path", Path.GetDirectoryName(Local(bstrPath)));
                doc.Root.Add(opened);
            }
            pbstrObjectID = (string)opened.Attribute("ID");
            Save(doc);
        }

        public void GetSpecialLocation(SpecialLocation slToGet, out string pbstrSpecialLocationPath)
        {
            pbstrSpecialLocationPath = NotebookFolder;
        }

        static XDocument Load()
        {
            XDocument doc = XDocument.Load(FilePath);
            if (doc.Descendants().Any(MissingObjectID))
                Save(doc);
            return doc;
        }

        /// <summary>
        /// Saves the notebooks, giving every outline and paragraph that has none an objectID.
        /// </summary>
        static void Save(XDocument doc)
        {
            doc.Descendants().Where(MissingObjectID).ToList().ForEach(e => e.SetAttributeValue("objectID", NewID()));
            doc.Save(FilePath);
        }

        static bool MissingObjectID(XElement e)
        {
            return (e.Name == one + "OE" || e.Name == one + "Outline") && e.Attribute("objectID") == null;
        }

        static XElement Find(XDocument doc, string id, string errorCode, string kind = null)
        {
            XElement found = doc.Descendants().FirstOrDefault(e => id != null && (string)e.Attribute("ID") == id);
            if (found == null || (kind != null && found.Name != one + kind))
                throw Error(errorCode);
            return found;
        }

        static string Xml(XElement e)
        {
            e = new XElement(e);
            e.SetAttributeValue(XNamespace.Xmlns + "one", one.NamespaceName);
            return e.ToString(SaveOptions.DisableFormatting);
        }

        static string NewID()
        {
            return "{" + Guid.NewGuid().ToString().ToUpper() + "}";
        }

        /// <summary>
        /// OneNote takes Windows paths.
        /// </summary>
        static string Local(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        static COMException Error(string code)
        {
            return new COMException("Exception from HRESULT: " + code + ".", Convert.ToInt32(code.Substring(2), 16));
        }
    }
}
