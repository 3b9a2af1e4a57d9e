using System;
using System.IO;
using System.Collections;
using System.Data;

namespace Ixvedor.Sentry
{
	internal class SMFFile
	{
		bool compression;
		int gmt;
		FileInfo fileInfo;
		string version; // version of this file
		ArrayList classes = new ArrayList(); // discovered classes
		char[] splitChar = {','};
		DateTime firstTime = DateTime.MinValue;
		DateTime lastTime = DateTime.MinValue;
		DateTime updateTime = DateTime.MinValue;

		internal SMFFile(FileInfo info)
		{
			this.fileInfo = info;
			Initialize();
		}

		internal FileInfo FileInfo
		{
			get
			{
				return fileInfo;
			}
		}

		internal string Version
		{
			get
			{
				return version;
			}
		}

		private void Initialize()
		{
			StreamReader sr = null;
			try
			{
	
				sr = new StreamReader(new FileStream(FileInfo.FullName,FileMode.Open,FileAccess.Read));
				FastRecord rec = new FastRecord ();
				bool firstLine = true;
				bool firstToken = true;
				string s = sr.ReadLine();
				while(s!=null)
				{
					rec.Content=s.Split(splitChar);

					#region validate the record format
					// The separator is picked from the first line only: fewer than 15 comma fields
					// means tab is tried, and is then used for every later line and read.
					if (firstToken)
					{	
						// get the split character
						if (rec.Content.Length<15)
						{
							// try a different split character
							splitChar=new char[]{'\t'};
							rec.Content=s.Split(splitChar);
							if (rec.Content.Length<15)
							{
								throw new SMFException("File "+FileInfo.ToString()+"\n"+
									"File record values can be separated only by comma or tab characters.");
							}
						}						
						firstToken=false;
					}
					#endregion

					#region validate the file version
					// Compression must be set before any other field is read, because it changes
					// every field's position in the record.
					if (firstLine)
					{
						version = rec.Version;
						if (version.Equals("2.2.2"))
						{
							// file has compression
							compression = true;
						}
						else if (version.Equals("2.2.1"))						
						{
							// file has no compression
							compression = false;
						}
						else
						{
							throw new SMFException("File "+FileInfo.ToString()+"\n"+
								"Record version '"+version+"' is not supported.\n"+
								rec.ToString());
						}
						rec.Compression  = compression;
						firstLine = false;
						// Times are stored in UTC by subtracting this hour offset from each record
						// time.
						gmt = rec.GMT;
					}

					#endregion

					// The first data record ends the config section, so class definitions after it
					// are never seen.
					if (rec.IsData) 
					{
						// we've begun the data section of the file (no more config records)
						firstTime = rec.Time.AddHours(-gmt);
						break;
					}

					#region process class definition records
					PerfClass cls = rec.GetPerfClass ();
					if (cls!=null)
					{
						//tell the perfclass what kind of performance object it is
						classes.Add (cls);
						cls.IsMultiInstance = rec.IsMultiInstance;
					}
					#endregion

					s=sr.ReadLine(); //next line of the file	
				}
				// Reads the file again to find the last data record, which may be the first one.
				sr.Close();
				UpdateLastTime (null);

				if (classes.Count==0)
				{
					throw new SMFException("File "+FileInfo.ToString()+". \nThe file does not contain the discovery records. Please enable them.");
				}

			}
			catch(Exception e)
			{
				if (sr!=null) sr.Close();
				throw new SMFException ("An error was encountered while processing the file "+FileInfo.ToString(), e);
			}
		}

		internal DateTime FirstTime
		{
			get
			{
				return firstTime;
			}
		}

		internal DateTime LastTime
		{
			get
			{
				return lastTime;
			}
		}

		internal DateTime UpdateTime
		{
			get
			{
				return updateTime;
			}
		}

		private DateTime UpdateLastTime(StreamReader sr)
		{
			if (sr==null)
			{
				sr = new StreamReader(new FileStream(FileInfo.FullName,FileMode.Open,FileAccess.Read));
			}

			// if the file is large, start the search near its end
			Stream s = sr.BaseStream;
			// Only the last MAX_LINE bytes are scanned, so the final data record must start within
			// that tail.
			if (s.Length>MAX_LINE) 
			{
				s.Seek(s.Length-MAX_LINE,SeekOrigin.Begin);
				// Text the reader buffered before the seek would otherwise be read first.
				sr.DiscardBufferedData();
				// Discards the line cut by the seek, which would otherwise be parsed as a broken
				// record.
				sr.ReadLine(); //read a line so we don't get partial record
			}
			Record rec = null;

			// Read in timed records till the latest record
			try
			{
				for (string s1 = sr.ReadLine();s1!=null;s1 = sr.ReadLine())
				{
					Record r = new Record (s1.Split(splitChar),compression);
					if (r.IsData) 
					{
						rec=r;
					}
				}
			}
			finally
			{
				sr.Close();
			}

			if (rec==null) 
			{
				throw new SMFException("Last data record could not be found in file "+FileInfo.ToString());
			}

			// Leaves lastTime unchanged if no data record is found, since the exception is thrown
			// first.
			lastTime = rec.Time.AddHours(-gmt);
			updateTime = DateTime.Now;
			return lastTime;
		}

		/// <summary>
		/// Reopens the file so a file that is still growing can report a newer end time.
		/// </summary>
		internal DateTime UpdateLastTime()
		{
			return UpdateLastTime(null);
		}

