using System;
using System.Collections;
using System.IO;

namespace MatrixMaker
{
	/// <summary>
	/// This class reads the cvs untouffed file and puts all of it's info into File calss
	/// </summary>
	public class File
	{
		public string Name;// file name
		/// <summary>
		/// Taken from the second column, not counted from the listed names.
		/// </summary>
		public int fanInSize;// number of fan ins
		public  int fanOutSize; //number of fan outs
		public Hashtable FanOuts; //holds fanOut file names in a hash table.
		public Hashtable FanIns; //same as fanout bit fan ins.
		public File()
		{
			Name ="";
			fanInSize = fanOutSize = 0;
			FanOuts = new Hashtable();
			FanIns = new Hashtable();
		}		
	}
	public class ReadFiles
	{
		public Hashtable FilesHash; //contains the files info, created from cvs unteffondated result files and contains all the fan information received from microsofts fan out, ine results.
		public ReadFiles()
		{
			FilesHash = new Hashtable(); //hold the data, and write it into the files.
		}
		public void ReadFanInFiles(string fanInFileName)
		{
			StreamReader sr = null;
			try
			{
				string line;
				int linecounter = 0;
				sr = new StreamReader(fanInFileName);//cvs untouffondated file
				while((line = sr.ReadLine()) != null) //read lines until the end of the file.
				{
					// The first two lines of each dependency list are headers.
					if(linecounter < 2) //remove the first two lines 
					{
						linecounter ++;
						continue;
					}
					// Columns: name, count, then dependent names; each line is expected to end
					// with a tab, so the last split element is skipped.
					string[] words = line.Split('\t'); // it is tab separated file, we need the first word  and fourth word, not need for file number
					File _tempFileNameFile = new File(); // make new file instance and intilaize fileName and fileNumber
					_tempFileNameFile.Name = words[0];
					_tempFileNameFile.fanInSize = Convert.ToInt32(words[1]);
					Console.WriteLine("	-File Name {0}",_tempFileNameFile.Name);
					if(words.Length > 2)
					{
						for(int i=2; i<words.Length-1;i++) //Last word is empty word comes after split
						{
							try
							{
								Console.WriteLine("	  Fan In Files {0}: {1}", i,words[i]);
								// Empty names from doubled tabs are skipped.
								if(words[i].Length < 1) // if no fansIn available than contunie; 
								continue;
								_tempFileNameFile.FanIns.Add(words[i],""); //put all of the fan outs from the cvs file. 
							}
							catch(Exception ex)
							{
								// A duplicate name throws on Add; it is reported and the rest of
								// the line is still read.
								System.Windows.Forms.MessageBox.Show(ex.ToString()+ "\n\n Dublicate file name:" + words[i],"ReadFanInFiles");
							}
						}
					}
					// Merges with an entry made by an earlier read, replacing only fan-in data so
					// fan-out data is kept.
					if(FilesHash.ContainsKey(_tempFileNameFile.Name))
					{
						((File)FilesHash[_tempFileNameFile.Name]).fanInSize = _tempFileNameFile.fanInSize;
						((File)FilesHash[_tempFileNameFile.Name]).FanIns = _tempFileNameFile.FanIns;
					}
					else
					FilesHash.Add(_tempFileNameFile.Name,_tempFileNameFile); //Put fileName and file in the Hash Table. this is reading cvs untouffondated file.
			
				}
			}
			catch(Exception ex)
			{
				// Any read or parse error stops reading at that line; entries read so far stay in
				// FilesHash.
				System.Windows.Forms.MessageBox.Show(ex.ToString(),"ReadFanInFiles");
			}
			finally
			{
				if(sr != null)
					sr.Close(); // close the file
			}
		}
		public void ReadFanOutFiles(string fanOutFileName)
		{
			StreamReader sr = null;
			try
			{
				string line;		
				File _tempFile;// define a tempoary file instance to hold the File info, it also directly copied into Files Hash.
				int linecounter = 0; // count lines to remove the first two linec
				sr = new StreamReader(fanOutFileName); 
				while((line = sr.ReadLine()) != null) //read lines until the end of the file.
				{
					if(linecounter < 2) //remove the first two lines 
					{
						linecounter ++;
						continue;
					}
					string[] words = line.Split('\t'); // it is tab separated file
					_tempFile = new File(); //intilaize file instance and fileName and fileNumber
					_tempFile.Name = words[0];
					_tempFile.fanOutSize = Convert.ToInt32(words[1]);
					Console.WriteLine("	-File Name {0}",_tempFile.Name);
					if(words.Length > 2)
					{
						for(int i=2; i<words.Length-1;i++) //Last word is empty word comes after split
						{
							Console.WriteLine("	  Fan Out Files {0}: {1}", i,words[i]);
							// Unlike fan-in reading, empty or duplicate names are not handled per
							// entry here; a duplicate throws and ends the whole read.
							_tempFile.FanOuts.Add(words[i],""); //put all of the fan outs from the cvs file. 
						}
					}
					// Replaces only fan-out data on an existing entry.
					if(FilesHash.ContainsKey(_tempFile.Name))
					{
						((File)FilesHash[_tempFile.Name]).fanOutSize = _tempFile.fanOutSize;
						((File)FilesHash[_tempFile.Name]).FanOuts = _tempFile.FanOuts;
					}
					else
						FilesHash.Add(_tempFile.Name,_tempFile);

				}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.ToString(),"ReadFanOutFiles");
			}		
			finally
			{
				if(sr != null)
					sr.Close(); // close the file
			}
		}
	}
}
