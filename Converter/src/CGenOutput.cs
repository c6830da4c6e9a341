/*
 * Writes a command file: a fixed header of "!" lines, one line per queued row, then four fixed
 * trailer commands. The constructor opens the target file, and SetOutputarray does all the writing
 * and closes the stream at the end, so each instance writes its file once.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace Converter
{
	public class CGenOutput
	{
        private System.IO.FileStream  streamOutput;
		public CGenOutput(string sFileName)
		{
            // FileMode.Create makes a new file or truncates an existing one, so earlier content is
            // lost.
            streamOutput = new System.IO.FileStream(sFileName,
                System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
		}
        public void SetOutputarray(System.Collections.Queue arrayOutputCMD)
        {
            WriteOutputStream(arrayOutputCMD);
        }

        private bool WriteOutputStream(System.Collections.Queue arrayOutputCMD)
        {
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(streamOutput))
            {
                sw.WriteLine("! ***********************************************************************");
                sw.WriteLine("! PROGRAM:");
                sw.WriteLine("! LRFD Prestress Concrete Girder Design and Rating");
                sw.WriteLine("!");
                sw.WriteLine("! ***********************************************************************");

                IEnumerator myEnumerator = arrayOutputCMD.GetEnumerator();
                while (myEnumerator.MoveNext())
                {
                    // Each queued item must be an ArrayList of strings whose first element is the
                    // command and whose other elements are its values.
                    ArrayList row = (System.Collections.ArrayList)myEnumerator.Current;
                    string s = (string)row[0];
                    // Only the first three characters of the command are kept, so "ABCD" becomes
                    // "ABC".
                    if (s.Length > 3)
                    {
                        s = s.Remove(3, (s.Length - 3));
                    }
                    string s1 = "";
                    // Joins the values with commas, so the row ["ABCD","1","2"] is written as "ABC
                    // 1,2". A row holding only a command is written as the command plus a trailing
                    // space.
                    for (int i1 = 1; i1 < row.Count; i1++)
                    {
                        if (s1 != "")
                        {
                            s1 = s1 + ",";
                        }
                        s1 = s1 + (string)row[i1];
                    }                    
                    sw.WriteLine(s + " " + s1);
                }

                sw.WriteLine("OIN 1");
                sw.WriteLine("OAN");
                sw.WriteLine("OSC");
                sw.WriteLine("ORF");
            }
            // Disposing the writer has already closed the stream, so no further writes can go to
            // it after this point.
            streamOutput.Close();
            return true;
        }
	}
}
