using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace MatrixMaker
{
	/// <summary>
	/// This program creates the importance and testability matrices as normal text file.
	/// </summary>
	public class MatrixCreator
	{
		private ArrayList matrixAL;
		private Hashtable fileNameToFileNumberHT;//holds the mapping between file_name and it's number
		private Hashtable FilesHash; //contains the files info, created from cvs unteffondated result files and contains all the fan information received from microsofts fan out, ine results.
		private Hashtable fileNumberToFileNameHT;// reverse of fileNameToFileNumberHT hashtable
		private string Alpha; //alpha ratio between 0-1
		private Hashtable metricsHash; //this hash holds the metrics for each file.
		
		private bool simulateInterface; //a flag set if we want to make matrix upto interface;
		private string Alpha4Interface; //alpha value for interface files
		private int fanInSize4Interface; // either 11 or 23 or anything you want

		public MatrixCreator()
		{
			Alpha4Interface =Alpha = "" ;
			fanInSize4Interface = -2;
			simulateInterface = false;
			matrixAL = new ArrayList();
			fileNameToFileNumberHT = new Hashtable();
			fileNumberToFileNameHT = new Hashtable();
		}
		public void setSimulationParameters(string Alpha4Interface,string FanInSize4InterfaceFiles)
		{
			simulateInterface = true;
			// The minus sign is prepended to the text, so "0.01" becomes "-0.01" in every
			// interface cell.
			this.Alpha4Interface = "-" + Alpha4Interface;
			// Throws FormatException on non-numeric input, which is not caught here.
			this.fanInSize4Interface = Convert.ToInt32(FanInSize4InterfaceFiles);
		}
		public void createMatrix(Hashtable filesHash, Hashtable _metricsHash, String alpha)
		{

			metricsHash = _metricsHash;
			FilesHash = filesHash;
			fillMatrixAL();
			// Set after fillMatrixAL and before any printing, since every off-diagonal dependency
			// cell writes this string.
			Alpha = "-" + alpha; // now we will use it as minus number, thus I put the minus sign here
			printFileOrderAndResultsForMatrix();
			printImportanceMatrix();
			printTestabilityMatrix();
		}
		/// <summary>
		/// Numbers follow Hashtable enumeration order, so the numbering is not sorted by name; both
		/// lookup tables and matrixAL share it, and every matrix row and column uses it.
		/// </summary>
		private void fillMatrixAL()
		{
			File _tempFile;
			int matrixNumber = 1; //starts from one not zero
			Matrix _tempMatrix;
			foreach(DictionaryEntry de in FilesHash)
			{
				_tempFile = (File) de.Value;

				_tempMatrix = new Matrix();
				_tempMatrix.fileName = _tempFile.Name;
				_tempMatrix.fileNumber = matrixNumber;
				matrixAL.Add(_tempMatrix);
				fileNameToFileNumberHT.Add(_tempFile.Name,matrixNumber);
				fileNumberToFileNameHT.Add(matrixNumber,_tempFile.Name);
				matrixNumber++;

			}

		}
		/// <summary>
		/// Writes the index and one line per file in the importance and testability result files,
		/// in the same order as the matrix rows.
		/// </summary>
		private void printFileOrderAndResultsForMatrix()
		{
			StreamWriter sw = new StreamWriter("OutFilesInMatrix.mtx");
			StreamWriter swResultImportance = new StreamWriter("OutResultImportanceMatrix.mtx");
			StreamWriter swResultTestability = new StreamWriter("OutResultTestabilityMatrix.mtx");
			foreach(Matrix mt in matrixAL)
			{
				sw.WriteLine(mt.fileNumber.ToString() + " - " + mt.fileName);
				swResultImportance.WriteLine("1");
				try
				{
					// A file missing from the metrics table gives a null MetricInfo, and the
					// exception shows a message; that file's testability line is then 1, so later
					// lines stay in step with the matrix rows.
					swResultTestability.WriteLine(calculateBetaValue((MetricInfo)metricsHash[mt.fileName])); 
				}
				catch(Exception ex)
				{
					MessageBox.Show("File is not in hash table, possible reason case sensitive comparison\n" + ex.ToString());
					swResultTestability.WriteLine("1");
				}
			}
			swResultImportance.Flush();
			swResultImportance.Close();
			swResultTestability.Flush();
			swResultTestability.Close();
            sw.Flush();
			sw.Close();
		}
		/// <summary>
		/// Squares the ratio to the limit, e.g. value 5 with limit 10 gives 0.25.
		/// </summary>
		private double calculateMetricEffect(double metricValue,double upperLimit)
		{
			double _tempReturnValue;
			_tempReturnValue = metricValue/upperLimit;
			_tempReturnValue = Math.Pow(_tempReturnValue,2);
			return _tempReturnValue;
		}
		/// <summary>
		/// Beta = 1 + sqrt((cc/10)^2 + (fanOut/5)^2) / 2; e.g. AvgCC 10 and FanOut 5 give 1 +
		/// sqrt(2)/2 ≈ 1.707. Beta is always at least 1, so the zero check below never fires.
		/// </summary>
		private double calculateBetaValue(MetricInfo metricInfo)
		{
			int N = 2;
			double beta = -1;// we will use it in e^(V x beta); value.
			
			double ccValue = Convert.ToDouble(metricInfo.AvgCC);

			// AvgCC below 1 is raised to 1, so the CC term is at least 0.01.
			if(ccValue < 1) // we don't want to have 0 value for function, as this affect beta value
				ccValue = 1;
			double fanOutValue = Convert.ToDouble(metricInfo.FanOut);
			ccValue = calculateMetricEffect(ccValue,10); // 10 comes from 8-11 and avarage is 10
			fanOutValue = calculateMetricEffect(fanOutValue,5); // 5 comes from 3-7 and avarage is 5
			beta = 1 + (Math.Sqrt((ccValue + fanOutValue )) /N);
			if(beta == 0)
			{
				MessageBox.Show("Beta is zero CC="+metricInfo.AvgCC + " FanOut=" + metricInfo.FanOut);
				beta = 1;
			}
			return beta;
		}
		private void printImportanceMatrix()
		{
			StreamWriter sw = new StreamWriter("OutImportanceMatrix.mtx");			
			
			foreach(Matrix mt in matrixAL)
			{
				Hashtable _tempHT = new Hashtable(); //every time new instance
				File _tempFile = (File)FilesHash[mt.fileName];
				foreach(DictionaryEntry de in _tempFile.FanIns)
				{
					string fanInFile = (string) de.Key;
					// A fan-in name absent from FilesHash gives a null key and Add throws; a cell
					// for a listed file appears in its row.
					_tempHT.Add(fileNameToFileNumberHT[fanInFile],"");
				}

				for(int innerCounter=1; innerCounter<=matrixAL.Count;innerCounter++)
				{
					string cellValue= "0";
					if(_tempHT.ContainsKey(innerCounter)){
						cellValue = Alpha;
					}
					// The interface weight replaces alpha only in dependency cells whose column
					// file has fan-in at or above the threshold; the default threshold -2 is never
					// compared, since setSimulationParameters sets it when it turns simulation on.
					if(cellValue != "0" && simulateInterface && ((File)FilesHash[fileNumberToFileNameHT[innerCounter]]).fanInSize >= fanInSize4Interface)
						// we go here, if we have fan-in for that cell
						cellValue = Alpha4Interface;
					// The diagonal is always "1", even if a file lists itself.
					if(innerCounter == mt.fileNumber)
						cellValue = "1";
					// The last column has no trailing space, so rows split cleanly on single
					// spaces.
					if(innerCounter == matrixAL.Count)
						sw.Write(cellValue);
					else
						sw.Write(cellValue + " ");
				}
				sw.WriteLine();
			}
			sw.Flush();
			sw.Close();
		}
		/// <summary>
		/// Same layout as the importance matrix but built from fan-outs, with no interface
		/// weighting.
		/// </summary>
		private void printTestabilityMatrix()
		{
			StreamWriter sw = new StreamWriter("OutTestabilityMatrix.mtx");			

			foreach(Matrix mt in matrixAL)
			{
				Hashtable _tempHT = new Hashtable(); //every time new instance
				File _tempFile = (File)FilesHash[mt.fileName];
				foreach(DictionaryEntry de in _tempFile.FanOuts)
				{
					string fanOutFile = (string) de.Key;
					_tempHT.Add(fileNameToFileNumberHT[fanOutFile],"");
				}

				for(int innerCounter=1; innerCounter<=matrixAL.Count;innerCounter++)
				{
					string cellValue= "0";
					if(_tempHT.ContainsKey(innerCounter)){
						cellValue = Alpha;
					}
					if(innerCounter == mt.fileNumber)
						cellValue = "1";
					if(innerCounter == matrixAL.Count)
						sw.Write(cellValue);
					else
						sw.Write(cellValue + " ");
				}
				sw.WriteLine();
			}
			sw.Flush();
			sw.Close();
		}
    }
}
