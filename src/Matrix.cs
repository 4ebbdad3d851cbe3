namespace MatrixMaker
{
	/// <summary>
	/// This Matrix class holds the files as single dimentional array in importance or testabilty matrix order.
	/// </summary>
	public class Matrix
	{
		/// <summary>
		/// A matrix entry pairs a file name with its 1-based row and column number; -1 marks an
		/// unassigned entry.
		/// </summary>
		public string fileName; //holds the file name.
		public int fileNumber;// holds the matrix file number of the file.
		public Matrix()
		{
			fileName = "";
			fileNumber = -1;
		}
	}
}
