/*
 * Dialog that lets the user pick whether a page, section or notebook is uploaded. The radio
 * handlers keep the choice in _Scope as 1, 2 or 3. OK copies it into the Utilities object's
 * _PublishScope and Cancel writes 0 there, and Utilities.PublishNotes reads that field after the
 * dialog closes.
 */
using System;
using System.Windows.Forms;
using CRMON;

namespace crmON
{
   public class Publish : System.Windows.Forms.Form
   {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton sectionRdoBttn;
		private System.Windows.Forms.RadioButton pageRdoBttn;
		private System.Windows.Forms.Button okBttn;
		private System.Windows.Forms.Button cancelBttn;
      private System.Windows.Forms.RadioButton notebookRdoBttn;

      #region Private members

      /// <summary>
      /// Starts at 1 to match the Page button, which InitializeComponent checks by default, so OK
      /// with no change of selection publishes a page.
      /// </summary>
      private int _Scope = 1;
      private Utilities _Utils;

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
         this.groupBox1 = new System.Windows.Forms.GroupBox();
         this.notebookRdoBttn = new System.Windows.Forms.RadioButton();
         this.sectionRdoBttn = new System.Windows.Forms.RadioButton();
         this.pageRdoBttn = new System.Windows.Forms.RadioButton();
         this.okBttn = new System.Windows.Forms.Button();
         this.cancelBttn = new System.Windows.Forms.Button();
         this.groupBox1.SuspendLayout();
         this.SuspendLayout();
         // 
         // groupBox1
         // 
         this.groupBox1.Controls.Add(this.notebookRdoBttn);
         this.groupBox1.Controls.Add(this.sectionRdoBttn);
         this.groupBox1.Controls.Add(this.pageRdoBttn);
         this.groupBox1.Location = new System.Drawing.Point(11, 12);
         this.groupBox1.Name = "groupBox1";
         this.groupBox1.Size = new System.Drawing.Size(208, 52);
         this.groupBox1.TabIndex = 0;
         this.groupBox1.TabStop = false;
         this.groupBox1.Text = "What do you want to upload?";
         // 
         // notebookRdoBttn
         // 
         this.notebookRdoBttn.AutoSize = true;
         this.notebookRdoBttn.Location = new System.Drawing.Point(129, 19);
         this.notebookRdoBttn.Name = "notebookRdoBttn";
         this.notebookRdoBttn.Size = new System.Drawing.Size(72, 17);
         this.notebookRdoBttn.TabIndex = 2;
         this.notebookRdoBttn.Text = "Notebook";
         this.notebookRdoBttn.UseVisualStyleBackColor = true;
         this.notebookRdoBttn.CheckedChanged += new System.EventHandler(this.notebookRdoBttn_CheckedChanged);
         // 
         // sectionRdoBttn
         // 
         this.sectionRdoBttn.AutoSize = true;
         this.sectionRdoBttn.Location = new System.Drawing.Point(62, 19);
         this.sectionRdoBttn.Name = "sectionRdoBttn";
         this.sectionRdoBttn.Size = new System.Drawing.Size(61, 17);
         this.sectionRdoBttn.TabIndex = 1;
         this.sectionRdoBttn.Text = "Section";
         this.sectionRdoBttn.UseVisualStyleBackColor = true;
         this.sectionRdoBttn.CheckedChanged += new System.EventHandler(this.sectionRdoBttn_CheckedChanged);
         // 
         // pageRdoBttn
         // 
         this.pageRdoBttn.AutoSize = true;
         this.pageRdoBttn.Checked = true;
         this.pageRdoBttn.Location = new System.Drawing.Point(6, 19);
         this.pageRdoBttn.Name = "pageRdoBttn";
         this.pageRdoBttn.Size = new System.Drawing.Size(50, 17);
         this.pageRdoBttn.TabIndex = 0;
         this.pageRdoBttn.TabStop = true;
         this.pageRdoBttn.Text = "Page";
         this.pageRdoBttn.UseVisualStyleBackColor = true;
         this.pageRdoBttn.CheckedChanged += new System.EventHandler(this.pageRdoBttn_CheckedChanged);
         // 
         // okBttn
         // 
         this.okBttn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.okBttn.Location = new System.Drawing.Point(64, 76);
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
         this.cancelBttn.Location = new System.Drawing.Point(145, 76);
         this.cancelBttn.Name = "cancelBttn";
         this.cancelBttn.Size = new System.Drawing.Size(75, 23);
         this.cancelBttn.TabIndex = 2;
         this.cancelBttn.Text = "Cancel";
         this.cancelBttn.UseVisualStyleBackColor = true;
         this.cancelBttn.Click += new System.EventHandler(this.cancelBttn_Click);
         // 
         // Publish
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(231, 111);
         this.Controls.Add(this.cancelBttn);
         this.Controls.Add(this.okBttn);
         this.Controls.Add(this.groupBox1);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
         this.Name = "Publish";
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "Upload Notes";
         this.TopMost = true;
         this.groupBox1.ResumeLayout(false);
         this.groupBox1.PerformLayout();
         this.ResumeLayout(false);

      }

      #endregion
		
      #region Constructor

      public Publish(Utilities publishScope)
      {
         this._Utils = publishScope;

         //
         // Required for Windows Form Designer support
         //
         InitializeComponent();
      }

      #endregion

      #region Register controls

		private void pageRdoBttn_CheckedChanged(object sender, System.EventArgs e)
		{
			_Scope = 1;
		}

		private void sectionRdoBttn_CheckedChanged(object sender, System.EventArgs e)
		{
			_Scope = 2;
      }

      private void notebookRdoBttn_CheckedChanged(object sender, EventArgs e)
      {
         _Scope = 3;
      }
		
      private void okBttn_Click(object sender, System.EventArgs e)
		{
			// Closing by the title bar skips both this and Cancel, leaving _PublishScope
			// unchanged.
			_Utils._PublishScope = _Scope;
			this.Close();
		}

		private void cancelBttn_Click(object sender, System.EventArgs e)
		{
			_Utils._PublishScope = 0;
			this.Close();
		}

      #endregion

	}
}
