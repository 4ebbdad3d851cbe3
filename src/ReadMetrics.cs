using System;
using System.Collections;
using System.IO;

namespace MatrixMaker
{
	/// <summary>
	/// This class keeps all the metrics information as string. 
	/// But when it creates the importance matrix, we will convert these values into 
	/// double,int or floats using convert function.
	/// </summary>
	public class MetricInfo
	{
		public string FanIn;
		public string FanOut;
		public string MaxCC;
		public string TotalCC;
		public string AvgCC;
		public string MaxFunSize;
		public string AvgFuncSize;
		public string NumOfFunc;
		public string SCSize;
		public string GObjDeclCount;
		public string TotalLOC;
		public string ChangeDuration;
		public string ChangeCount;
		public string Fun4MaxCC;
		public string Fun4MaxLOC;
		public string FileName;
		public MetricInfo()
		{
			FanIn = "";
			FanOut = "";
			MaxCC = "";
			TotalCC = "";
			AvgCC = "";
			MaxFunSize = "";
			AvgFuncSize = "";
			NumOfFunc = "";
			SCSize = "";
			GObjDeclCount = "";
			TotalLOC = "";
			ChangeDuration = "";
			ChangeCount = "";
			Fun4MaxCC = "";
			Fun4MaxLOC = "";
			FileName = "";
		}
	}
	/// <summary>
	/// Reads metric file and put the it's contents into Hash table.
	/// </summary>
	public class ReadMetrics
	{
		/// <summary>
		/// Keyed by the file name column; lookups are case sensitive.
		/// </summary>
		private Hashtable metricInfoHT; // This hash table contains the metric info for each file. File name will be the key.
		public ReadMetrics()
		{
			metricInfoHT = new Hashtable();
		}
		public Hashtable getMetricInfo() //return metricInfoHT
		{
			return metricInfoHT;
		}
		public Hashtable readMetricFile(string metricFileName)
		{
			StreamReader sr = null;
			try
			{
				string line;
				int linecounter = 0;
				sr = new StreamReader(metricFileName);//cvs untouffondated file	
				while((line = sr.ReadLine()) != null) //read lines until the end of the file.
				{
					// Only one header line here, unlike the dependency lists.
					if(linecounter < 1) //remove the first line 
					{
						linecounter ++;
						continue;
					}
					string[] words = line.Split('\t');
					MetricInfo _tempMetricInfo = new MetricInfo();
					// Lines with fewer than 16 columns are skipped, so those files get no metrics
					// entry.
					if(words.Length < 16)
					{
						continue; // We skip the file, if atleast one of the metrics doesnot exit for that file
					}
					//The below ordering os not important I just wanted to have all of that so that I can use in Importance Matrix Creation.
					_tempMetricInfo.FanIn = words[0];
					_tempMetricInfo.FanOut = words[1];
					_tempMetricInfo.MaxCC = words[2];
					_tempMetricInfo.TotalCC = words[3];
					_tempMetricInfo.AvgCC = words[4];
					_tempMetricInfo.MaxFunSize = words[5];
					_tempMetricInfo.AvgFuncSize = words[6];
					_tempMetricInfo.NumOfFunc = words[7];
					_tempMetricInfo.SCSize = words[8];
					_tempMetricInfo.GObjDeclCount = words[9];
					_tempMetricInfo.TotalLOC = words[10];
					_tempMetricInfo.ChangeDuration = words[11];
					_tempMetricInfo.ChangeCount = words[12];
					_tempMetricInfo.Fun4MaxCC = words[13];
					_tempMetricInfo.Fun4MaxLOC = words[14];
					_tempMetricInfo.FileName = words[15];
					// A repeated file name throws and ends reading; the lines read so far are
					// kept.
					metricInfoHT.Add(_tempMetricInfo.FileName,_tempMetricInfo);
				}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.ToString());
			}
			finally
			{
				if(sr != null)
					sr.Close();
			}
			return metricInfoHT;
		}
	}
}
