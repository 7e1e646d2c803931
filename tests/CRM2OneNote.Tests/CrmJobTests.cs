using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CRM2OneNote.Tests
{
    public class CrmJobTests : Session
    {
        [Fact]
        public void ShowContactsListsEveryContact()
        {
            Open();
            Click("getContactBttn");
            var rows = OnForm(() => List("entityListView").Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray());
            Assert.Equal(new[] { "Ben Miller|555-0110|5 Park Street, Seaport|ben.miller@example.com", "Carla Diaz|555-0210|9 Hill Road, Riverton|carla.diaz@example.com" }, rows);
        }
    }
}
