using System;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Data;
using System.Runtime.Serialization;

namespace Ixvedor.Sentry
{
	/// <summary>
	/// SeNTry library functions for analysis of recording files from Symon.
	/// </summary>
    public class SMF : IDisposable
    {
		/// <summary>
		/// These column names are static, so every SMF instance shares them and the most recently
		/// constructed instance sets them for all.
		/// </summary>
		internal static string TIME;		//time column in the resulting table
		internal static string INSTANCE;	//instance column in the resulting table
		internal static string COUNTER;		//counter column in the resulting table
		internal static string VALUE;		//value column in the resulting table
		internal static string NO_INSTANCE = "";

		private FileStream logStream;						//the log file stream
		private TextWriterTraceListener smfTraceListener;	//the trace listener
		private bool disposed;								//specifies whether the object is disposed

		private DirectoryInfo directory;			//current directory to look for SMF files in
		private ArrayList smfFiles = new ArrayList();	//SeNTry files indexed
		private ArrayList erroneousFiles = new ArrayList();	//erroneous SeNTry files indexed

		private string LOGFILE = "SMF.log";		//the log file name
		private string SMF_FILE_TYPE = "*.*.SMF";//suffix to give the files

		/// <summary>
		/// </summary>
		/// <param name="dir">Directory where recording files are to be searched for.</param>
		/// <param name="timeColumn">Column name representing time in the resulting table.</param>
		/// <param name="instanceColumn">Column name representing instance in the resulting table.</param>
		/// <param name="counterColumn">Column name representing counter in the resulting table.</param>
		/// <param name="valueColumn">Column name representing value in the resulting table.</param>
		/// <param name="noInstance">Instance value given in the result where a counter has no instance (_total instance is used for the same purpose by Windows, but having this proprietary information would break the Power of SMF Analyzer observer/subject model).</param>
		public SMF(DirectoryInfo dir, string timeColumn, string instanceColumn, string counterColumn, string valueColumn, string noInstance)
		{
			// The directory is not checked here. A null or missing directory is rejected in
			// Initialize with ArgumentException, after the log file has been opened, which is then
			// closed since the caller gets no object to dispose.
			if(timeColumn == null || instanceColumn == null || counterColumn == null || valueColumn == null || noInstance == null) {
				throw new ArgumentNullException();
			}
			TIME = timeColumn;
			INSTANCE = instanceColumn;
			COUNTER = counterColumn;
			VALUE = valueColumn;
			NO_INSTANCE = noInstance;
			try {
				Directory = dir;
			} catch(ArgumentException) {
				Dispose();
				throw;
			}
		}

		~SMF() {
			Dispose(false);
		}

		/// <summary>
		/// Disposes the contents.
		/// </summary>
		public void Dispose()
		{
            Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
            if(!this.disposed) 
            {
                if(disposing)
                {
					// The log line is written before the stream is closed. Only the explicit
					// Dispose path touches logStream, because during finalization that stream may
					// already have been finalized.
					Dump("\n*** SeNTry Library Stopped at " + DateTime.Now + " ***");
					if(logStream != null) {
						logStream.Flush();
						logStream.Close();
					}
                }
            }
            this.disposed = true;
        }

		/// <summary>
		/// The global directory to look for recording files in.
		/// </summary>
		public DirectoryInfo Directory
		{
			get { 
				return directory;
			}
			set { 
				directory = value;
				// The first assignment also opens the log file. Every assignment reindexes and
				// throws if the directory is null or missing.
				Initialize();
			}
		}

		/// <summary>
		/// Gets a DataTables with data from the perfobjects.
		/// </summary>
		/// <param name="perfClass"></param>
		/// <param name="start"></param>
		/// <param name="end"></param>
		/// <returns></returns>
        public DataTable[] GetData(PerfClass[] perfClass, DateTime start, DateTime end)
		{
			if(perfClass == null) {
				throw new ArgumentNullException();
			}
			if(perfClass.Length == 0) {
				throw new ArgumentException();
			}
			// Files are reindexed before every query so that added, removed or rewritten files are
			// taken into account.
			IndexSMFFiles();

			//create new result tables
			DataTable[] result = new DataTable[perfClass.Length];
			for(int i = 0; i < perfClass.Length; i++) {
				result[i] = CreateTable(perfClass[i].Class);
			}

			//iterate through files and look for perfclasses
			foreach(SMFFile file in smfFiles) {
				PerfClass[] found = file.ContainsPerfClass(perfClass, start, end);
				if(found != null && found.Length > 0) {
					// The file fills the matching tables in result directly.
					file.GetData(found, start, end, ref result);
				}
			}

			//remove empty tables
			ArrayList data = new ArrayList();
			// Tables without rows are dropped, so the returned array can be shorter than
			// perfClass, can be empty, and its positions need not match the input order.
			foreach(DataTable table in result) {
				if(table.Rows.Count > 0) {
					data.Add(table);
				}
			}

			return (DataTable[])data.ToArray(typeof(DataTable));
		}

