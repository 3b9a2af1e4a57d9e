using System;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Ixvedor.Info;
using Ixvedor.Library.Controls;
using Ixvedor.Library.Performance;
using Ixvedor.Performance;
using Ixvedor.Repository;

namespace Ixvedor.Example
{
	/// <summary>
	/// An example of the libraries as a caller uses them: Ixvedor.Example.exe SMF-folder, with the
	/// sessions file of the wtsapi32 stand-in named by WTSAPI32_SESSIONS.
	/// </summary>
	public class Program
	{
		public static void Main(string[] args)
		{
			foreach (TerminalSession s in TerminalServices.ListSessions())
				Console.WriteLine("Session  {0} {1} {2} {3}\\{4} client '{5}' {6} {7}", s.SessionId, s.WinStationName, s.ConnectState, s.DomainName, s.UserName, s.ClientName, s.ClientProtocolType, s.InitialProgram);

			// SMF.log and the SamplesRepository's database are made in the working directory, where
			// FirebirdClient also finds libfbembed.so: all are kept in bin.
			DirectoryInfo smf = new DirectoryInfo(args[0]);
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			// The recording files' classes CPU and Memory, read through the SMF library.
			using (SentryAdapter adapter = new SentryAdapter(smf))
			{
				PerformanceItem[] recorded = { new PerformanceItem("CPU", "Busy"), new PerformanceItem("CPU", "Idle"), new PerformanceItem("Memory", "Free") };
				foreach (DataTable table in adapter.GetData(recorded, new DateTime(2000, 1, 1), DateTime.Now))
					foreach (DataRow row in table.Rows)
						Console.WriteLine("SMF      {0} {1:s} {2} = {3}", table.TableName, row[Data.TIME], row[Data.COUNTER], row[Data.VALUE]);
			}

			DataRepository data = new DataRepository();
			SamplesRepository samples = new SamplesRepository();
			PerformanceItem[][] items = {
				new PerformanceItem[] { new PerformanceItem("Processor", "% Processor Time", PerformanceItem.TOTAL) },
				new PerformanceItem[] { new PerformanceItem("Processor", "% User Time", PerformanceItem.ALL) } };
			ICollector[] collectors = { new WMICollector(), new PDHCollector() };
			for (int i = 0; i < collectors.Length; i++)
			{
				AutoResetEvent collected = new AutoResetEvent(false);
				collectors[i].CollectorError += delegate(ICollector c, CollectorErrorArgs a) { Console.WriteLine("Error    " + a.Message); };
				collectors[i].CollectorEvent += delegate(ICollector c, CollectorEventArgs a) { data.Add(a.Data); samples.Add(a.Data); collected.Set(); };
				foreach (PerformanceItem item in items[i])
					collectors[i].AddItem(item);
				// Rates need two readings: the first pass at Start, the second a second later.
				collectors[i].Start();
				collected.WaitOne();
				Thread.Sleep(1000);
				collectors[i].ForceCollect();
				collected.WaitOne();
				collectors[i].Stop();
				foreach (PerformanceItem item in items[i])
					foreach (PerformanceValue last in data.GetLastSample(item))
					{
						Console.WriteLine("Data     {0} = {1:0.0} at {2:T} by {3}", last, last.Value, last.Time, collectors[i].GetType().Name);
						foreach (PerformanceValue v in samples.GetAllData(last))
							Console.WriteLine("Samples  {0} = {1:0.0} at {2:T}", v, v.Value, v.Time);
					}
			}
			Console.WriteLine("Data     {0} sample(s) from {1:T}; Samples {2} batches", data.GetBigestSampleNo(), data.GetFirstStamp(), samples.GetBigestSampleNo());
			samples.Dispose();

			using (Form form = new Form())
			{
				SystemReport report = new SystemReport();
				form.Controls.Add(report);
				Console.WriteLine(report.RtfControl.Text);
			}
		}
	}
}
