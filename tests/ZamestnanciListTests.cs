/*
 * Drives the employee list dialog through the Ui helpers. Each test builds a Server and a shown
 * Form1, opens the list, and replays clicks, keys, scans and message-box answers in order. The
 * list edits the very table the main window holds, so checks on that table see every removal.
 * Dispose closes the window before disposing the server.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace EvidencePrace.Tests
{
	public class ZamestnanciListTests : IDisposable
	{
		readonly Server server = new Server();
		readonly Form1 main = new Form1();
		DataTable shown;

		public ZamestnanciListTests()
		{
			main.Show();
		}

		public void Dispose()
		{
			main.Close();
			server.Dispose();
		}

		[Fact]
		public void OdebratAndF7AskAboutTheCurrentRowAndYesRemovesIt()
		{
			// Sorted as by a click on the Zkratka header, the current row is DVO, not the table's first row.
			var asked = Ui.InList(main,
				f => { shown = Ui.Shown(f); shown.DefaultView.Sort = "vZkratka"; ((DataGrid)f.Controls.Find("empDataGrid", true)[0]).CurrentRowIndex = 0; },
				Ui.Click("deleteBtn"), Ui.Answer(DialogResult.Yes),
				Ui.Key(Keys.F7), Ui.Answer(DialogResult.No));
			// The deleteBtn question names DVO, the current row of the sorted view. F7 then asks
			// about NOV, and the No answer keeps it.
			Assert.Equal(new[] { "Chcete opravdu odstranit zaměstnance DVO?", "Chcete opravdu odstranit zaměstnance NOV?" }, asked);
			Assert.Equal(new object[] { "NOV", "SVO" }, new[] { shown.Rows[0]["vZkratka"], shown.Rows[1]["vZkratka"] });
			Assert.Equal(2, shown.Rows.Count);
		}

		[Fact]
		public void OdVseEmptiesTheListOnlyOnYes()
		{
			int afterNo = 0;
			Ui.InList(main, f => shown = Ui.Shown(f),
				Ui.Click("remAllBtn"), Ui.Answer(DialogResult.No), f => afterNo = shown.Rows.Count,
				Ui.Click("remAllBtn"), Ui.Answer(DialogResult.Yes));
			Assert.Equal(3, afterNo);
			Assert.Equal(0, shown.Rows.Count);
		}

		[Fact]
		public void ScannedBadgeAsksAboutTheEmployeeByZkratkaOrConstId()
		{
			var asked = Ui.InList(main, f => shown = Ui.Shown(f),
				Ui.Key(Keys.F8), Ui.Scan("1001"),
				Ui.Key(Keys.F8), Ui.Scan(""),
				Ui.Key(Keys.F8), Ui.Answer(DialogResult.Cancel),
				Ui.Key(Keys.F8), Ui.Scan("#NOV"), Ui.Answer(DialogResult.Yes),
				Ui.Key(Keys.F8), Ui.Scan("#1003"), Ui.Answer(DialogResult.Yes));
			// Only the two #-prefixed scans lead to a question: #NOV matches by vZkratka and #1003
			// by vConstID, and each Yes removes that employee.
			Assert.Equal(new[] { "Chcete opravdu odstranit zaměstnance Jan Novák?", "Chcete opravdu odstranit zaměstnance Petr Svoboda?" }, asked);
			Assert.Equal("DVO", shown.Rows[0]["vZkratka"]);
			Assert.Equal(1, shown.Rows.Count);
		}

		[Fact]
		public void ZpetAndF6CloseTheListAndTheMainWindowKeepsTheRemovals()
		{
			int reopened = 0;
			Ui.Run(Ui.Click(main, "empBtn"), f => Ui.Shown(f).Rows.RemoveAt(0), Ui.Key(Keys.F6));
			Ui.InList(main, f => reopened = Ui.Shown(f).Rows.Count);
			// F6 closes the list like the Zpět button, and reopening shows the row that was
			// removed before closing.
			Assert.Equal(2, reopened);
		}
	}
}
