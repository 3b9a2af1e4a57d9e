/*
 * Reads the fields of one split SMF line on demand, and Index maps each 1-based logical field
 * number to an array position that depends on compression. Each integer field is parsed once and
 * cached. Records with OID 0 are configuration, type 5 among them defining a class; a positive OID
 * marks data. FastRecord reuses one instance per line by swapping content and clearing the caches.
 */
using System;
using System.Collections;
using System.Text;

//Record classes
namespace Ixvedor.Sentry
{
	//Internal class
	internal class Record
	{
		/// <summary>
		/// Retains all the data from a single line of the CSV file.
		/// </summary>
		protected string [] content;
		protected bool compression;

		/// <summary>
		/// Int32.MinValue marks a field as not yet parsed; a field that truly holds that value is
		/// parsed again on each read.
		/// </summary>
		protected int oid = Int32.MinValue;
		protected int type = Int32.MinValue;
		
		protected DateTime time = DateTime.MinValue;
		protected int seq = Int32.MinValue;
		protected int gmt = Int32.MinValue;

		protected int triplets = Int32.MinValue;
		protected int field19 = Int32.MinValue;
		protected int field20 = Int32.MinValue;
		protected int field21 = Int32.MinValue;

		protected Record()
		{
		}
	
		internal Record(string [] content,bool comp)
		{
			this.content=content;
			this.compression = comp;
		}


		public string Version
		{
			get
			{
				return content[Index(1)];
			}
		}

		public int OID
		{
			get
			{
				if (oid==Int32.MinValue)
				{
					oid=GetInt32Content(Index(4));
				}
				return oid;
			}
		}

		public int Type
		{
			get
			{
				// Type is parsed only for configuration records; for data records it stays
				// Int32.MinValue.
				if (OID==0 && type==Int32.MinValue)
				{
					type=GetInt32Content(Index(5));
				}
				return type;
			}
		}

		public string Name
		{
			get
			{
				if (OID!=0) 
				{
					return content[Index(3)];
				}
				return null;
			}
		}

		public string Class
		{
			get
			{
				if (OID==0)
				{
					// Configuration records carry the class name in field 17, while data records
					// use their name in field 3.
					return content[Index(17)];
				}
				return Name;
			}
		}


		public DateTime Time
		{
			get
			{
				if (time==DateTime.MinValue)
				{
					time=new DateTime (
						GetInt32Content(Index(8)),
						GetInt32Content(Index(9)),
						GetInt32Content(Index(10)),
						GetInt32Content(Index(11)),
						GetInt32Content(Index(12)),
						GetInt32Content(Index(13)),
						GetInt32Content(Index(14)));
				}
				return time;
			}
		}

		public int Seq
		{
			get
			{
				if (seq==Int32.MinValue)
				{
					seq=GetInt32Content(Index(15));
				}
				return seq;
			}
		}
		
		public int GMT
		{
			get
			{
				// Only a record with OID 0 and type 0 carries the offset; it sits in field 23 when
				// compressed and in field 16 otherwise.
				if (OID!=0 || Type!=0) throw new ArgumentException ("This record does not contain the GMT offset.\n"+ToString());
				if (gmt==Int32.MinValue)
				{
					gmt=GetInt32Content(Index(compression?23:16));
				}
				return gmt;
			}
		}

		public int Counters
		{
			get
			{
				if (!HasTriplets)
				{
					// Without triplets every field from 19 to the end of the line counts as a
					// counter.
					return content.Length-Index(19);
				}
				
				return Field20+Field21;
			}
		}

		protected int Triplets
		{
			get
			{
				if (triplets==Int32.MinValue)
				{
					triplets=GetInt32Content(Index(18));
				}
				return triplets;
			}
		}

		protected int Field19
		{
			get
			{
				if (field19==Int32.MinValue) 
				{
					field19=GetInt32Content(Index(19));
				}
				return field19;
			}
		}

		protected int Field20
		{
			get
			{
				if (field20==Int32.MinValue) 
				{
					field20=GetInt32Content(Index(20));
				}
				return field20;
			}
		}

		protected int Field21
		{
			get
			{
				if (field21==Int32.MinValue) 
				{
					field21=GetInt32Content(Index(21));
				}
				return field21;
			}
		}

		internal bool IsData
		{
			get
			{
				return OID>0;
			}
		}
		
		internal bool IsConfig
		{
			get
			{
				return OID==0;
			}
		}

		internal bool IsClassDefinition
		{
			get
			{
				return IsConfig && Type==5;
			}
		}
		
		private bool HasTriplets
		{
			get
			{
				return Triplets>0;
			}
		}
		internal bool IsMultiInstance
		{
			get
			{
				return HasTriplets && Field21>0;
			}
		}

		internal PerfClass GetPerfClass()
		{
			if (!IsClassDefinition)
			{
				return null;
			}
			ArrayList arr = new ArrayList();
			// Counter names follow the triplets, three fields each: with 2 triplets the first name
			// is field 25.
			int firstCtrIndex = 19+3*Triplets;
			for (int i=0;i<Counters;i++)
			{
				arr.Add(content[Index(firstCtrIndex+i)]);
			}
			return new PerfClass (Class,arr);
		}

		internal string GetCounterValueAt(int index)
		{
			if (!IsData) throw new ApplicationException ();
			if (index <0 || index>=Counters) throw new ArgumentException("index "+index+" is out of range [0-"+Counters+"]");
			// Turns the 0-based counter index into a field number after the triplets, e.g. index 2
			// with one triplet gives field 24.
			index += 19+3*Triplets;

			return content[Index(index)];
		}

		internal string GetInstance()
		{
			return content[Index(19+3*Triplets)];
		}

		private int GetInt32Content(int index)
		{
			try
			{
				return Int32.Parse(content[index]);
			}
			catch(Exception e)
			{
				// Any failure, including a missing token, is rethrown as RecordException holding
				// the whole line and the original stack trace.
				RecordException re = new RecordException (e,content);
				re.RecordMessage = "Integer token expected. This token was encountered: "+(index<content.Length?content[index]:"none");
				re.RecordStackTrace = e.StackTrace;
				throw re;
			}
		}


		private int Index(int index)
		{
			// With compression, field 17 becomes 17-5-1 = 11 and field 8 becomes 8-4-1 = 3;
			// without it, field n is n-1.
			int result = compression?index>16?index-5:index>7?index-4:index>3?index-2:index:index;
			return result-1;
		}


		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder();
			foreach (string s in content)
			{
				sb.Append(s+",");
			}
			return sb.ToString();
		}
	}

	//Internal class
	internal class FastRecord : Record
	{
		internal FastRecord ()
		{
		}

		internal string [] Content
		{
			get
			{
				return content;
			}
			set
			{
				content=value;
				// Clearing the caches keeps values parsed from the previous line from leaking into
				// this one.
				Reset ();
			}
		}

		internal bool Compression
		{
			get
			{
				return compression;
			}
			set
			{
				// Compression is not reset with the content, so it stays in force for later lines
				// until set again.
				compression=value;
			}
		}

		private void Reset ()
		{
			oid = Int32.MinValue;
			type = Int32.MinValue;
			seq = Int32.MinValue;
			gmt = Int32.MinValue;

			triplets = Int32.MinValue;
			field19 = Int32.MinValue;
			field20 = Int32.MinValue;
			field21 = Int32.MinValue;

			time=DateTime.MinValue;
		}
	}
}
