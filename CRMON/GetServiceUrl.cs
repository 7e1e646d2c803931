/*
 * Dialog that asks for the base URL of a CRM server and hands the result back through the
 * GetDataFromCrm object given to the constructor. OK saves a PlatformRoot value under
 * Software\<product name> in the current user's registry. It also sets that object's
 * _CrmWebServiceRootUrl to the URL plus "MSCRMServices/2006/". Cancel sets it to an empty string.
 * Closing by the title bar runs neither handler, so the field keeps whatever it held.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using CRMON;

namespace crmON
{
	/// <summary>
	/// This form is used retrieve the URL of the server the CRM service calculation is on.
	/// </summary>

   public class GetServiceUrl : Form
   {
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.Button okBttn;
      private System.Windows.Forms.Button cancelBttn;
      private System.Windows.Forms.TextBox urlTxtBx;
      private System.Windows.Forms.Label serviceLbl;

      /// <summary>
      /// Disposes of any members held in the form.
      /// </summary>
      /// <param name="disposing">Determines if the form should actually be disposed.</param>

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null)
            {
               components.Dispose();
            }
         }

         base.Dispose(disposing);
      }

      #region Constructor

      /// <summary>
      /// Default constructor. Initializes the form and takes in the object used to pass back
      /// the URL.
      /// </summary>
      /// <param name="url">A GetDataFromCrm object that is used to receive
      /// the URL to the CRM service calculation from this form.</param>     

      public GetServiceUrl(GetDataFromCrm url)
      {
         this._ReturningUrl = url;
         InitializeComponent();
      }

      #endregion

      /// <summary>
      /// Shared with the caller: both button handlers write into it, and OK also reads its
      /// _ProductName to name the registry key.
      /// </summary>
      private GetDataFromCrm _ReturningUrl;

      #region Init and Dispose

		private void InitializeComponent()
      {
         this.okBttn = new System.Windows.Forms.Button();
         this.cancelBttn = new System.Windows.Forms.Button();
         this.urlTxtBx = new System.Windows.Forms.TextBox();
         this.serviceLbl = new System.Windows.Forms.Label();
         this.SuspendLayout();
         // 
         // okBttn
         // 
         this.okBttn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.okBttn.Location = new System.Drawing.Point(205, 51);
         this.okBttn.Name = "okBttn";
         this.okBttn.Size = new System.Drawing.Size(75, 23);
         this.okBttn.TabIndex = 1;
         this.okBttn.Text = "OK";
         this.okBttn.UseVisualStyleBackColor = true;
         this.okBttn.Click += new System.EventHandler(this.okBttn_Click);
         // 
         // cancelBttn
         // 
         this.cancelBttn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.cancelBttn.Location = new System.Drawing.Point(286, 51);
         this.cancelBttn.Name = "cancelBttn";
         this.cancelBttn.Size = new System.Drawing.Size(75, 23);
         this.cancelBttn.TabIndex = 2;
         this.cancelBttn.Text = "Cancel";
         this.cancelBttn.UseVisualStyleBackColor = true;
         this.cancelBttn.Click += new System.EventHandler(this.cancelBttn_Click);
         // 
         // urlTxtBx
         // 
         this.urlTxtBx.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.urlTxtBx.Location = new System.Drawing.Point(15, 25);
         this.urlTxtBx.Name = "urlTxtBx";
         this.urlTxtBx.Size = new System.Drawing.Size(346, 20);
         this.urlTxtBx.TabIndex = 0;
         this.urlTxtBx.Text = "http://";
         // 
         // serviceLbl
         // 
         this.serviceLbl.AutoSize = true;
         this.serviceLbl.Location = new System.Drawing.Point(12, 9);
         this.serviceLbl.Name = "serviceLbl";
         this.serviceLbl.Size = new System.Drawing.Size(299, 13);
         this.serviceLbl.TabIndex = 3;
         this.serviceLbl.Text = "Please enter the URL to the CRM service you wish to access:";
         // 
         // GetServiceUrl
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(373, 83);
         this.Controls.Add(this.serviceLbl);
         this.Controls.Add(this.urlTxtBx);
         this.Controls.Add(this.cancelBttn);
         this.Controls.Add(this.okBttn);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
         this.Name = "GetServiceUrl";
         this.ShowIcon = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "Enter the URL for your CRM service";
         this.ResumeLayout(false);
         this.PerformLayout();
      }


      #endregion

      #region Register controls

      private void cancelBttn_Click(object sender, System.EventArgs e)
		{
			_ReturningUrl._CrmWebServiceRootUrl = "";
			this.Close();
		}

		private void okBttn_Click(object sender, System.EventArgs e)
		{
			if(urlTxtBx.Text == "")
			{
				MessageBox.Show("Please enter a URL!", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// Set up custom entry into the registry for the URL
			RegistryKey crmKey = Registry.CurrentUser.CreateSubKey(@"Software\" + _ReturningUrl._ProductName);

			crmKey.SetValue("PlatformRoot", urlTxtBx.Text.TrimEnd('/') + "/MSCRMServices");
			crmKey.Close();

			// Check to see if the last character is a "/" and handle appropriately
			bool isLastCharSlash = urlTxtBx.Text.EndsWith("/");

			if (!isLastCharSlash)
            {
               _ReturningUrl._CrmWebServiceRootUrl = string.Format("{0}2006/", urlTxtBx.Text + "/MSCRMServices/");
			}
			else
			{
               _ReturningUrl._CrmWebServiceRootUrl = string.Format("{0}2006/", urlTxtBx.Text + "MSCRMServices/");
			}

			this.Close();
		}

      #endregion
   }
}