		internal PerfClass GetPerfClass(string name)
		{
			if (name==null) 
			{
				return null;
			}
			foreach (PerfClass pc in classes)
			{
				if (pc.IsClass(name))
				{
					return pc;
				}
			}
			return null;
		}

		internal PerfClass[] GetPerfClasses()
		{
			return (PerfClass[])classes.ToArray (typeof(PerfClass));
		}

		internal PerfClass GetPerfClass(string className,string counterName)
		{
			PerfClass pc = GetPerfClass (className);
			if (pc==null) 
			{
				return null;
			}

			if (pc.Contains(counterName)) 
			{
				return pc;
			}
			return null;
		}

		/// <summary>
		/// Returns true of the performance counter is contained in this file.
		/// </summary>
		internal bool ContainsPerfCounter(string className,string counterName,DateTime start,DateTime end)
		{
			//return false if the collections dates do not match
			if (start>this.LastTime || end < this.FirstTime)
				return false;
			return GetPerfClass(className,counterName)!=null;
		}


		/// <summary>
		/// Returns a subset of performance counters that are contained in this file.
		/// </summary>
		internal PerfClass[] ContainsPerfClass(PerfClass [] perfClass,DateTime start,DateTime end)
		{
			//return null if the collections dates do not match
			if (start>this.LastTime || end < this.FirstTime)
				return null;
			ArrayList arr = new ArrayList();
			foreach (PerfClass pref in perfClass)
			{
				if (pref==null)
				{
					throw new ArgumentNullException();
				}
				// A class missing from this file is skipped; counters it doesn't hold are dropped,
				// and a class with none left is left out.
				if (GetPerfClass(pref.Class)!=null)
				{
					ArrayList counters = new ArrayList();
					foreach (string cntr in pref.Counters)
					{
						if (ContainsPerfCounter (pref.Class,cntr,start,end))
						{
							counters.Add (cntr);
						}
					}
					if (counters.Count>0)
					{
						arr.Add (new PerfClass(pref.Class,counters));
						((PerfClass)arr[arr.Count-1]).IsMultiInstance = GetPerfClass(pref.Class).IsMultiInstance;
					}
				}
			}
			return (PerfClass [])arr.ToArray (typeof(PerfClass));
		}

		/// <summary>
		/// A class's rows go to the table of its name; only the first class with a matching name
		/// receives a record.
		/// </summary>
		internal void GetData(PerfClass [] perfClass,DateTime start, DateTime end,ref DataTable [] tables)
		{
			StreamReader sr = new StreamReader(new FileStream(FileInfo.FullName,FileMode.Open,FileAccess.Read));
			try
			{
				FastRecord fr = new FastRecord();
				string s = sr.ReadLine();
				while(s!=null)
				{
					fr.Content=s.Split(splitChar);
					fr.Compression  = compression;

					if (fr.IsData)
					{
						DateTime dt = fr.Time.AddHours(-gmt);
						// Both window ends are inclusive.
						if (!(dt<start) && !(dt>end))
						{
							for (int i=0;i<perfClass.Length;i++)
							{
								PerfClass pref = perfClass[i];
								if (fr.Class.Equals(pref.Class))
								{
									// parse this record
									int t = 0;
									while (!tables[t].TableName.Equals(pref.Class)) t++;
									DataTable data = tables[t];
									foreach (string cntr in pref.Counters)
									{
										DataRow row = data.NewRow();
										row[SMF.TIME]=dt;
										if (pref.IsMultiInstance) 
										{
											row[SMF.INSTANCE]=fr.GetInstance();
										}
										else
										{
											row[SMF.INSTANCE]=SMF.NO_INSTANCE;
										}
										row[SMF.COUNTER]=cntr;
										// The value is found by the counter's position in the file's class definition.
										row[SMF.VALUE]=fr.GetCounterValueAt(GetPerfClass(pref.Class).Counters.IndexOf(cntr));
										data.Rows.Add(row);
									}
									break;
								}
							}
						}
					}

					//next round
					s=sr.ReadLine();
				}
			}
			finally
			{
				sr.Close();
			}
		}

		internal void GetData(string className,string counterName,DateTime start, DateTime end, ref DataTable table)
		{
			StreamReader sr = new StreamReader(new FileStream(FileInfo.FullName,FileMode.Open,FileAccess.Read));
			try
			{
				PerfClass pref = GetPerfClass(className);
				// parse this record
				int counterIndex = pref.Counters.IndexOf(counterName);
				FastRecord fr = new FastRecord();
				string s = sr.ReadLine();
				while(s!=null)
				{
					fr.Content=s.Split(splitChar);
					fr.Compression=compression;

					if (fr.IsData && fr.Class.Equals(className))
					{
						DateTime dt = fr.Time.AddHours(-gmt);
						if (!(dt<start) && !(dt>end))
						{
							DataRow row = table.NewRow();
							row[SMF.TIME]=dt;
							if (pref.IsMultiInstance) 
							{
								row[SMF.INSTANCE]=fr.GetInstance();
							}
							else
							{
								row[SMF.INSTANCE]=SMF.NO_INSTANCE;
							}
							row[SMF.COUNTER]=counterName;
							row[SMF.VALUE]=fr.GetCounterValueAt(counterIndex);
							table.Rows.Add(row);
						}
					}

					//next round
					s=sr.ReadLine();
				}
			}
			finally
			{
				sr.Close();
			}
		}

		static readonly int MAX_LINE=8192;



	}
}