		/// <summary>
		/// Fetches a DataTable with data from the perfobjects.
		/// </summary>
		/// <param name="className"></param>
		/// <param name="counterName"></param>
		/// <param name="start"></param>
		/// <param name="end"></param>
		/// <returns></returns>
        public DataTable GetData(string className, string counterName, DateTime start, DateTime end)
        {
			if(className == null || counterName == null) {
				throw new ArgumentNullException();
			}

			IndexSMFFiles();

			//create a new result sheet
			DataTable result = CreateTable(className);

			//iterate through files and look for perfclass/perfcounters
			foreach(SMFFile file in smfFiles) {
				if(file.ContainsPerfCounter(className, counterName, start, end)) {
					file.GetData(className, counterName, start, end, ref result);
				}
			}
			// The table is returned even when no file held the counter, in which case it has no
			// rows.
			return result;
		}

		/// <summary>
		/// Initializes the library by searching for files in the specified directory.
		/// </summary>
		private void Initialize()
		{
			//first set out of the log to work...
			if(logStream == null) {
				// The log goes to the process working directory as it is on the first Directory
				// assignment, not to the monitored directory.
				string logFile = Environment.CurrentDirectory + "\\" + LOGFILE;
				//create or open the log file
				try {
					// FileMode.Truncate requires an existing file, so an empty one is created
					// first. Truncate then drops the previous run's log.
					if(!File.Exists(logFile)) {
						logStream = File.Create(logFile);
						logStream.Close();
					}
					// FileShare.ReadWrite lets the log be read while the library holds it open for
					// writing, and another SMF of this process open it too.
					logStream = new FileStream(logFile, FileMode.Truncate, FileAccess.Write, FileShare.ReadWrite);
					smfTraceListener = new TextWriterTraceListener(logStream);
					Dump("*** SeNTry Library Log ***\nStarted at: " + DateTime.Now + "\nSeNTry Files Directory: " + (directory != null? directory.ToString(): "null"));
				} catch(Exception e) {
					throw new SMFException("Cannot create log file: " + logFile, e);
				}
			} else {
				//not changed, allow specified directory to be null
				Dump("\nNew SeNTry Files Directory: " + (directory != null? directory.ToString(): "null"));
			}

			//verify that the specified directory exists
			if( directory == null || !directory.Exists) {
				Dump("ERROR: Directory does not exist.");
				throw new ArgumentException("Specified directory does not exist.");
			}
			IndexSMFFiles();
		}

		/// <summary>
		/// Updates the list of SMF files.
		/// </summary>
		private void IndexSMFFiles()
		{
			FileSystemInfo[] foundInfos = directory.GetFileSystemInfos(SMF_FILE_TYPE);
			//first see if any of the previously indexed files have been removed
			foreach(SMFFile file in new ArrayList(smfFiles)) {
				if(!Exists(file.FileInfo, foundInfos)) { //if we can't find it anymore
					smfFiles.Remove(file);	//remove it from the collection
					Dump( GetShortLogRecord("File removed: " + file.FileInfo.FullName) );
				}
			}
			//look for new files
			FileSystemInfo[] erroneousInfos = (FileSystemInfo[])erroneousFiles.ToArray(typeof(System.IO.FileSystemInfo));
			foreach(FileSystemInfo info in foundInfos) {
				FileInfo fi = (FileInfo)info;
				//skip files that could not be read before
				if(!Exists(fi, erroneousInfos)) {
					//look for the SMFFile with same URI
					SMFFile file = GetIndexedFile((FileInfo)info);
					
					try {
						//check if is already indexed
						if(file != null) {
							//check if it is updated
							if(UpdateFile(file)) {
								Dump( GetShortLogRecord("File updated: " + file.FileInfo.FullName) );
							}
						} else { //a new one
							//set up new SMF file object
							SMFFile newFile = new SMFFile(fi);
							smfFiles.Add(newFile);
							Dump( GetShortLogRecord("File added: " + newFile.FileInfo.FullName) );
						}
					} catch(Exception e) {	//skip if something goes wrong
						// Any failure while adding or updating a file marks it erroneous, so one
						// unreadable file does not abort indexing of the rest.
						erroneousFiles.Add(fi);
						string debugString = "";
						debugString += GetLogRecord(e.Message) + "\n" + (e.InnerException != null ? e.InnerException.Message : "");
						//print record
						if(e.InnerException is RecordException) {
							RecordException recE = (RecordException)e.InnerException;
							debugString += "\n" + recE.RecordMessage + "\n" + recE.RecordStackTrace + "\n";
							foreach(string recStr in recE.Record) {
								debugString += recStr + ", ";
							}
						}
						//print stack trace
						debugString += "\n" + e.StackTrace;
						Dump(debugString);
					}
				}
			}
		}

