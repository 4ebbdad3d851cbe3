/*
 * Tests for the matrix maker: each test writes the fan-in, fan-out and metrics inputs into a fresh
 * temporary folder, runs the form's Make Matrix button or the readers directly, and checks the
 * .mtx files or hash tables that come back. InFolder owns the folder and the file helpers,
 * JobTests drives the form with the current directory switched to that folder, and ReaderTests
 * calls ReadFiles and ReadMetrics on their own. Matrix rows and columns are checked by name, so
 * the tests do not depend on the order in which the program lists files.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The jobs write into the current directory, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MatrixMaker.Tests
{
	/// <summary>
	/// Writes the three DepAnal inputs of a test into its own temporary folder and reads the
	/// .mtx files back; matrix numbers are mapped to names through OutFilesInMatrix.mtx.
	/// </summary>
	public abstract class InFolder : IDisposable
	{
		/// <summary>
		/// A random name under the temp path gives each test instance its own folder, so files from
		/// one test never reach another.
		/// </summary>
		protected readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		/// <summary>
		/// Captured before any test moves the current directory, so Dispose can restore it first;
		/// the folder is then no longer the current directory when it is deleted recursively.
		/// </summary>
		private readonly string startDir = Directory.GetCurrentDirectory();

		protected InFolder()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.SetCurrentDirectory(startDir);
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Lines are joined with "\n" and end with one, and the full path is returned for readers
		/// that take a path.
		/// </summary>
		protected string Write(string name, params string[] lines)
		{
			string path = Path.Combine(dir, name);
			System.IO.File.WriteAllText(path, string.Join("\n", lines) + "\n");
			return path;
		}

		/// <summary>
		/// Builds a 16-field tab-separated row with fan-out in the second field, AvgCC in the fifth
		/// and the file name last; every other field holds a fixed value.
		/// </summary>
		protected static string Metric(string fanOut, string avgCC, string name)
		{
			return "0\t" + fanOut + "\t1\t1\t" + avgCC + "\t1\t1\t1\t1\t0\t10\t1\t1\tf\tf\t" + name;
		}

		/// <summary>
		/// app.c uses big.c and lib.h, big.c uses lib.h; big.c has fan-in count 1, app.c 0.
		/// </summary>
		protected void WriteThreeFiles()
		{
			// Each entry is name, count, then the listed names, each followed by a tab, after two
			// header lines.
			Write("FanInForEachFile.ini", "Fan-in list", "FileName\tCount\tFanIns",
				"lib.h\t2\tapp.c\tbig.c\t", "big.c\t1\tapp.c\t", "app.c\t0\t");
			Write("FanOutForEachFile.ini", "Fan-out list", "FileName\tCount\tFanOuts",
				"app.c\t2\tlib.h\tbig.c\t", "big.c\t1\tlib.h\t", "lib.h\t0\t");
			Write("ManyMetrics-CC-LOC-Etc.ini", "FanIn\tFanOut\tMaxCC\tTotalCC\tAvgCC\t...\tFileName",
				Metric("2", "5", "app.c"), Metric("1", "3", "big.c"), Metric("0", "1", "lib.h"));
		}

		/// <summary>
		/// Every line must read "n - name" with n counting from 1, and the names come back in file
		/// order, which is the row and column order of every matrix.
		/// </summary>
		protected string[] Names()
		{
			string[] lines = System.IO.File.ReadAllLines(Path.Combine(dir, "OutFilesInMatrix.mtx"));
			for (int i = 0; i < lines.Length; i++)
				Assert.StartsWith((i + 1) + " - ", lines[i]);
			return lines.Select(l => l.Substring(l.IndexOf(" - ") + 3)).ToArray();
		}

		protected string[] Lines(string mtx)
		{
			return System.IO.File.ReadAllLines(Path.Combine(dir, mtx));
		}

		/// <summary>
		/// Checks every cell of a matrix file against the cell that <paramref name="expected"/>
		/// gives for its row and column names.
		/// </summary>
		protected void AssertMatrix(string mtx, Func<string, string, string> expected)
		{
			// Rows are split on single spaces, so each row must have exactly one cell per listed
			// name.
			string[] names = Names();
			string[] rows = Lines(mtx);
			Assert.Equal(names.Length, rows.Length);
			for (int r = 0; r < names.Length; r++)
				Assert.Equal(names.Select(c => expected(names[r], c)).ToArray(), rows[r].Split(' '));
		}
	}

	public class JobTests : InFolder
	{
		/// <summary>
		/// Expected cells: 1 on the diagonal, -0.1 where "row>col" is listed, 0 elsewhere.
		/// </summary>
		private static Func<string, string, string> Cells(params string[] rowToCol)
		{
			// For example, Cells("app.c>lib.h") yields "-0.1" for row app.c and column lib.h, "0"
			// for the reverse pair and "1" for app.c against itself.
			return (r, c) => r == c ? "1" : rowToCol.Contains(r + ">" + c) ? "-0.1" : "0";
		}

		/// <summary>
		/// Rows follow the fan-out lists; the importance matrix expected below is its transpose.
		/// </summary>
		private static readonly Func<string, string, string> Testability = Cells("app.c>lib.h", "app.c>big.c", "big.c>lib.h");

		private MatrixMaker PressMakeMatrix(Action<MatrixMaker> set)
		{
			// Set before the form is built, because the job writes its output into the current
			// directory.
			Directory.SetCurrentDirectory(dir);
			MatrixMaker form = new MatrixMaker();
			set(form);
			form.Show();
			// The form is shown first because PerformClick raises Click only on a button that can
			// be selected, which requires it to be visible.
			Find<Button>(form, "MakeMatrixButton").PerformClick();
			return form;
		}

		private static T Find<T>(Form form, string name) where T : Control
		{
			// Searches nested controls; a missing name throws, which fails the test.
			return (T)form.Controls.Find(name, true)[0];
		}

		[Fact]
		public void StartOpensTheWindowInTheGivenFolder()
		{
			MethodInfo main = typeof(MatrixMaker).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
			// Windows Forms needs a single-threaded apartment, so Main runs on its own STA thread
			// with the folder as its only argument.
			Thread ui = new Thread(() => main.Invoke(null, new object[] { new[] { dir } }));
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			Form form = null;
			// Polls for up to 200 × 50 ms, or 10 seconds, until the window appears.
			for (int i = 0; i < 200 && form == null; i++)
			{
				Thread.Sleep(50);
				form = Application.OpenForms.OfType<MatrixMaker>().FirstOrDefault();
			}
			Assert.NotNull(form);
			string title = null, cwd = null;
			// Title and current directory are read on the UI thread, and closing the form there is
			// what lets the thread end within the join timeout.
			form.Invoke(new Action(() =>
			{
				title = form.Text;
				cwd = Directory.GetCurrentDirectory();
				form.Close();
			}));
			Assert.True(ui.Join(10000));
			Assert.Equal("Matrix Maker v4.0", title.Trim());
			Assert.Equal(dir, cwd);
		}

		[Fact]
		public void MakeMatrixWritesTheFiveFiles()
		{
			WriteThreeFiles();
			using (MatrixMaker form = PressMakeMatrix(f => { }))
				Assert.Equal("Ready...: Matrix has been created.", Find<StatusBar>(form, "StatusBar").Text);

			string[] names = Names();
			// Sorted ordinally because the name order is not part of what is checked.
			Assert.Equal(new[] { "app.c", "big.c", "lib.h" }, names.OrderBy(n => n, StringComparer.Ordinal));
			AssertMatrix("OutImportanceMatrix.mtx", Cells("lib.h>app.c", "lib.h>big.c", "big.c>app.c"));
			AssertMatrix("OutTestabilityMatrix.mtx", Testability);
			Assert.Equal(new[] { "1", "1", "1" }, Lines("OutResultImportanceMatrix.mtx"));
			string[] betas = Lines("OutResultTestabilityMatrix.mtx");
			Assert.Equal(3, betas.Length);
			// AvgCC 5, FanOut 2: 1 + sqrt(0.25 + 0.16) / 2
			Assert.Equal(1.32015621187164, double.Parse(betas[Array.IndexOf(names, "app.c")]), 10);
		}

		[Fact]
		public void SimulateInterfaceWeighsCellsWhoseColumnFileReachesTheFanInSize()
		{
			WriteThreeFiles();
			// The settings are applied before Show, so they are in place when the button is
			// clicked.
			using (PressMakeMatrix(f =>
			{
				Find<CheckBox>(f, "SimulatInterfaceCheckBox").Checked = true;
				Find<TextBox>(f, "AlphaForInterfaceTB").Text = "0.05";
				Find<TextBox>(f, "FanInSize4InterfaceFilesTB").Text = "1";
			})) { }

			// big.c's fan-in count 1 is at the size, app.c's 0 under it; lib.h's 2 is over it but
			// its column holds no dependency.
			AssertMatrix("OutImportanceMatrix.mtx", (r, c) => r == c ? "1"
				: r == "lib.h" && c == "big.c" ? "-0.05"
				: (r == "lib.h" || r == "big.c") && c == "app.c" ? "-0.1" : "0");
			// Interface simulation leaves the testability matrix unchanged.
			AssertMatrix("OutTestabilityMatrix.mtx", Testability);
		}

		[Fact]
		public void SelfListedFileKeepsItsDiagonalAndAvgCCBelowOneCountsAsOne()
		{
			// A file listed as its own dependency, with an empty second header line.
			Write("FanInForEachFile.ini", "Fan-in list", "", "self.c\t1\tself.c\t");
			Write("FanOutForEachFile.ini", "Fan-out list", "", "self.c\t1\tself.c\t");
			Write("ManyMetrics-CC-LOC-Etc.ini", "header", Metric("0", "0.2", "self.c"));
			using (PressMakeMatrix(f => { })) { }

			// The self-dependency still leaves a single cell of 1.
			Assert.Equal(new[] { "1" }, Lines("OutImportanceMatrix.mtx"));
			Assert.Equal(new[] { "1" }, Lines("OutTestabilityMatrix.mtx"));
			// AvgCC raised to 1, FanOut 0: 1 + sqrt(0.01) / 2
			Assert.Equal(1.05, double.Parse(Lines("OutResultTestabilityMatrix.mtx")[0]), 10);
		}
	}

	public class ReaderTests : InFolder
	{
		[Fact]
		public void ListsSkipTwoHeaderLinesAndEmptyNamesAndMergeANameInBoth()
		{
			// The header lines parse as entries, so reading one would show up as a file.
			ReadFiles read = new ReadFiles();
			// The empty name between b.c and c.c is dropped, and the two header lines of each file
			// are not read as entries.
			read.ReadFanInFiles(Write("in.ini", "hdr1\t0\t", "hdr2\t0\t", "a.c\t2\tb.c\t\tc.c\t"));
			read.ReadFanOutFiles(Write("out.ini", "hdr3\t0\t", "hdr4\t0\t", "a.c\t1\tb.c\t", "d.c\t0\t"));

			// d.c appears only through the fan-out file, while a.c gathers its fan-ins and
			// fan-outs under one key.
			Assert.Equal(new[] { "a.c", "d.c" }, read.FilesHash.Keys.Cast<string>().OrderBy(n => n));
			File a = (File)read.FilesHash["a.c"];
			Assert.Equal(new[] { "b.c", "c.c" }, a.FanIns.Keys.Cast<string>().OrderBy(n => n));
			Assert.Equal(new[] { "b.c" }, a.FanOuts.Keys.Cast<string>());
			Assert.Equal(2, a.fanInSize);
			Assert.Equal(1, a.fanOutSize);
		}

		[Fact]
		public void MetricsSkipOneHeaderLineAndShortLines()
		{
			ReadMetrics read = new ReadMetrics();
			// Only the first line is treated as a header, and the third row loses its leading
			// "0\t", which leaves 15 fields, so only a.c is kept.
			Hashtable metrics = read.readMetricFile(Write("metrics.ini",
				Metric("0", "1", "hdr.c"), Metric("1", "2", "a.c"), Metric("1", "2", "short.c").Substring(2)));

			Assert.Equal(new[] { "a.c" }, metrics.Keys.Cast<string>());
		}
	}
}
