/*
 * Shows a fixed-size dialog listing account records by their name property and writes the chosen
 * account's id back into the UpdateCRM object passed to the constructor. The constructor stores
 * the records and that object before designer setup runs. The Load handler then fills the list box
 * in array order, so a list index is also an index into the record array. OK parses the braced id
 * text into a Guid and closes the form; with no row selected it does nothing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace crmON
{
	public class AccountList : System.Windows.Forms.Form
	{

        crmsvc_welsatia.CrmService _Service;
        /// <summary>
        /// Expected to hold DynamicEntity records, because both the Load and OK handlers cast each
        /// element to DynamicEntity.
        /// </summary>
        crmsvc_welsatia.BusinessEntity[] _DynamicEntities;
        /// <summary>
        /// Only its _AccountId field is written, and only when OK is clicked with a row selected.
        /// </summary>
        CRMON.UpdateCRM _ReturningAccountId;        

        private System.Windows.Forms.ListBox accountLstBx;
        private System.Windows.Forms.Label associateLbl;
        private System.Windows.Forms.Button okBttn;
        private System.Windows.Forms.Button cancelBttn;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        
		private System.ComponentModel.IContainer components;

        public AccountList(CRMON.UpdateCRM aid, crmsvc_welsatia.BusinessEntity[] be, crmsvc_welsatia.CrmService s)
		{

            _ReturningAccountId = aid;
            _Service = s;
            _DynamicEntities = be;
		
            //
			// Required for Windows Form Designer support
			//
			
            InitializeComponent();
		}

        private void AssociateAccount_Load(object sender, System.EventArgs e)
        {

            
            for (int i = 0; i < _DynamicEntities.Length; i++)
            {
                crmsvc_welsatia.DynamicEntity account = (crmsvc_welsatia.DynamicEntity)_DynamicEntities[i];
                accountLstBx.Items.Add(GetAcctProperty(account, "name"));
            }           
        }
        
        private void okBttn_Click(object sender, System.EventArgs e)
        {
            int index = accountLstBx.SelectedIndex;

            // SelectedIndex is -1 when nothing is chosen; returning leaves the dialog open and
            // _AccountId untouched.
            if (index < 0)
            {
                return;
            }

            crmsvc_welsatia.DynamicEntity account = (crmsvc_welsatia.DynamicEntity)_DynamicEntities[index];


            // GetAcctProperty returns the id as "{GUID}" in upper case, a form the Guid
            // constructor accepts, so the same id comes back as a Guid.
            _ReturningAccountId._AccountId = new Guid(GetAcctProperty(account, "accountid"));

            this.Close();
        }

        private string GetAcctProperty(crmsvc_welsatia.DynamicEntity de, string property)
        {
            crmsvc_welsatia.Property p = null;
            for (int i = 0; i < de.Properties.Length; i++)
            {
                if (de.Properties[i].Name == property)
                {
                    p = de.Properties[i];
                    break;
                }
            }
            // The account id is a key property and is rendered with braces in upper case; any
            // other property is read as a string property.
            if (property == "accountid")
            {
                return "{" + ((crmsvc_welsatia.KeyProperty)p).Value.Value.ToString().ToUpper() + "}";
            }
            else
            {
                return ((crmsvc_welsatia.StringProperty)p).Value;
            }

        }
        
        #region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		//Required method for Designer support - do not modify
		//the contents of this method with the code editor.

		private void InitializeComponent()
		{
		
            this.accountLstBx = new System.Windows.Forms.ListBox();
            this.associateLbl = new System.Windows.Forms.Label();
            this.okBttn = new System.Windows.Forms.Button();
            this.cancelBttn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // accountLstBx
            // 
            this.accountLstBx.FormattingEnabled = true;
            this.accountLstBx.Location = new System.Drawing.Point(12, 23);
            this.accountLstBx.Name = "accountLstBx";
            this.accountLstBx.Size = new System.Drawing.Size(268, 95);
            this.accountLstBx.TabIndex = 0;
            // 
            // associateLbl
            // 
            this.associateLbl.AutoSize = true;
            this.associateLbl.Location = new System.Drawing.Point(12, 7);
            this.associateLbl.Name = "associateLbl";
            this.associateLbl.Size = new System.Drawing.Size(55, 13);
            this.associateLbl.TabIndex = 1;
            this.associateLbl.Text = "Accounts:";
            // 
            // okBttn
            // 
            this.okBttn.Location = new System.Drawing.Point(123, 126);
            this.okBttn.Name = "okBttn";
            this.okBttn.Size = new System.Drawing.Size(75, 23);
            this.okBttn.TabIndex = 2;
            this.okBttn.Text = "OK";
            this.okBttn.UseVisualStyleBackColor = true;
            this.okBttn.Click += new System.EventHandler(this.okBttn_Click);
            // 
            // cancelBttn
            // 
            this.cancelBttn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBttn.Location = new System.Drawing.Point(205, 126);
            this.cancelBttn.Name = "cancelBttn";
            this.cancelBttn.Size = new System.Drawing.Size(75, 23);
            this.cancelBttn.TabIndex = 3;
            this.cancelBttn.Text = "Cancel";
            this.cancelBttn.UseVisualStyleBackColor = true;
            // 
            // AccountList
            // 
            this.AcceptButton = this.okBttn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBttn;
            this.ClientSize = new System.Drawing.Size(292, 161);
            this.Controls.Add(this.cancelBttn);
            this.Controls.Add(this.okBttn);
            this.Controls.Add(this.associateLbl);
            this.Controls.Add(this.accountLstBx);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccountList";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Account";
            this.Load += new System.EventHandler(this.AssociateAccount_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
