/*
 * Exercises the static SqlHelper against a test Server: the main window's employee load, parameter
 * binding, error handling and reconnection. Each test wraps its work in a using block so the
 * server is disposed afterwards.
 */
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Xunit;

namespace EvidencePrace.Tests
{
	public class SqlHelperTests
	{
		[Fact]
		public void MainWindowListsTheDatabasesEmployees()
		{
			using (new Server())
			{
				var main = new Form1();
				main.Show();
				DataTable shown = null;
				Ui.InList(main, f => shown = Ui.Shown(f));
				main.Close();
				// Closing the main window must have closed the shared connection through
				// Form1_Closed.
				Assert.Equal(ConnectionState.Closed, SqlHelper.sConn.State);
				// Values come in the order of Form1's SELECT list: vID, vZkratka, vJmeno,
				// vConstID.
				Assert.Equal(new object[] { 1, "NOV", "Jan Novák", "1001" }, shown.Rows[0].ItemArray);
				Assert.Equal(3, shown.Rows.Count);
			}
		}

		[Fact]
		public void QueryBindsParametersAndInsertQueryRunsThroughProcInsert()
		{
			using (new Server())
			{
				SqlHelper.insertQuery("INSERT INTO Zamestnanci VALUES (4, 'KRA', 'Jana Králová', '1004')");
				DataTable found = SqlHelper.Query("SELECT vJmeno FROM Zamestnanci WHERE vZkratka = @z OR vID = @id",
					new[] { new SqlParameter("@z", "KRA"), new SqlParameter("@id", 1) });
				// The two parameters bind separately: @z matches the inserted KRA row and @id the
				// existing row 1.
				Assert.Equal(new[] { "Jan Novák", "Jana Králová" }, new[] { found.Rows[0][0], found.Rows[1][0] });
				Assert.Equal(2, found.Rows.Count);
			}
		}

		[Fact]
		public void BadQueryShowsChybaAndGivesAnEmptyTable()
		{
			using (new Server())
			{
				DataTable dt = null;
				var asked = Ui.Run(() => dt = SqlHelper.Query("SELECT nic FROM Zamestnanci", new SqlParameter[0]), Ui.Answer(DialogResult.OK));
				// A failed Query shows a message starting with CHYBA: and returns an empty table
				// instead of throwing; the OK answer dismisses that box.
				Assert.StartsWith("CHYBA:no such column: nic", asked[0]);
				Assert.Equal(0, dt.Rows.Count);
			}
		}

		[Fact]
		public void ConfigQueryGivesATableOrNullAndLeavesTheSharedConnectionOpen()
		{
			using (new Server())
			{
				DataTable dt = SqlHelper.ConfigQuery("SELECT vZkratka FROM Zamestnanci WHERE vConstID = @c", new[] { new SqlParameter("@c", "1002") });
				Assert.Equal("DVO", dt.Rows[0][0]);
				Assert.Equal(ConnectionState.Open, SqlHelper.sConn.State);
				// A failing ConfigQuery gives null rather than an empty table.
				Assert.Null(SqlHelper.ConfigQuery("SELECT nic FROM Zamestnanci", new SqlParameter[0]));
				Assert.Equal(ConnectionState.Open, SqlHelper.sConn.State);
			}
		}

		[Fact]
		public void TestReopensFromTheConnectionStringUntilTheServerIsGone()
		{
			using (var server = new Server())
			{
				SqlHelper.Connect();
				Assert.True(SqlHelper.Test());
				server.Stop();
				// Once the server is stopped, Test returns false instead of throwing.
				Assert.False(SqlHelper.Test());
			}
		}
	}
}
