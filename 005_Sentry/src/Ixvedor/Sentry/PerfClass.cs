/*
 * Describes one performance class: a non-empty name, a non-empty list of counter names and a
 * multi-instance flag that callers set after construction. Lookups compare names exactly.
 */
using System;
using System.Collections;
using System.Text;

namespace Ixvedor.Sentry
{
	public class PerfClass
	{
		string className; // Class name
		bool multi; // Multiple instances?
		ArrayList counters = new ArrayList(); // Counter names

		public PerfClass(string className,ArrayList counters)
		{
			if (className==null || counters==null)
			{
				throw new NullReferenceException();
			}
			if (className.Length==0 || counters.Count==0)
			{
				throw new ArgumentException();
			}
			this.className = className;
			// Keeps the caller's list itself, so later changes to that list show through Counters
			// and Contains.
			this.counters = counters;
		}

		public string Class
		{
			get
			{
				return className;
			}
		}

		public ArrayList Counters
		{
			get
			{
				return counters;
			}
		}

		public bool IsClass(string name)
		{
			return className.Equals(name);
		}

		public bool Contains(string name)
		{
			if (name==null) return false;
			return counters.Contains(name);
		}

		public bool IsMultiInstance
		{
			get
			{
				return multi;
			}
			set
			{
				multi = value;
			}
		}

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("["+className+"]");
			foreach (string s in counters)
			{
				// For class Cpu with counters a and b the result is [Cpu].[a].[b].
				sb.Append(".["+s+"]");
			}
			return sb.ToString();
		}

	}
}
