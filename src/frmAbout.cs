/*
 * A fixed About dialog whose OK button both accepts and cancels it, and whose label shows the
 * application's product name and version.
 */
using System;
using System.Windows.Forms;

namespace DllRegister
{
	public class frmAbout : Form
	{
		private Label lblProduct;
		private Button btnOK;

		private void InitializeComponent() {
			this.lblProduct = new Label();
			this.btnOK = new Button();
			this.SuspendLayout();
			// 
			// lblProduct
			// 
			this.lblProduct.Location = new System.Drawing.Point(12, 12);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(196, 30);
			this.lblProduct.TabIndex = 0;
			this.lblProduct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(72, 50);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			// 
			// frmAbout
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(220, 85);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.btnOK);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAbout";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About Dll Register";
			this.ResumeLayout(false);
		}

		public frmAbout() {
			InitializeComponent();
			lblProduct.Text = Application.ProductName + " " + Application.ProductVersion;
		}
	}
}
