/*
 * Turns a comma-separated template into rows tagged with the command that comes before them. A
 * line with no comma sets the current command, and each line with a comma becomes an ArrayList of
 * that command followed by its trimmed fields. GetTemplateLib returns the collected rows.
 */
using System;
using System.Collections;
using System.Windows.Forms;
namespace Converter
{
	public class CGenTemplateLib
	{
        private  System.Collections.ArrayList m_arrayLibTemp = new System.Collections.ArrayList();
		public CGenTemplateLib(System.IO.FileStream template_stream)
		{
            if (!ReadStream(template_stream))
                MessageBox.Show("Unable to read template file!", "!!!", MessageBoxButtons.OK, MessageBoxIcon.Error); 
		}

        private bool ReadStream(System.IO.Stream template_stream)
        {
            string sLine;
            System.IO.StreamReader sr = new System.IO.StreamReader(template_stream);
            char[] delimiterChars = ",".ToCharArray();
            string[] words = null;
            string sCMD = "";
            while (((sLine = sr.ReadLine()) != null))
            {
               // With a limit of 3, a line yields at most three fields, and the third keeps any
               // further commas.
               words = sLine.Split(delimiterChars, 3);
               // A line with no comma sets the command for the rows that follow. A blank line also
               // lands here and resets the command to "".
               if (words.Length == 1) 
                {
                    sCMD = (string) words.GetValue(0);
                    if (sCMD.Length > 0)
                    {
                        // Trailing whitespace is removed, then only the last three characters are
                        // kept, so "  PQRST " becomes "RST".
                        sCMD = sCMD.TrimEnd(null);
                        if (sCMD.Length > 3)
                            sCMD = sCMD.Remove(0, sCMD.Length - 3);
                    }
                    continue;
                }
                // Rows that come before any command line get "" as their command.
                if (words.Length > 0) 
                    {
                    ArrayList arrayNote = new ArrayList();
                    arrayNote.Add(sCMD);
                    // For example, "a, b ,c,d" splits into "a", " b ", "c,d" and is stored as
                    // [command, "a", "b", "c,d"].
                    for (int i1 = 0; i1 < words.Length; i1++) 
                    {
                        string s = (string)words.GetValue(i1);
                        s = s.TrimStart(null);
                        s = s.TrimEnd(null);
                        arrayNote.Add(s);
                    }
                    m_arrayLibTemp.Add(arrayNote);
                }
            }
            return true;
        }
        public ArrayList GetTemplateLib()
        { return m_arrayLibTemp; }
	}
}
