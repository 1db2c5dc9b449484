/*
 * Loads the employees once in the constructor and passes that one table to every list dialog, so
 * rows removed there stay removed on reopening; closing the window disposes the shared SQL helper.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

namespace EvidencePrace
{
	/// <summary>
	/// Main window: loads the employees once and opens their list on that same table.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		#region [ Private Fields ]
		private System.Windows.Forms.Button empBtn;

		private System.Data.DataTable _emp;
		#endregion

		#region [ Constructor ]
		public Form1()
		{
			InitializeComponent();
			// Because the query runs here, constructing the window throws when no server answers.
			_emp = SqlHelper.Query("SELECT vID, vZkratka, vJmeno, vConstID FROM Zamestnanci", new SqlParameter[0]);
		}
		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.empBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// empBtn
			// 
			this.empBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.empBtn.Location = new System.Drawing.Point(3, 4);
			this.empBtn.Name = "empBtn";
			this.empBtn.Size = new System.Drawing.Size(232, 32);
			this.empBtn.TabIndex = 0;
			this.empBtn.Text = "Zaměstnanci";
			this.empBtn.Click += new System.EventHandler(this.empBtn_Click);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.ClientSize = new System.Drawing.Size(238, 295);
			this.Controls.Add(this.empBtn);
			this.Name = "Form1";
			this.Text = "Evidence práce";
			this.Closed += new System.EventHandler(this.Form1_Closed);
			this.ResumeLayout(false);
		}
		#endregion

		#region [ Private Methods ]
		private void empBtn_Click(object sender, System.EventArgs e)
		{
			ZamestnanciList list = new ZamestnanciList(_emp);
			list.ShowDialog();
			// Only the dialog is disposed; _emp lives on.
			list.Dispose();
		}

		private void Form1_Closed(object sender, System.EventArgs e)
		{
			SqlHelper.Dispose();
		}
		#endregion
	}
}
