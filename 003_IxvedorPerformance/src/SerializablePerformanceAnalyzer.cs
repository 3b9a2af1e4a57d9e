using System;
using System.Collections;
using System.Collections.Generic;
using Ixvedor.SPA;
using Ixvedor.SPA.Formula.Expressions;
using Ixvedor.Library.Performance;
namespace Ixvedor.Performance
{
	/// <summary>
	/// SerializablePerformanceAnalyzer has a real instance
	/// of the PerformanceAnalyzer and attributes that can be
	/// serialized and stored in a document.
	/// </summary>
	/// 
	public class SerializablePerformanceAnalyzer
	{
		private string grammarFilename;
		private string resourcesFilename;
		private PerformanceAnalyzer analyzer;
		private AnalyzerEventHandler eventHandler;
		private ItemProvider itemProvider;
		private Resource[] resources;
		private Hashtable greenValues;

    /// <summary>
    /// C-tor.
    /// </summary>
    /// <param name="grammarFile">Grammar filename.</param>
    /// <param name="resFile">Resource filename.</param>
		public SerializablePerformanceAnalyzer(string grammarFile, string resFile)
		{
			analyzer = null;
			eventHandler = null;
			itemProvider = null;
			resources = new Resource[0];
			grammarFilename = grammarFile;
			resourcesFilename = resFile;
		}
    /// <summary>
    /// Load serialized data in file to SPA.
    /// </summary>
    /// <param name="filename">File to load from.</param>
		public void LoadConfiguration(string filename)
		{
			if (filename != null)
			{
				Resource[] loadedResources = null;
				try
				{
					// A relative file name is taken from the current working directory, and any
					// read error leaves the resource list empty.
					loadedResources = Ixvedor.SPA.FileUtil.ReadFromXMLFile(System.IO.Path.Combine(Environment.CurrentDirectory, filename));
				}
				catch(Exception)
				{
					loadedResources = new Resource[0];
				}
				finally
				{
					resources = loadedResources;
				}
			}
		}
    /// <summary>
    /// Save SPA configuration to file.
    /// </summary>
    /// <param name="filename">File to save SPA configuration to.</param>
		public void SaveConfiguration(string filename)
		{
			if (filename != null)
			{
				Ixvedor.SPA.FileUtil.WriteToXMLFile(filename, resources);
			}
		}
    /// <summary>
    /// Creates SPA.
    /// </summary>
		public void Initialize()
		{
			// Builds an analyzer only when no resources were loaded, using those from the
			// resources file.
			if (resources.Length == 0)
				analyzer = new PerformanceAnalyzer(PerformanceAnalyzer.GetResources(resourcesFilename), grammarFilename, itemProvider, eventHandler);
		}
    /// <summary>
    /// Starts SPA.
    /// </summary>
		public void Start()
		{
			if (resources.Length == 0)
				analyzer = new PerformanceAnalyzer(PerformanceAnalyzer.GetResources(resourcesFilename), grammarFilename, itemProvider, eventHandler);
			else
				analyzer = new PerformanceAnalyzer(resources, grammarFilename, itemProvider, eventHandler);
			analyzer.Start();
		}

    /// <summary>
    /// Stop SPA.
    /// </summary>
    public void Stop()
		{
			// Throws if neither Start, Initialize nor Analyze has created the analyzer yet.
			analyzer.Stop();
		}
    /// <summary>
    /// AnalyzerEventHandler to use.
    /// </summary>
		public AnalyzerEventHandler EventHandler
		{
			get {return eventHandler;}
			set {eventHandler = value;}
		}
    /// <summary>
    /// ItemProvider to use.
    /// </summary>
		public ItemProvider ItemProvider
		{
			get {return itemProvider;}
			set {itemProvider = value;}
		}
    /// <summary>
    /// Resources configured for use by SPA, may not be the same
    /// as the resources loaded from a document.
    /// </summary>
		public Resource[] Resources
		{
			get
			{
				// Returns a fresh copy of the analyzer's resources, not the loaded list; it needs
				// an analyzer to exist.
				ArrayList rl = new ArrayList(analyzer.GetResources());
				return (Resource[]) rl.ToArray(typeof(Resource));
			}
		}

    /// <summary>
    /// Analyze current SPA configuration and supplied resources on-demand.
    /// </summary>
    /// <param name="resources">Resources that should be analyzed on-demand.</param>
    /// <returns>Resulting analyzer args.</returns>
		public AnalyzerEventArgs[] Analyze(Resource[] resources)
		{
			ArrayList resultList = new ArrayList();
			ArrayList list = null;
			// Creates an analyzer from the resources file on first use, even if no resources were
			// loaded.
			if (analyzer == null)
				analyzer = new PerformanceAnalyzer(PerformanceAnalyzer.GetResources(resourcesFilename), grammarFilename, itemProvider, eventHandler);
			foreach(Resource res in resources)
			{
        try
        {
          // A resource that fails to analyze adds no results instead of ending the whole analysis.
          list = new ArrayList(analyzer.AnalyzeOnDemand(res));
        }
        catch(Exception)
        {
          list = new ArrayList();
        }
        // Only events of type ON are returned.
        foreach(AnalyzerEventArgs args in list)
					if (args.EventType.Equals(AnalyzerEventArgs.ON))
						resultList.Add(args);
			}
			return (AnalyzerEventArgs[]) resultList.ToArray(typeof(AnalyzerEventArgs));
		}
    /// <summary>
    /// Begin calibration.
    /// </summary>
		public void BeginCalibration()
		{
		// Collect formula items.
			Hashtable htFormulaItems = greenValues = new Hashtable();
			AnalyzerEventArgs[] result = Analyze(resources);
			List<FormulaItem> fiAL;
			foreach(Ixvedor.SPA.AnalyzerEventArgs args in result)
			{
				fiAL = args.Rule.FormulaParsed.GetFormulaItems();
				foreach(FormulaItem item in fiAL)
				{
					// Each instance is kept once, keyed by InstanceID, even when several rules use
					// it.
					if (!htFormulaItems.Contains(item.Item.InstanceID))
						htFormulaItems.Add(item.Item.InstanceID, item.Item);
				}
			}
		}
		public void EndCalibration()
		{
			// Copies the values first, because the loop below writes into greenValues.
			ArrayList itemList = new ArrayList(greenValues.Values);
			ItemProviderArgs pargs;
			foreach(PerformanceItem pi in itemList)
			{
				pargs = new ItemProviderArgs(pi, true);
				ItemProvider(this, pargs);
				// When the provider returns no value, a zero reading stands in as the baseline for
				// that item.
				if (pargs.ItemValue.Length > 0)
				{
					// Update the container with green values.
					foreach(PerformanceValue pv in pargs.ItemValue)
					{
						if (greenValues.Contains(pv.InstanceID))
							greenValues[pv.InstanceID] = pv;
						else
							greenValues.Add(pv.InstanceID, pv);
					}
				}
				else
				{
					PerformanceValue pv = new PerformanceValue(pi.Category, pi.Counter, pi.Instance);
					pv.Value = 0;
					greenValues[pi.InstanceID] = pv;
				}
			}
		}
	}
}
