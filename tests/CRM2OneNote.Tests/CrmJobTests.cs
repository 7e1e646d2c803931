/*
 * Drives the form's CRM tab through Session: each test opens the form, clicks buttons while
 * answering their dialogs in order, then checks the list view, the notebook file and the CRM data
 * file. Contacts and accounts are listed, sent to OneNote, and uploaded as annotations that come
 * back as a section or notebook; the server URL is asked for once and saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

namespace CRM2OneNote.Tests
{
    /// <summary>
    /// The jobs of the form's CRM tab.
    /// </summary>
    public class CrmJobTests : Session
    {
        /// <summary>
        /// The braced upper-case form of the contact ID that CRM stores in lower case without
        /// braces, as the written table's Meta elements carry it.
        /// </summary>
        const string BenId = "{8C2E7B3F-1D4A-4B5C-8D6E-7F8091A2B3C4}";
        const string SelectFirst = "An account or contact must be selected before sending to OneNote.  Please select an account or contact and then try again.";

        string[] Rows()
        {
            return OnForm(() => List("entityListView").Items.Cast<ListViewItem>()
                .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray());
        }

        Action<Form> EnterUrl(string url)
        {
            return f =>
            {
                Control<TextBox>(f, "urlTxtBx").Text = url;
                Control<Button>(f, "okBttn").PerformClick();
            };
        }

        [Fact]
        public void TheFirstCallAsksForTheServerUrlAndLaterCallsUseIt()
        {
            // Removes the setting that Session's constructor always writes, so the click must ask
            // for a URL; Dispose puts it back.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\CRM2OneNote");
            Open();
            // Four dialogs are answered in order: the first is cancelled, an empty URL is entered,
            // the warning it causes is acknowledged, and the real URL is entered, so Messages[2]
            // is that warning.
            Click("getContactBttn", Press("Cancel"), EnterUrl(""), Press("OK"), EnterUrl(Url));
            Assert.Equal("Please enter a URL!", Messages[2]);
            // The entered URL is saved with "/MSCRMServices" appended.
            Assert.Equal(Url + "/MSCRMServices", Registry.CurrentUser.OpenSubKey(@"Software\CRM2OneNote").GetValue("PlatformRoot"));
            Assert.Equal(2, Rows().Length);

            // No answers are given, so any dialog here fails the click: the saved URL is reused.
            Click("getAccountsBttn");
            Assert.Equal(2, Rows().Length);
        }

        [Fact]
        public void ShowContactsListsEveryContact()
        {
            Open();
            Click("getContactBttn");
            Assert.Equal(new[] { "Ben Miller|555-0110|5 Park Street, Seaport|ben.miller@example.com", "Carla Diaz|555-0210|9 Hill Road, Riverton|carla.diaz@example.com" }, Rows());
        }

        [Fact]
        public void ShowAccountsListsEveryAccount()
        {
            Open();
            Click("getAccountsBttn");
            // Account rows put the address before the phone, the reverse of contact rows.
            Assert.Equal(new[] { "Contoso Ltd|1 Harbour Road, Seaport, 10001|555-0101", "Fabrikam & Co|20 Mill Lane, Riverton|555-0201" }, Rows());
        }

        [Fact]
        public void DownloadingAContactWithoutNotesWritesItsFieldsOntoTheActivePage()
        {
            Open();
            Click("getContactBttn");
            Select(0);
            Click("sendToOneNoteBttn");

            XElement table = CurrentPage.Descendants(one + "Table").Last();
            Assert.Equal(new[] { "First Name:|Ben", "Last Name:|Miller", "Day phone:|555-0111", "Address:|5 Park Street", "City:|Seaport", "E-mail:|ben.miller@example.com" },
                table.Elements(one + "Row").Select(r => string.Join("|", r.Elements(one + "Cell").Select(c => c.Value))));
            // Every Meta in the table carries the braced contact ID, and there are six, one for
            // each row.
            Assert.All(table.Descendants(one + "Meta"), m => Assert.Equal(BenId, (string)m.Attribute("content")));
            Assert.Equal(6, table.Descendants(one + "Meta").Count());
        }

        [Fact]
        public void DownloadingAnAccountWithoutNotesWritesANewPageTitledWithItsName()
        {
            Open();
            Click("getAccountsBttn");
            Select(1);
            Click("sendToOneNoteBttn");

            XElement page = CurrentPage;
            Assert.Equal("Fabrikam & Co", page.Element(one + "Title").Value);
            Assert.Equal("Contacts", (string)page.Parent.Attribute("name"));
            // A row's Value joins its cells' texts with nothing between, hence "Account
            // Name:Fabrikam & Co".
            Assert.Contains(page.Descendants(one + "Row"), r => r.Value == "Account Name:Fabrikam & Co");
        }

        [Fact]
        public void UploadedNotesComeBackIntoOneNoteAsTheirSection()
        {
            Open();
            Click("getContactBttn");
            Select(0);
            // A file under the upload's own name in Dir, which Session sets as the temp directory;
            // after the upload it must be gone.
            File.WriteAllText(Path.Combine(Dir, "_onCrm.one"), "an earlier export");
            Click("attchFileBttn", Press("OK"), Press("OK"));
            Assert.Equal("Notes successfully uploaded!", Messages[1]);
            XElement note = Crm.Elements(crm + "annotation").Single();
            Assert.Equal("8c2e7b3f-1d4a-4b5c-8d6e-7f8091a2b3c4", (string)note.Element(crm + "objectid"));
            Assert.Equal("_onCrm.one", (string)note.Element(crm + "filename"));
            // The body is Base64 of UTF-8 notebook XML, not the text written above.
            XElement uploaded = XElement.Parse(Encoding.UTF8.GetString(Convert.FromBase64String((string)note.Element(crm + "documentbody"))));
            Assert.Equal("Meeting with Ann Lee", uploaded.Element(one + "Page").Element(one + "Title").Value);
            Assert.False(File.Exists(Path.Combine(Dir, "_onCrm.one")));

            // With notes attached, sending opens them as their own section, backed by a file,
            // instead of writing onto the Contacts page.
            Click("sendToOneNoteBttn");
            XElement section = CurrentPage.Parent;
            Assert.NotEqual("Contacts", (string)section.Attribute("name"));
            Assert.Equal("Meeting with Ann Lee", CurrentPage.Element(one + "Title").Value);
            Assert.True(File.Exists((string)section.Attribute("path")));
        }

        [Fact]
        public void AnUploadedNotebookComesBackAsANotebook()
        {
            Open();
            Click("getAccountsBttn");
            Select(0);
            // The notebook option makes the upload a .onepkg file, with a single dialog.
            Click("attchFileBttn", Choose("notebookRdoBttn"), Press("OK"));
            Assert.Equal("_onCrm.onepkg", (string)Crm.Element(crm + "annotation").Element(crm + "filename"));

            Click("sendToOneNoteBttn");
            Assert.Equal(2, Notebook.Root.Elements(one + "Notebook").Count());
            Assert.Equal("Meeting with Ann Lee", CurrentPage.Element(one + "Title").Value);
            Assert.Equal((string)Notebook.Root.Elements().Last().Attribute("ID"), (string)CurrentPage.Parent.Parent.Attribute("ID"));
        }

        [Fact]
        public void CancellingTheUploadUploadsNothing()
        {
            Open();
            Click("getContactBttn");
            Select(1);
            // Cancelling the first dialog stops the upload before any annotation is written.
            Click("attchFileBttn", Press("Cancel"));
            Assert.Empty(Crm.Elements(crm + "annotation"));
        }

        [Fact]
        public void DownloadAndUploadWarnWhenNoRowIsSelected()
        {
            Open();
            Click("getContactBttn");
            Click("sendToOneNoteBttn", Press("OK"));
            Click("attchFileBttn", Press("OK"));
            // Each of the two buttons shows the selection warning as its only dialog.
            Assert.Equal(new[] { SelectFirst, SelectFirst }, Messages);
        }

        [Fact]
        public void ExitEndsTheProgram()
        {
            Open();
            Click("closeBttn");
            Assert.True(Thread.Join(10000));
        }
    }
}
