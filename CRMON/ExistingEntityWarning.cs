/*
 * Passes the user's choice back through the GetDataFromOneNote object it is given. The constructor
 * first marks the choice as cancelled, each radio button's CheckedChanged handler stores its code
 * in _Choice, and only okBttn_Click copies _Choice into _CreateEntity and clears
 * _CancelCreateUpdateForm before closing.
 */
using System;
using System.Windows.Forms;
using CRMON;

namespace ExistingContact
{
   /// <summary>
   /// Asked when the selected table already carries a crmID: create a new record (1), update (2)
   /// or delete (3) the one in CRM. The choice goes into _CreateEntity; anything but OK leaves it
   /// at 0 and sets _CancelCreateUpdateForm.
   /// </summary>
   public class ExistingEntityWarning : System.Windows.Forms.Form
   {
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.Label warningLbl;
      private System.Windows.Forms.GroupBox groupBox1;
      private System.Windows.Forms.RadioButton createRdoBttn;
      private System.Windows.Forms.RadioButton updateRdoBttn;
      private System.Windows.Forms.RadioButton deleteRdoBttn;
      private System.Windows.Forms.Button okBttn;
      private System.Windows.Forms.Button cancelBttn;

      #region Private members

      /// <summary>
      /// Starts at 2 to match updateRdoBttn, which the designer sets as checked.
      /// </summary>
      private int _Choice = 2;
      private GetDataFromOneNote _OnCrm;

      #endregion

      #region Init and Dispose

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

      private void InitializeComponent()
      {
         this.warningLbl = new System.Windows.Forms.Label();
         this.groupBox1 = new System.Windows.Forms.GroupBox();
         this.createRdoBttn = new System.Windows.Forms.RadioButton();
         this.updateRdoBttn = new System.Windows.Forms.RadioButton();
         this.deleteRdoBttn = new System.Windows.Forms.RadioButton();
         this.okBttn = new System.Windows.Forms.Button();
         this.cancelBttn = new System.Windows.Forms.Button();
         this.groupBox1.SuspendLayout();
         this.SuspendLayout();
         // 
         // warningLbl
         // 
         this.warningLbl.Location = new System.Drawing.Point(11, 9);
         this.warningLbl.Name = "warningLbl";
         this.warningLbl.Size = new System.Drawing.Size(250, 28);
         this.warningLbl.TabIndex = 0;
         this.warningLbl.Text = "This table has already been sent to CRM. What do you want to do with it?";
         // 
         // groupBox1
         // 
         this.groupBox1.Controls.Add(this.deleteRdoBttn);
         this.groupBox1.Controls.Add(this.updateRdoBttn);
         this.groupBox1.Controls.Add(this.createRdoBttn);
         this.groupBox1.Location = new System.Drawing.Point(11, 40);
         this.groupBox1.Name = "groupBox1";
         this.groupBox1.Size = new System.Drawing.Size(250, 52);
         this.groupBox1.TabIndex = 1;
         this.groupBox1.TabStop = false;
         // 
         // createRdoBttn
         // 
         this.createRdoBttn.AutoSize = true;
         this.createRdoBttn.Location = new System.Drawing.Point(6, 19);
         this.createRdoBttn.Name = "createRdoBttn";
         this.createRdoBttn.Size = new System.Drawing.Size(80, 17);
         this.createRdoBttn.TabIndex = 0;
         this.createRdoBttn.Text = "Create new";
         this.createRdoBttn.UseVisualStyleBackColor = true;
         this.createRdoBttn.CheckedChanged += new System.EventHandler(this.createRdoBttn_CheckedChanged);
         // 
         // updateRdoBttn
         // 
         this.updateRdoBttn.AutoSize = true;
         this.updateRdoBttn.Checked = true;
         this.updateRdoBttn.Location = new System.Drawing.Point(100, 19);
         this.updateRdoBttn.Name = "updateRdoBttn";
         this.updateRdoBttn.Size = new System.Drawing.Size(60, 17);
         this.updateRdoBttn.TabIndex = 1;
         this.updateRdoBttn.TabStop = true;
         this.updateRdoBttn.Text = "Update";
         this.updateRdoBttn.UseVisualStyleBackColor = true;
         this.updateRdoBttn.CheckedChanged += new System.EventHandler(this.updateRdoBttn_CheckedChanged);
         // 
         // deleteRdoBttn
         // 
         this.deleteRdoBttn.AutoSize = true;
         this.deleteRdoBttn.Location = new System.Drawing.Point(176, 19);
         this.deleteRdoBttn.Name = "deleteRdoBttn";
         this.deleteRdoBttn.Size = new System.Drawing.Size(56, 17);
         this.deleteRdoBttn.TabIndex = 2;
         this.deleteRdoBttn.Text = "Delete";
         this.deleteRdoBttn.UseVisualStyleBackColor = true;
         this.deleteRdoBttn.CheckedChanged += new System.EventHandler(this.deleteRdoBttn_CheckedChanged);
         // 
         // okBttn
         // 
         this.okBttn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.okBttn.Location = new System.Drawing.Point(105, 104);
         this.okBttn.Name = "okBttn";
         this.okBttn.Size = new System.Drawing.Size(75, 23);
         this.okBttn.TabIndex = 2;
         this.okBttn.Text = "OK";
         this.okBttn.UseVisualStyleBackColor = true;
         this.okBttn.Click += new System.EventHandler(this.okBttn_Click);
         // 
         // cancelBttn
         // 
         this.cancelBttn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.cancelBttn.Location = new System.Drawing.Point(186, 104);
         this.cancelBttn.Name = "cancelBttn";
         this.cancelBttn.Size = new System.Drawing.Size(75, 23);
         this.cancelBttn.TabIndex = 3;
         this.cancelBttn.Text = "Cancel";
         this.cancelBttn.UseVisualStyleBackColor = true;
         this.cancelBttn.Click += new System.EventHandler(this.cancelBttn_Click);
         // 
         // ExistingEntityWarning
         // 
         this.AcceptButton = this.okBttn;
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.cancelBttn;
         this.ClientSize = new System.Drawing.Size(273, 139);
         this.Controls.Add(this.cancelBttn);
         this.Controls.Add(this.okBttn);
         this.Controls.Add(this.groupBox1);
         this.Controls.Add(this.warningLbl);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
         this.Name = "ExistingEntityWarning";
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.TopMost = true;
         this.groupBox1.ResumeLayout(false);
         this.groupBox1.PerformLayout();
         this.ResumeLayout(false);

      }

