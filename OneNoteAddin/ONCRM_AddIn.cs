/*
 * Implements a OneNote add-in whose click handler opens a CRMForm on a new thread running its own
 * message loop, so OnClick returns to OneNote at once; events are acknowledged without action.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.OneNote;

namespace OneNoteAddin
{
    [Guid("BCC4D5F8-C8BB-4ae3-B0D2-5ABE67C24D80")]
    public class ONCRM_AddIn : IOneNoteAddIn
    {
        public bool OnClick([In] string strActivePageID)
        {
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(startApp));
            // Windows Forms needs a single-threaded apartment, and the state must be set before
            // Start.
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            return true;
        }

        private void startApp()
        {
            InitiateProcess.CRMForm frm = new InitiateProcess.CRMForm();

            System.Windows.Forms.Application.Run(frm);
        }

        public bool OnEvent([In] OneNoteAddIn_Event evt, [In] string strParameter)
        {
            return true;
        }
    }
}
