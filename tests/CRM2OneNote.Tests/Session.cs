using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CRM2OneNote.Tests
{
    /// <summary>
    /// One test's world: a CRM server stand-in on a free loopback port with the sample data, the
    /// sample notebook in the OneNote stand-in, the program's registry setting pointing at the
    /// server, and the form as Program creates it, on its own STA thread.
    /// </summary>
    public class Session : IDisposable
    {
        public static readonly XNamespace one = "http://schemas.microsoft.com/office/onenote/2007/onenote";
        public static readonly XNamespace crm = "http://schemas.microsoft.com/crm/2006/WebServices";

        public readonly string Dir = Path.Combine(Path.GetTempPath(), "crm2onenote-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        public readonly CrmServer.Server Server;
        public List<string> Messages = new List<string>();
        public Form Form;
        public Thread Thread;

        public Session()
        {
            Directory.CreateDirectory(Dir);
            string samples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples");
            File.Copy(Path.Combine(samples, "OneNote", "sample-notebook.xml"), NotebookFile);
            Environment.SetEnvironmentVariable("ONENOTE_STANDIN_FILE", NotebookFile);
            Environment.SetEnvironmentVariable("temp", Dir);
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Url = "http://localhost:" + port;
            File.Copy(Path.Combine(samples, "CrmServer", "sample-data.xml"), CrmFile);
            Server = new CrmServer.Server(port, CrmFile);
            Server.Start();
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\CRM2OneNote");
            keyExisted = key != null;
            platformRoot = keyExisted ? key.GetValue("PlatformRoot") : null;
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CRM2OneNote").SetValue("PlatformRoot", Url + "/MSCRMServices");
        }

        // The program's registry setting as the test found it, put back on Dispose.
        readonly bool keyExisted;
        readonly object platformRoot;

        public string NotebookFile { get { return Path.Combine(Dir, "notebook.xml"); } }
        public string CrmFile { get { return Path.Combine(Dir, "crm.xml"); } }
        public XDocument Notebook { get { return XDocument.Load(NotebookFile); } }
        public XElement Crm { get { return XElement.Load(CrmFile); } }

        public XElement CrmRecord(string type, string field, string value)
        {
            return Crm.Elements(crm + type).SingleOrDefault(r => (string)r.Element(crm + field) == value);
        }

        /// <summary>
        /// The page that OneNote shows now.
        /// </summary>
        public XElement CurrentPage
        {
            get { return Notebook.Descendants(one + "Page").Single(p => p.Attribute("isCurrentlyViewed") != null); }
        }

        public void Open()
        {
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread = new Thread(() =>
            {
                Form = new InitiateProcess.CRMForm();
                Form.Shown += (s, e) => shown.Set();
                System.Windows.Forms.Application.Run(Form);
            });
            Thread.SetApartmentState(ApartmentState.STA);
            Thread.Start();
            Assert.True(shown.WaitOne(30000), "the form did not open");
        }

        public static T Control<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public T OnForm<T>(Func<T> f)
        {
            return (T)Form.Invoke(f);
        }

        public ListView List(string name)
        {
            return Control<ListView>(Form, name);
        }

        public void Select(int row)
        {
            OnForm(() => List("entityListView").Items[row].Selected = true);
        }

        /// <summary>
        /// Clicks the named button of the form and answers the dialogs it opens, one answer each
        /// time a dialog comes to the top, in order; fails on a dialog with no answer left, or an
        /// answer with no dialog.
        /// </summary>
        public void Click(string button, params Action<Form>[] answers)
        {
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            Form.BeginInvoke((Action)(() =>
            {
                try
                {
                    Button clicked = Control<Button>(Form, button);
                    for (Control c = clicked; c != null; c = c.Parent)
                        if (c is TabPage)
                            ((TabControl)c.Parent).SelectedTab = (TabPage)c;
                    clicked.PerformClick();
                }
                catch (Exception e) { error = e; }
                done.Set();
            }));
            int next = 0;
            // The dialog answered last; forgotten when it hides, so that a dialog shown again is answered again.
            Form answered = null;
            EventHandler hidden = (s, e) => { if (s == answered && !answered.Visible) answered = null; };
            DateTime deadline = DateTime.Now.AddSeconds(60);
            while (!done.WaitOne(100))
            {
                Form dialog = OnForm(() =>
                {
                    Form top = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f != Form && f.Visible);
                    if (top == answered)
                        return null;
                    answered = top;
                    if (top != null)
                    {
                        top.VisibleChanged -= hidden;
                        top.VisibleChanged += hidden;
                    }
                    return top;
                });
                if (dialog != null)
                {
                    string text = OnForm(() => Text(dialog));
                    Messages.Add(text);
                    Assert.True(next < answers.Length, "a dialog with no answer: " + text);
                    Action<Form> answer = answers[next++];
                    Form.BeginInvoke((Action)(() => answer(dialog)));
                }
                Assert.True(DateTime.Now < deadline, "the click did not end");
            }
            if (error != null)
                throw new Exception(button + " failed", error);
            Assert.Equal(answers.Length, next);
        }

        /// <summary>
        /// A message box's text (Mono keeps it in a field), or another dialog's title.
        /// </summary>
        static string Text(Form dialog)
        {
            var field = dialog.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return field != null ? (string)field.GetValue(dialog) : dialog.Text;
        }

        /// <summary>
        /// Presses the dialog's button with this text.
        /// </summary>
        public static Action<Form> Press(string text)
        {
            return f => Buttons(f).First(b => b.Text.Replace("&", "") == text).PerformClick();
        }

        /// <summary>
        /// Checks the dialog's radio button with this name and presses OK.
        /// </summary>
        public static Action<Form> Choose(string radioButton)
        {
            return f =>
            {
                Control<RadioButton>(f, radioButton).Checked = true;
                Press("OK")(f);
            };
        }

        static IEnumerable<Button> Buttons(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => (c is Button ? new[] { (Button)c } : new Button[0]).Concat(Buttons(c)));
        }

        public void Dispose()
        {
            if (Form != null && Thread.IsAlive)
                Form.Invoke((Action)Form.Close);
            if (Thread != null)
                Thread.Join(10000);
            Server.Stop();
            Directory.Delete(Dir, true);
            if (!keyExisted)
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\CRM2OneNote", false);
            else if (platformRoot == null)
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CRM2OneNote").DeleteValue("PlatformRoot", false);
            else
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CRM2OneNote").SetValue("PlatformRoot", platformRoot);
        }
    }
}
