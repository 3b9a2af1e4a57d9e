// A stand-in for Ixvedor.SPA, the program's rule analyzer, with only the members that
// SerializablePerformanceAnalyzer calls. A rule's formula names one performance item and compares
// its value with a number, e.g. "\Processor(_Total)\% Processor Time > 90"; no grammar file is read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;
using Ixvedor.Library.Performance;
using Ixvedor.SPA.Formula.Expressions;

namespace Ixvedor.SPA
{
	public delegate void ItemProvider(object sender, ItemProviderArgs args);
	public delegate void AnalyzerEventHandler(object sender, AnalyzerEventArgs args);

	/// <summary>
	/// A watched resource with its rules, kept in XML by FileUtil.
	/// </summary>
	public class Resource
	{
		public string Name;
		public Rule[] Rules = new Rule[0];
	}

	public class Rule
	{
		public string Name;
		public string Formula;

		[XmlIgnore]
		public FormulaParsed FormulaParsed
		{
			get { return new FormulaParsed(Formula); }
		}
	}

	/// <summary>
	/// A formula "\Category(Instance)\Counter op number", op one of &lt; &lt;= &gt; &gt;= = !=.
	/// </summary>
	public class FormulaParsed
	{
		static readonly Regex syntax = new Regex(@"^\s*\\([^\\(]+)\(([^)]*)\)\\(.+?)\s*(<=|>=|!=|<|>|=)\s*(\S+)\s*$");
		FormulaItem item;
		string op;
		double limit;

		public FormulaParsed(string formula)
		{
			Match m = syntax.Match(formula);
			if (!m.Success)
				throw new FormatException("Formula not understood: " + formula);
			item = new FormulaItem(new PerformanceItem(m.Groups[1].Value, m.Groups[3].Value, m.Groups[2].Value));
			op = m.Groups[4].Value;
			limit = Double.Parse(m.Groups[5].Value, CultureInfo.InvariantCulture);
		}

		public List<FormulaItem> GetFormulaItems()
		{
			return new List<FormulaItem>(new FormulaItem[] { item });
		}

		/// <summary>
		/// True when any of the item's values meets the comparison.
		/// </summary>
		public bool Evaluate(PerformanceValue[] values)
		{
			foreach (PerformanceValue v in values)
			{
				int c = v.Value.CompareTo(limit);
				if (op == "<" ? c < 0 : op == "<=" ? c <= 0 : op == ">" ? c > 0 : op == ">=" ? c >= 0 : op == "=" ? c == 0 : c != 0)
					return true;
			}
			return false;
		}
	}

	public class AnalyzerEventArgs : EventArgs
	{
		public static readonly string ON = "ON";
		public static readonly string OFF = "OFF";
		public readonly string EventType;
		public readonly Rule Rule;

		public AnalyzerEventArgs(string eventType, Rule rule)
		{
			EventType = eventType;
			Rule = rule;
		}
	}

	/// <summary>
	/// Asks the item provider for an item's values, which it puts in ItemValue. Calibration is
	/// true when the values are asked for to calibrate.
	/// </summary>
	public class ItemProviderArgs : EventArgs
	{
		public readonly PerformanceItem Item;
		public readonly bool Calibration;
		public PerformanceValue[] ItemValue = new PerformanceValue[0];

		public ItemProviderArgs(PerformanceItem item, bool calibration)
		{
			Item = item;
			Calibration = calibration;
		}
	}

	public class FileUtil
	{
		static XmlSerializer serializer = new XmlSerializer(typeof(Resource[]));

		public static Resource[] ReadFromXMLFile(string filename)
		{
			using (FileStream fs = File.OpenRead(filename))
				return (Resource[])serializer.Deserialize(fs);
		}

		public static void WriteToXMLFile(string filename, Resource[] resources)
		{
			using (FileStream fs = File.Create(filename))
				serializer.Serialize(fs, resources);
		}
	}

	/// <summary>
	/// Reports each rule ON or OFF by its formula over the values the item provider gives; Start
	/// repeats that every second for the event handler until Stop.
	/// </summary>
	public class PerformanceAnalyzer
	{
		Resource[] resources;
		ItemProvider itemProvider;
		AnalyzerEventHandler eventHandler;
		Timer timer;

		public PerformanceAnalyzer(Resource[] resources, string grammarFile, ItemProvider itemProvider, AnalyzerEventHandler eventHandler)
		{
			this.resources = resources;
			this.itemProvider = itemProvider;
			this.eventHandler = eventHandler;
		}

		public static Resource[] GetResources(string filename)
		{
			return FileUtil.ReadFromXMLFile(filename);
		}

		public Resource[] GetResources()
		{
			return resources;
		}

		public AnalyzerEventArgs[] AnalyzeOnDemand(Resource resource)
		{
			List<AnalyzerEventArgs> result = new List<AnalyzerEventArgs>();
			foreach (Rule rule in resource.Rules)
			{
				FormulaParsed formula = rule.FormulaParsed;
				ItemProviderArgs args = new ItemProviderArgs(formula.GetFormulaItems()[0].Item, false);
				itemProvider(this, args);
				result.Add(new AnalyzerEventArgs(formula.Evaluate(args.ItemValue) ? AnalyzerEventArgs.ON : AnalyzerEventArgs.OFF, rule));
			}
			return result.ToArray();
		}

		public void Start()
		{
			timer = new Timer(Analyze, null, 0, 1000);
		}

		public void Stop()
		{
			if (timer != null)
				timer.Dispose();
			timer = null;
		}

		void Analyze(object state)
		{
			foreach (Resource resource in resources)
			{
				// A resource whose rules fail is skipped, as SerializablePerformanceAnalyzer.Analyze does.
				AnalyzerEventArgs[] results;
				try { results = AnalyzeOnDemand(resource); }
				catch (Exception) { continue; }
				foreach (AnalyzerEventArgs args in results)
					if (eventHandler != null)
						eventHandler(this, args);
			}
		}
	}
}

namespace Ixvedor.SPA.Formula.Expressions
{
	/// <summary>
	/// The performance item a formula names.
	/// </summary>
	public class FormulaItem
	{
		public readonly PerformanceItem Item;

		public FormulaItem(PerformanceItem item)
		{
			Item = item;
		}
	}
}
