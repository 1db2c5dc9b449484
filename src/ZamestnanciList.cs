/*
 * Shows a caller-supplied employee DataTable in a grid and lets the user remove rows from it,
 * either one at a time or all at once. Rows can be removed with the buttons, with F7, or by
 * scanning a code after pressing F8, and each removal first asks a Yes/No question. Because the
 * DataTable is a reference type, edits go straight into the caller's table. The grid is bound when
 * the form loads.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using BarcodeScanner;

namespace EvidencePrace
{
	/// <summary>
	/// Summary description for zamestnanciList.
	/// </summary>

	public class ZamestnanciList : System.Windows.Forms.Form
	{
		#region [ Private Fields ]
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button backBtn;
		private System.Windows.Forms.Button deleteBtn;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.DataGrid empDataGrid;
		private System.Windows.Forms.Button remAllBtn;

		private BarcodeScanner.Scanner _scanner;

		/// <summary>
		/// The table given to the constructor; every removal changes this object.
		/// </summary>
		private System.Data.DataTable _emp;
        #endregion

        #region [ Constructor/Destructor ]
        public ZamestnanciList(System.Data.DataTable employees)
		{
			InitializeComponent();
			_scanner = Scanner.getScanner();
			SqlHelper.Connect();
			_emp = employees;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
        #endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.backBtn = new System.Windows.Forms.Button();
			this.deleteBtn = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.empDataGrid = new System.Windows.Forms.DataGrid();
			this.label1 = new System.Windows.Forms.Label();
			this.remAllBtn = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// backBtn
			// 
			this.backBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.backBtn.Location = new System.Drawing.Point(3, 260);
			this.backBtn.Name = "backBtn";
			this.backBtn.Size = new System.Drawing.Size(73, 32);
			this.backBtn.TabIndex = 12;
			this.backBtn.Text = "< Zpět";
			this.backBtn.Click += new System.EventHandler(this.backBtn_Click);
			// 
			// deleteBtn
			// 
			this.deleteBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.deleteBtn.Location = new System.Drawing.Point(159, 260);
			this.deleteBtn.Name = "deleteBtn";
			this.deleteBtn.Size = new System.Drawing.Size(76, 32);
			this.deleteBtn.TabIndex = 14;
			this.deleteBtn.Text = "Odebrat";
			this.deleteBtn.Click += new System.EventHandler(this.deleteBtn_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.empDataGrid);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Location = new System.Drawing.Point(3, 4);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(232, 250);
			// 
			// empDataGrid
			// 
			this.empDataGrid.BackgroundColor = System.Drawing.Color.FromArgb(128, 128, 128);
			this.empDataGrid.Location = new System.Drawing.Point(13, 26);
			this.empDataGrid.Name = "empDataGrid";
			this.empDataGrid.Size = new System.Drawing.Size(206, 212);
			this.empDataGrid.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(3, 3);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(114, 20);
			this.label1.Text = "Zaměstnanci";
			// 
			// remAllBtn
			// 
			this.remAllBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.remAllBtn.Location = new System.Drawing.Point(81, 260);
			this.remAllBtn.Name = "remAllBtn";
			this.remAllBtn.Size = new System.Drawing.Size(72, 32);
			this.remAllBtn.TabIndex = 15;
			this.remAllBtn.Text = "Od. vše";
			this.remAllBtn.Click += new System.EventHandler(this.remAllBtn_Click);
			// 
			// ZamestnanciList
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.ClientSize = new System.Drawing.Size(238, 295);
			this.Controls.Add(this.remAllBtn);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.deleteBtn);
			this.Controls.Add(this.backBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "ZamestnanciList";
			this.Text = "ZamestnanciList";
			this.Load += new System.EventHandler(this.ZamestnanciList_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ZamestnanciList_KeyDown);
		}
		#endregion

        #region [ Private Methods ]
        private void loadDataToGridView()
		{
			// With no table or no rows, the grid is unbound and no column style is built.
			if (_emp == null || _emp.Rows.Count < 1)
			{
				empDataGrid.DataSource = null;
				return;
			}

			empDataGrid.DataSource = _emp;

			DataGridTableStyle ts = new DataGridTableStyle();

			// The style only applies if its MappingName equals the bound table's name.
			ts.MappingName = _emp.TableName;

			DataGridTextBoxColumn col;

			col = new DataGridTextBoxColumn();
			// A width of -1 hides the ID column, so the column stays bound without being shown.
			col.Width = -1;
			col.MappingName = "vID";
			col.HeaderText = "ID";
			ts.GridColumnStyles.Add(col);

			col = new DataGridTextBoxColumn();
			// The two visible columns split the grid width less 25 pixels; for a width of 206 this
			// is (206-25)/2 = 90 each, using integer division.
			col.Width = (empDataGrid.Width-25) / 2;
			col.MappingName = "vZkratka";
			col.HeaderText = "Zkratka";
			ts.GridColumnStyles.Add(col);

			col = new DataGridTextBoxColumn();
			col.Width = (empDataGrid.Width-25) / 2;
			col.MappingName = "vJmeno";
			col.HeaderText = "Jméno";
			ts.GridColumnStyles.Add(col);

			// Old styles are removed so that only this style is used.
			empDataGrid.TableStyles.Clear();
			empDataGrid.TableStyles.Add(ts);

		}

		private void backBtn_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void deleteBtn_Click(object sender, System.EventArgs e)
		{
			removeEmp();
		}

		private void ZamestnanciList_Load(object sender, System.EventArgs e)
		{
			loadDataToGridView();
		}
        #endregion
        #region [ Private Methods ]
        private void removeEmp()
		{
			// The current row index starts at 0 and can be -1 when nothing is selected, so
			// out-of-range values are ignored.
			if ( empDataGrid.CurrentRowIndex < 0 || // 0 Index based
				empDataGrid.CurrentRowIndex >= _emp.Rows.Count ) return;

			// The index is a position in the table's DefaultView, the view the grid shows, so the
			// row is found through that view.
			DialogResult	btnPressed = MessageBox.Show("Chcete opravdu odstranit zaměstnance "+_emp.DefaultView[empDataGrid.CurrentRowIndex].Row["vZkratka"].ToString()+"?", "Dotaz", 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, 
				MessageBoxDefaultButton.Button1);
			if (btnPressed == DialogResult.Yes)
			{
				_emp.Rows.Remove(_emp.DefaultView[empDataGrid.CurrentRowIndex].Row);
			}

		}

		private void remAllBtn_Click(object sender, System.EventArgs e)
		{
			DialogResult btnPressed = MessageBox.Show("Chcete opravdu odstranit všechny zaměstnance?", "Dotaz", 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button1);
			if (btnPressed == DialogResult.Yes)
			{
				// Clear removes every row but keeps the columns.
				_emp.Clear();
			}

		}

		private void barcodeReaded(string code)
		{
			// Hash needed for hand barcode scanner

			if(String.IsNullOrEmpty(code)) return;

			// Only codes that start with '#' are used. The text after it is compared with vZkratka
			// and vConstID, so "#AB" matches "AB".
			if (code[0] != '#') return;
			
			foreach (DataRow row in _emp.Rows)
			{
				if (row["vZkratka"].ToString() == code.Substring(1) ||
					row["vConstID"].ToString() == code.Substring(1))
				{
					DialogResult btnPressed = MessageBox.Show(
						"Chcete opravdu odstranit zaměstnance "+
						row["vJmeno"].ToString()+"?", "Dotaz", 
						MessageBoxButtons.YesNo, MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button1);
					if (btnPressed == DialogResult.Yes)
					{
						_emp.Rows.Remove(row);
						// Leaving the loop right after Remove stops the foreach from going on over
						// a collection that has just changed. If the user answers No, later
						// matching rows are still offered.
						break;
					}//if()

				}//if()

			}//foreach(DataRow row in _emp.Rows)

		}

		private void ZamestnanciList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// KeyPreview is set, so the form gets these keys before the grid does.
			switch(e.KeyValue)
			{
				case (int)Keys.F8:
				{
					// Barcode
					string code;
					// The code is only handled when StartScan reports success.
					if (_scanner.StartScan(out code))
					{
						barcodeReaded(code);
					} //if (_scanner.StartScan(out code))

					break;
				}//case (int)Keys.F8:
				case (int)Keys.F7:
				{
					// Remove Employee

					removeEmp();

					break;
				}
				case (int)Keys.F6:
				{
					// Escape
					this.Close();
					break;
				}
			}//switch(e.KeyValue)

		}
        #endregion
    }//public class zamestnanciList : System.Windows.Forms.Form
}
