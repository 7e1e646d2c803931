/*
 * Drives the form's OneNote tab against the sample notebook, whose page holds a selected
 * two-column table of contact fields. Tests edit the notebook's XML text before or between clicks,
 * answer the dialogs in order, then check the CRM data file, the crmID Meta elements written back
 * into the value cells, and the session list.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using CRMON;
using Xunit;

namespace CRM2OneNote.Tests
{
    /// <summary>
    /// The jobs of the form's OneNote tab, on the sample page's selected table.
    /// </summary>
    public class OneNoteJobTests : Session
    {
        const string Formatting = "A contact in OneNote must be formatted in a two-column table, with the field names in the left column and the contact information in the right column.  Please add or select a valid contact and try again.";

        /// <summary>
        /// Takes old/new pairs, so the count must be even, and applies each pair in order as a
        /// plain text replace of every match in the notebook file.
        /// </summary>
        void EditNotebook(params string[] replacements)
        {
            string xml = File.ReadAllText(NotebookFile);
            for (int i = 0; i < replacements.Length; i += 2)
                xml = xml.Replace(replacements[i], replacements[i + 1]);
            File.WriteAllText(NotebookFile, xml);
        }

        /// <summary>
        /// A dialog answer that selects the account at this index in the list and presses OK.
        /// </summary>
        static Action<Form> PickAccount(int index)
        {
            return f =>
            {
                Control<ListBox>(f, "accountLstBx").SelectedIndex = index;
                Press("OK")(f);
            };
        }

        /// <summary>
        /// The crmIDs that the value cells of the page's selected table carry.
        /// </summary>
        string[] TableCrmIds()
        {
            // A row whose value cell has no Meta yields null, and one with more than one Meta
            // throws.
            return CurrentPage.Descendants(one + "Outline").First(o => o.Attribute("selected") != null).Descendants(one + "Row")
                .Select(r => (string)r.Elements(one + "Cell").Last().Descendants(one + "Meta").SingleOrDefault()?.Attribute("content")).ToArray();
        }

        /// <summary>
        /// E.g. 8c2e7b3f-1d4a-4b5c-8d6e-7f8091a2b3c4 becomes
        /// {8C2E7B3F-1D4A-4B5C-8D6E-7F8091A2B3C4}, the form the table's crmIDs take.
        /// </summary>
        static string Braced(XElement idElement)
        {
            return "{" + idElement.Value.ToUpper() + "}";
        }

        int SessionListCount()
        {
            return OnForm(() => List("sessionEntityListBx").Items.Count);
        }

        [Fact]
        public void TheSelectedTableIsReadAsLabelsValuesObjectIdsAndCrmIds()
        {
            // Puts a crmID of {1} on the first-name value only, so row 0 has a crmID and the phone
            // row has none.
            EditNotebook("<one:OE><one:T>Ann</one:T>", "<one:OE><one:Meta name=\"crmID\" content=\"{1}\" /><one:T>Ann</one:T>");
            Open();
            // The reader is the form's private _OnCrm field, taken by reflection so it can be
            // called directly.
            GetDataFromOneNote onCrm = (GetDataFromOneNote)typeof(InitiateProcess.CRMForm).GetField("_OnCrm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Form);
            string[,] table = OnForm(() => onCrm.GetEntityFromOneNote(false, "test"));

            string[] valueIds = CurrentPage.Descendants(one + "Row").Select(r => (string)r.Elements(one + "Cell").Last().Descendants(one + "OE").Single().Attribute("objectID")).ToArray();
            // Each row holds the label as a key, the value, the value cell's objectID and its
            // crmID; e.g. "Day phone:" gives key "dayphone" and a null crmID.
            Assert.Equal(new[] { "firstname", "Ann", valueIds[0], "{1}" }, Enumerable.Range(0, 4).Select(c => table[0, c]));
            Assert.Equal(new[] { "dayphone", "555-0142", valueIds[2], null }, Enumerable.Range(0, 4).Select(c => table[2, c]));
            Assert.Equal(new[] { "firstname", "lastname", "dayphone", "email", "notes" }, Enumerable.Range(0, 5).Select(r => table[r, 0]));
        }

        [Fact]
        public void ATableBecomesAContactWithItsNoteAndAccount()
        {
            // With a space before the colon, the phone label must still map to telephone1.
            EditNotebook("Day phone:", "Day phone :");
            Open();
            // Yes, then the second account in the list, then OK on the result, so Messages[2] is
            // the success message.
            Click("createContactBttn", Press("Yes"), PickAccount(1), Press("OK"));
            Assert.Equal("Contact created successfully in CRM!", Messages[2]);

            XElement contact = CrmRecord("contact", "fullname", "Ann Lee");
            Assert.Equal("555-0142", (string)contact.Element(crm + "telephone1"));
            Assert.Equal("ann.lee@example.com", (string)contact.Element(crm + "emailaddress1"));
            // The notes row becomes the single annotation, linked to the new contact.
            XElement note = Crm.Elements(crm + "annotation").Single();
            Assert.Equal(contact.Element(crm + "contactid").Value, note.Element(crm + "objectid").Value);
            Assert.Equal("Met at the trade fair.", (string)note.Element(crm + "notetext"));
            Assert.Equal("5b1f6a2e-7c3d-4e8f-9a01-2b3c4d5e6f71", (string)contact.Element(crm + "parentcustomerid"));
            Assert.Equal("account", (string)contact.Element(crm + "parentcustomerid").Attribute("type"));

            // After creation every value cell carries the new contact ID in braced upper case.
            Assert.All(TableCrmIds(), id => Assert.Equal(Braced(contact.Element(crm + "contactid")), id));
            Assert.Equal("firstname: Ann", OnForm(() => List("sessionEntityListBx").Items[0].Text));
        }

        [Fact]
        public void CancellingTheAccountListLeavesTheContactWithoutAnAccount()
        {
            Open();
            // The first click puts crmIDs on the table, so the second opens the choice dialog
            // first; there, create makes a second contact, and the account list is cancelled.
            Click("createContactBttn", Press("Yes"), PickAccount(0), Press("OK"));
            Click("createContactBttn", Choose("createRdoBttn"), Press("Yes"), Press("Cancel"), Press("OK"));

            Assert.Equal("Contact created successfully in CRM!", Messages.Last());
            XElement second = Crm.Elements(crm + "contact").Last();
            Assert.Equal("Ann Lee", (string)second.Element(crm + "fullname"));
            Assert.Null(second.Element(crm + "parentcustomerid"));
            Assert.Equal(2, SessionListCount());
        }

        [Fact]
        public void AContactTableAlreadyInCrmIsUpdatedOrDeletedAsChosen()
        {
            Open();
            // Answering No to the account question still creates the contact, without an account.
            Click("createContactBttn", Press("No"), Press("OK"));
            EditNotebook("555-0142", "555-0199");

            Click("createContactBttn", Choose("updateRdoBttn"), Press("OK"));
            Assert.Equal("Contact updated successfully in CRM!", Messages.Last());
            Assert.Equal("555-0199", (string)CrmRecord("contact", "fullname", "Ann Lee").Element(crm + "telephone1"));

            Click("createContactBttn", Press("Cancel"));
            Assert.NotNull(CrmRecord("contact", "fullname", "Ann Lee"));

            Click("createContactBttn", Choose("deleteRdoBttn"), Press("OK"));
            Assert.Equal("Contact deleted successfully in CRM!", Messages.Last());
            Assert.Null(CrmRecord("contact", "fullname", "Ann Lee"));
        }

        [Fact]
        public void AChoiceHoldsOnlyForTheTableItWasMadeFor()
        {
            Open();
            Click("createContactBttn", Press("No"), Press("OK"));
            Click("createContactBttn", Choose("deleteRdoBttn"), Press("OK"));
            // Restoring the sample notebook removes the crmIDs, so the next click asks the first
            // question again instead of offering the choice dialog.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", "OneNote", "sample-notebook.xml"), NotebookFile, true);

            Click("createContactBttn", Press("No"), Press("OK"));
            Assert.Equal("Contact created successfully in CRM!", Messages.Last());
            Assert.NotNull(CrmRecord("contact", "fullname", "Ann Lee"));

            // Cancel answers the choice dialog that the table's new crmIDs bring up.
            Click("createContactBttn", Press("Cancel"));
            // Without the selected attribute no table is selected, so one OK on the formatting
            // message ends the click.
            EditNotebook("selected=\"partial\"", "");
            Click("createContactBttn", Press("OK"));
            Assert.Equal(Formatting, Messages.Last());
        }

        [Fact]
        public void ClearEmptiesTheSessionList()
        {
            Open();
            Click("createContactBttn", Press("No"), Press("OK"));
            Assert.Equal(1, SessionListCount());
            Click("clearBttn");
            Assert.Equal(0, SessionListCount());
        }

        [Fact]
        public void AnAccountTableIsCreatedUpdatedAndDeletedInCrm()
        {
            // Turns the contact table into an account: First Name becomes Account Name with
            // Northwind Traders, Last Name becomes City with Lakeside, and Day phone becomes Main
            // Phone.
            EditNotebook("First Name:", "Account Name:", ">Ann<", ">Northwind Traders<", "Last Name:", "City:", ">Lee<", ">Lakeside<", "Day phone:", "Main Phone:");
            Open();
            // Creating an account asks no account question, only the result dialog.
            Click("createAccountBttn", Press("OK"));
            Assert.Equal("Account created successfully in CRM!", Messages.Last());
            XElement account = CrmRecord("account", "name", "Northwind Traders");
            Assert.Equal("Lakeside", (string)account.Element(crm + "address1_city"));
            Assert.Equal("555-0142", (string)account.Element(crm + "telephone1"));
            Assert.All(TableCrmIds(), id => Assert.Equal(Braced(account.Element(crm + "accountid")), id));
            // The session entry shows the first row's key and value, here "accountname".
            Assert.Equal("accountname: Northwind Traders", OnForm(() => List("sessionEntityListBx").Items[0].Text));

            EditNotebook(">Lakeside<", ">Bayside<");
            Click("createAccountBttn", Choose("updateRdoBttn"), Press("OK"));
            Assert.Equal("Account updated successfully in CRM!", Messages.Last());
            Assert.Equal("Bayside", (string)CrmRecord("account", "name", "Northwind Traders").Element(crm + "address1_city"));

            Click("createAccountBttn", Choose("deleteRdoBttn"), Press("OK"));
            Assert.Equal("Account deleted successfully in CRM!", Messages.Last());
            Assert.Null(CrmRecord("account", "name", "Northwind Traders"));
        }

        [Fact]
        public void AnAccountThatCrmCannotCreateIsReportedAsAnAccount()
        {
            Open();
            // With the server stopped, the create call fails and two messages follow in order.
            Server.Stop();
            Click("createAccountBttn", Press("OK"), Press("OK"));
            Assert.Equal(new[] { "Unable to create account in CRM.", "Account unable to be created in CRM!" }, Messages);
        }

        [Fact]
        public void ATableWithoutASelectionGetsTheFormattingMessage()
        {
            EditNotebook("selected=\"partial\"", "");
            Open();
            Click("createContactBttn", Press("OK"));
            Assert.Equal(Formatting, Messages.Single());
        }
    }
}
