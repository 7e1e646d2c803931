/*
 * Checks that OnClick returns true and opens the CRM form on a separate STA thread, where the
 * contact button then lists two rows.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CRM2OneNote.Tests
{
    public class AddInTests : Session
    {
        [Fact]
        public void OnClickOpensTheFormOnTheAddInsOwnStaThread()
        {
            Assert.True(new OneNoteAddin.ONCRM_AddIn().OnClick((string)CurrentPage.Attribute("ID")));

            // Polls the open forms every 100 ms, up to 300 times or about 30 seconds, because
            // OnClick hands back no form to wait on.
            for (int i = 0; i < 300 && Form == null; i++)
            {
                Thread.Sleep(100);
                Form = System.Windows.Forms.Application.OpenForms.OfType<InitiateProcess.CRMForm>().FirstOrDefault();
            }
            Thread = OnForm(() => Thread.CurrentThread);
            Assert.NotSame(Thread.CurrentThread, Thread);
            Assert.Equal(ApartmentState.STA, OnForm(() => Thread.CurrentThread.GetApartmentState()));

            Click("getContactBttn");
            Assert.Equal(2, OnForm(() => List("entityListView").Items.Count));
        }
    }
}