		/// <summary>
		/// Checks if a file with same URI exists.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="infos"></param>
		/// <returns></returns>
		private bool Exists(FileInfo info, FileSystemInfo[] infos)
		{
			foreach(FileSystemInfo current in infos) {
				FileInfo currentFile = (FileInfo)current;
				// Matching is by exact full path using ordinal string comparison.
				if( currentFile.FullName.Equals(info.FullName) ) {
					return true;
				}
			}
			return false;
		}

		private SMFFile GetIndexedFile(FileInfo info)
		{
			foreach(SMFFile current in smfFiles) {
				if(current.FileInfo.FullName.Equals(info.FullName)) {
					return current;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads file if updated and updates the file instance.
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		private bool UpdateFile(SMFFile file)
		{
			FileInfo info = file.FileInfo;

			// FileInfo caches attributes from its first access. Without Refresh, LastWriteTime
			// would never advance.
			info.Refresh();
			if(info.LastWriteTime > file.UpdateTime) {
				file.UpdateLastTime();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Creates a DataTable used for holding perf object data.
		/// </summary>
		private DataTable CreateTable(string className)
		{
			DataTable result = new DataTable(className);
			result.Columns.Add(new DataColumn(TIME, typeof(DateTime)));
			result.Columns.Add(new DataColumn(INSTANCE, typeof(string)));
			result.Columns.Add(new DataColumn(COUNTER, typeof(string)));
			// Values are stored as text, not as numbers.
			result.Columns.Add(new DataColumn(VALUE, typeof(string)));
			return result;
		}

		private string GetShortLogRecord(string content)
		{
			// The time and the content go on one line here, while GetLogRecord puts the content on
			// its own line.
			return "\n" +DateTime.Now + ": " + content; //includes a newline in the front
		}

		private string GetLogRecord(string content)
		{
			return "\n" + DateTime.Now + "\n" + content; //includes a newline in the front
		}
	
		/// <summary>
		/// Dumps information into the log file.
		/// </summary>
		/// <param name="msg"></param>
		private void Dump(string msg)
		{
			if(!logStream.CanWrite) {
				throw new ApplicationException("Can't write to the log file: " + logStream.Name);
			}

			// The global Trace listeners are swapped out briefly so the message reaches only this
			// log file. Then the previous listeners and AutoFlush setting are put back.
			lock(typeof(Trace)) 
			{
				TraceListener[] listeners = new TraceListener[Trace.Listeners.Count];
				for(int i = 0; i < Trace.Listeners.Count; i++) {
					listeners[i] = Trace.Listeners[i];
				}
				Trace.Listeners.Clear();
				bool wasAutoFlush = Trace.AutoFlush;
				Trace.Listeners.Add(smfTraceListener);
				// AutoFlush makes each line reach the file stream immediately, at the end of the log
				// that another SMF may have written to or truncated.
				Trace.AutoFlush = true;
				logStream.Seek(0, SeekOrigin.End);
				Trace.WriteLine(msg);
				Trace.Listeners.Clear();
				Trace.Listeners.AddRange(listeners);
				Trace.AutoFlush = wasAutoFlush;
			}
		}

		/// <summary>
		/// Calls to this method are removed at compile time unless DEBUG is defined.
		/// </summary>
		[Conditional("DEBUG")]
		private void DebugDump(string msg)
		{
			Console.WriteLine(msg);
		}

		private void PrintDebugInfo(SMFFile smfFile)
		{
			Console.WriteLine("__________________________________________________________________");
			Console.WriteLine(smfFile.FileInfo.ToString());
			Console.WriteLine(smfFile.Version);
			Console.WriteLine(smfFile.FirstTime);
			Console.WriteLine(smfFile.LastTime);
			PerfClass[] perfClasses = smfFile.GetPerfClasses();
			foreach(PerfClass perfClass in perfClasses) {
				Console.WriteLine(perfClass.ToString());
			}
		}
	} //class SMF

	/// <summary>
	/// Exceptions for the SMF library.
	/// </summary>
	[Serializable]
	public class SMFException : System.ApplicationException, ISerializable
	{
		public SMFException() {}
		public SMFException(string msg) : base(msg) {}
		public SMFException(string msg, Exception e) : base(msg, e) {}
		/// <summary>
		/// A [Serializable] exception needs this constructor to be deserialized.
		/// </summary>
		public SMFException(SerializationInfo info, StreamingContext context) : base(info, context) {}
		public override void GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			base.GetObjectData(info, context);
		}
	}

} //namespace Ixvedor