      #endregion

      #region Constructor

      public ExistingEntityWarning(GetDataFromOneNote onCrm, string callingAppName)
      {
         // A null onCrm throws a NullReferenceException just below, when its flags are set.
         this._OnCrm = onCrm;
         // Counts as cancelled until OK is pressed, so closing the window cancels too.
         _OnCrm._CreateEntity = 0;
         _OnCrm._CancelCreateUpdateForm = 1;

         InitializeComponent();
         this.Text = callingAppName;
      }

      #endregion

      #region Register controls

      private void createRdoBttn_CheckedChanged(object sender, EventArgs e)
      {
         // Each handler stores its code whenever its button's Checked changes, whether the button
         // becomes checked or unchecked.
         _Choice = 1;
      }

      private void updateRdoBttn_CheckedChanged(object sender, EventArgs e)
      {
         _Choice = 2;
      }

      private void deleteRdoBttn_CheckedChanged(object sender, EventArgs e)
      {
         _Choice = 3;
      }

      private void okBttn_Click(object sender, EventArgs e)
      {
         _OnCrm._CreateEntity = _Choice;
         _OnCrm._CancelCreateUpdateForm = 0;
         // No DialogResult is set, so ShowDialog reports Cancel even after OK. The choice has to
         // be read from _CreateEntity and _CancelCreateUpdateForm.
         this.Close();
      }

      private void cancelBttn_Click(object sender, EventArgs e)
      {
         // Leaves the constructor's values in place: _CreateEntity 0 and _CancelCreateUpdateForm
         // 1.
         this.Close();
      }

      #endregion
   }
}
