// Stand-in for OneNote as the add-in's host, a short example: it does OneNote's part when its
// toolbar button is pressed and no more. It creates the add-in and calls OnClick with the current
// page's ID from the OneNote stand-in; the process ends when the form the add-in opens is closed.
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Interop.OneNote;

namespace OneNoteHost
{
    static class Program
    {
        static void Main()
        {
            string hierarchy;
            new Application().GetHierarchy("", HierarchyScope.hsPages, out hierarchy);
            XNamespace one = "http://schemas.microsoft.com/office/onenote/2007/onenote";
            XElement page = XElement.Parse(hierarchy).Descendants(one + "Page").First(p => p.Attribute("isCurrentlyViewed") != null);
            new OneNoteAddin.ONCRM_AddIn().OnClick((string)page.Attribute("ID"));
        }
    }
}
