/*
 * Tests SerializablePerformanceAnalyzer end to end. Rules are written to an XML file, loaded,
 * saved to a second file and reloaded, then evaluated against values from Provide and calibrated.
 * Provide answers every item with 10 and records the instance asked for, so the test can see which
 * items each step requested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ixvedor.Library.Performance;
using Ixvedor.SPA;
using NUnit.Framework;

namespace Ixvedor.Performance
{
	[TestFixture]
	public class SerializablePerformanceAnalyzerTest
	{
		// Items asked for, with "+" when asked to calibrate; every item's value is 10.
		List<string> asked = new List<string>();

		void Provide(object sender, ItemProviderArgs args)
		{
			asked.Add(args.Item.Instance + (args.Calibration ? "+" : ""));
			PerformanceValue value = new PerformanceValue(args.Item.Category, args.Item.Counter, args.Item.Instance);
			value.Value = 10;
			args.ItemValue = new PerformanceValue[] { value };
		}

		static Rule NewRule(string formula)
		{
			Rule rule = new Rule();
			rule.Formula = formula;
			return rule;
		}

		[Test]
		public void SaveLoadAnalyzeCalibrate()
		{
			Resource resource = new Resource();
			// Against the value 10, rule a (> 5) and rule c (= 10) hold, and rule b (< 5) does
			// not.
			resource.Rules = new Rule[] { NewRule(@"\Cat(a)\Ctr > 5"), NewRule(@"\Cat(b)\Ctr < 5"), NewRule(@"\Cat(c)\Ctr = 10") };
			FileUtil.WriteToXMLFile("spa1.xml", new Resource[] { resource });
			SerializablePerformanceAnalyzer analyzer = new SerializablePerformanceAnalyzer("grammar", "spa1.xml");
			analyzer.ItemProvider = Provide;
			analyzer.LoadConfiguration("spa1.xml");
			analyzer.SaveConfiguration(Path.GetFullPath("spa2.xml"));
			AnalyzerEventArgs[] on = analyzer.Analyze(new Resource[] { resource });
			// Two results are expected, for a and c, with c second.
			Assert.AreEqual(2, on.Length);
			Assert.AreEqual(@"\Cat(c)\Ctr = 10", on[1].Rule.Formula);

			// The new analyzer loads the file saved by the first, so this half also checks what
			// SaveConfiguration wrote.
			analyzer = new SerializablePerformanceAnalyzer("grammar", "spa1.xml");
			analyzer.ItemProvider = Provide;
			analyzer.LoadConfiguration(Path.GetFullPath("spa2.xml"));
			// asked is cleared so that only the requests made by BeginCalibration and
			// EndCalibration are counted.
			asked.Clear();
			analyzer.BeginCalibration();
			analyzer.EndCalibration();
			asked.Sort();
			// After sorting, a, b and c are each asked once plainly, and a and c are also asked
			// once for calibration; b never is.
			Assert.AreEqual("a,a+,b,c,c+", String.Join(",", asked.ToArray()));
			File.Delete("spa1.xml");
			File.Delete("spa2.xml");
		}
	}
}
