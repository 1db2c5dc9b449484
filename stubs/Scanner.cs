// Stand-in for the handheld terminal's barcode scanner, a device that this machine lacks:
// StartScan asks for the code in a small input box, where it is typed as the hand scanner types it.
using System.Windows.Forms;

namespace BarcodeScanner
{
	public class Scanner
	{
		private static Scanner _scanner;

		public static Scanner getScanner()
		{
			if (_scanner == null)
				_scanner = new Scanner();
			return _scanner;
		}

		/// <summary>
		/// OK gives true and the typed code; Cancel gives false.
		/// </summary>
		public bool StartScan(out string code)
		{
			Form box = new Form();
			TextBox codeBox = new TextBox();
			Button okBtn = new Button();
			Button cancelBtn = new Button();
			codeBox.SetBounds(3, 4, 232, 24);
			okBtn.SetBounds(3, 32, 114, 28);
			okBtn.Text = "OK";
			okBtn.DialogResult = DialogResult.OK;
			cancelBtn.SetBounds(121, 32, 114, 28);
			cancelBtn.Text = "Zrušit";
			cancelBtn.DialogResult = DialogResult.Cancel;
			box.Text = "Skener";
			box.ClientSize = new System.Drawing.Size(238, 64);
			box.Controls.AddRange(new Control[] { codeBox, okBtn, cancelBtn });
			box.AcceptButton = okBtn;
			box.CancelButton = cancelBtn;
			bool scanned = box.ShowDialog() == DialogResult.OK;
			code = codeBox.Text;
			box.Dispose();
			return scanned;
		}
	}
}
