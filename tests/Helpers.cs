using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvidencePrace;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace EvidencePrace.Tests
{
	/// <summary>
	/// The SQL Server stand-in, listening where BHIT.config points, on a new database with three employees.
	/// </summary>
	public sealed class Server : IDisposable
	{
		static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
		readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Process process;
		// A message box that no step answers would block the run; it ends it instead.
		System.Threading.Timer hung = new System.Threading.Timer(_ => Environment.FailFast("a test hung"), null, 60000, -1);

		public Server()
		{
			SqlConnection.ClearAllPools();
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "employees.sql"), "INSERT INTO Zamestnanci VALUES (1, 'NOV', 'Jan Novák', '1001'), (2, 'DVO', 'Eva Dvořáková', '1002'), (3, 'SVO', 'Petr Svoboda', '1003')");
			string port = ConfigInfo.GetInstance().Server.Split(',')[1];
			process = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}/stubs/sqlserver.py\" {1} \"{2}/ep.db\" \"{0}/src/schema.sql\" \"{2}/employees.sql\"", Root, port, dir))
				{ UseShellExecute = false, RedirectStandardOutput = true });
			process.StandardOutput.ReadLine();
		}

		public void Stop()
		{
			SqlHelper.Dispose();
			SqlHelper.sConn = null;
			process.Kill();
			process.WaitForExit();
			SqlConnection.ClearAllPools();
		}

		public void Dispose()
		{
			if (!process.HasExited)
				Stop();
			Directory.Delete(dir, true);
			hung.Dispose();
		}
	}

	/// <summary>
	/// Runs start on this thread and, while it runs, hands the newest open form to each step in turn,
	/// as a user answers the modal windows; returns the texts of the message boxes asked.
	/// </summary>
	public static class Ui
	{
		public static List<string> Run(Action start, params Action<Form>[] steps)
		{
			var asked = new List<string>();
			var queue = new Queue<Action<Form>>(steps);
			string left = null;
			var timer = new Timer { Interval = 150 };
			timer.Tick += delegate
			{
				if (Application.OpenForms.Count == 0)
					return;
				Form top = Application.OpenForms[Application.OpenForms.Count - 1];
				if (queue.Count > 0)
				{
					FieldInfo text = top.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					if (text != null)
						asked.Add((string)text.GetValue(top));
					Action<Form> step = queue.Dequeue();
					top.BeginInvoke((MethodInvoker)delegate { step(top); });
				}
				else if (top.Modal)
				{
					left = top.Name;
					top.DialogResult = DialogResult.Abort;
				}
			};
			timer.Start();
			start();
			timer.Dispose();
			Assert.Empty(queue);
			Assert.Null(left);
			return asked;
		}

		public static Action<Form> Answer(DialogResult result)
		{
			return f => f.DialogResult = result;
		}

		public static Action<Form> Click(string button)
		{
			return f => ((Button)f.Controls.Find(button, true)[0]).PerformClick();
		}

		public static Action<Form> Key(Keys key)
		{
			MethodInfo onKeyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
			return f => onKeyDown.Invoke(f, new object[] { new KeyEventArgs(key) });
		}

		public static Action<Form> Scan(string code)
		{
			return f => { f.Controls.OfType<TextBox>().Single().Text = code; f.DialogResult = DialogResult.OK; };
		}

		/// <summary>The table that the open list shows.</summary>
		public static DataTable Shown(Form list)
		{
			return (DataTable)((DataGrid)list.Controls.Find("empDataGrid", true)[0]).DataSource;
		}

		/// <summary>Opens the main window's list, runs the steps in it, and closes it with "< Zpět".</summary>
		public static List<string> InList(Form1 main, params Action<Form>[] steps)
		{
			return Run(Click(main, "empBtn"), steps.Concat(new[] { Click("backBtn") }).ToArray());
		}

		public static Action Click(Form form, string button)
		{
			return () => Click(button)(form);
		}
	}
}
