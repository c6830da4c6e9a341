/*
 * Converts one XML document into grouped output rows, driven by a template library in which each
 * row gives a cell number, a description, a dotted element path and an optional rule. For each
 * template row, ConvertXML shows the first two columns in a ListView, moves a shared
 * XPathNavigator to the path with SearchXml, and lets ExtractValue read, transform and display the
 * value. ExtractValue also records values such as units, overhang, material names, dimensions and
 * span count in fields that later rows depend on, so the template order matters. Values are
 * grouped by cell number through WriteOutputArray and queued for GetOutputarray. Callers construct
 * the object, call SetTemplateLib to run the conversion, and only then read the queue.
 */
using System;
using System.Collections;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Converter 
{
	public class CTransXMLConverter
	{
		/// <summary>
		/// m_nav is the single cursor shared by every method; each helper moves it, and a row with
		/// an empty path reads from wherever the previous row left it.
		/// </summary>
		private XPathDocument m_docNav;
		private XPathNavigator m_nav;
		/// <summary>
		/// Each entry is an ArrayList of strings: cell number, description, dotted path, and an
		/// optional fourth rule.
		/// </summary>
		private System.Collections.ArrayList m_libPS;
		/// <summary>
		/// Keyed by cell number; each value is an ArrayList whose first item is the key itself,
		/// followed by the values in the order they were written.
		/// </summary>
		private SortedList m_arrayOutputCMD = new SortedList();
		/// <summary>
		/// Holds the same ArrayList references as m_arrayOutputCMD, so values appended to a row
		/// after it was queued still appear in the queued row.
		/// </summary>
		private Queue m_FinalOutput = new Queue();
		private ListView m_listScreenOutput = null;
		/// <summary>
		/// Kept only to rebuild the full path in the not-found message while SearchXml recurses on
		/// shorter arrays.
		/// </summary>
		private string[] m_OriginalSplit = null;
		private string m_sUnitId = "";
		private string m_sBeamConcreteName = "";
		private string m_sDeckConcreteName = "";
		private string m_sDeckSteelName = "";
		private string m_sPrestressName = "";
		private string m_sMildSteelName = "";
		private string m_sStirrupSteelName = "";
		/// <summary>
		/// Fields from here to m_bExteriorBeam are filled by earlier template rows and read by
		/// later ones; they stay at 0, "" or false if the earlier row is absent.
		/// </summary>
		private double m_dMaxOverhang = 0;
		private double m_dSkewAngle = 0;
		private double m_dUltTensStrength = 0;
		private double m_dDepth = 0;
		private double m_dW1 = 0;
		private double m_dW2 = 0;
		private double m_dW3 = 0;
		private double m_dT2 = 0;
		private double m_dB3 = 0;
		private double m_dB4 = 0;
		private double m_dD1 = 0;
		private double m_dBeamArea = 0;
		private double m_dSpanLength = 0;
		private int m_iNumOfSpans = 0;
		private bool m_bExteriorBeam = false;
		/// <summary>
		/// Set only when the user answers Yes to the not-found dialog, and it is never reset
		/// afterwards.
		/// </summary>
		private bool m_bAbort = false;
		/// <summary>
		/// Layout is [definition name, barSize, vertNumberOfLegs] and is filled by the "Jacking P/S
		/// Tension" row.
		/// </summary>
		private ArrayList m_arrayVertShear = null;
		/// <summary>
		/// Layout is [definition name, barSize1, horzNumberOfLegs1, horzNumberOfLegs2], with empty
		/// values stored as 0.
		/// </summary>
		private ArrayList m_arrayHorzShear = null;
		/// <summary>
		/// Key of the most recently started output row; that row is queued only when the next new
		/// key appears or when ConvertXML ends.
		/// </summary>
		private string m_sPrevKey = "";
		public CTransXMLConverter(string sXMLFileName, ListView list) 
		{
			// Loads the whole XML file into a read-only XPathDocument before any template row is
			// processed.
			m_docNav = new XPathDocument(sXMLFileName);
			m_nav = m_docNav.CreateNavigator();
			m_listScreenOutput = list;
		}
		/// <summary>
		/// Runs the whole conversion synchronously. It returns false only on a user abort, and
		/// exceptions from the Convert calls are not caught here.
		/// </summary>
		public bool SetTemplateLib(ArrayList templateLib)
		{
			m_libPS = templateLib;
			if (!ConvertXML())
				return false;

			return true;
		}

		public Queue GetOutputarray()
		{
			return m_FinalOutput;
		}
		/// <summary>
		/// Handles template rows strictly in list order, because ExtractValue relies on fields set
		/// by earlier rows.
		/// </summary>
		private bool ConvertXML()
		{
			string sSearchString = "";			
			for (int i = 0; i < m_libPS.Count; i++)
			{
				ArrayList array = (ArrayList)m_libPS[i];
				string sColumn1 = (string)array[0];
				// Items[i] below assumes the ListView was empty before the call, so that item i
				// belongs to template row i.
				m_listScreenOutput.Items.Add(sColumn1);
				string sColumn2 = (string)array[1];
				m_listScreenOutput.Items[i].SubItems.Add(sColumn2);			

				sSearchString = (string)array[2];
				string[] delimArr = {"."};
				// The path is split on '.' into at most 15 parts; any further dots stay inside the
				// fifteenth part.
				string[] arrayNodes = sSearchString.Split(delimArr[0].ToCharArray(), 15);

				//make a copy of the original split
				m_OriginalSplit = new string[arrayNodes.Length];
				arrayNodes.CopyTo(m_OriginalSplit, 0);

				// m_nav is null after a search that found nothing, so it is recreated before the
				// next row.
				if ( null == m_nav )
					m_nav = m_docNav.CreateNavigator();
				// With an empty path the search is skipped, and ExtractValue reads at the
				// navigator's current position.
				if ((string)arrayNodes.GetValue(0) != "")
				{
					// The search always starts at the document root, so the first path segment
					// must name the top element.
					m_nav.MoveToRoot();
					m_nav = SearchXml(arrayNodes);
					// An abort returns before the final enqueue below, so the row that is still
					// open is not added to the queue.
					if (null == m_nav ) // when it is aborted from iteration, this becomes null
						if ( m_bAbort )
							return false; //at abort mode, that means failure

					// no Abort...continue with next column
					if ( (null == m_nav) && (false == m_bAbort) )
					{
						// A row whose node is not found gets no third column and writes no output.
						continue;
					}
				}
				string sColumn3 = ExtractValue(array);
				m_listScreenOutput.Items[i].SubItems.Add(sColumn3);
			}			
			// WriteOutputArray queues a row only when the next key starts, so the last open row is
			// queued here.
			if (m_arrayOutputCMD.Count > m_FinalOutput.Count)
				if (m_sPrevKey != "")
				{
					int index = m_arrayOutputCMD.IndexOfKey(m_sPrevKey);
					ArrayList lastRow = (ArrayList)m_arrayOutputCMD.GetByIndex(index);
					m_FinalOutput.Enqueue(lastRow);
				}

			return true;
		}
		/// <summary>
		/// Consumes path segments recursively: it enters the first child, compares it with the
		/// first segment, and otherwise scans the following siblings. On a match it either returns
		/// the navigator, when that was the last segment, or recurses on the remaining segments.
		/// For example, "A.B.C" matches A, then B inside A, and then returns the navigator on C.
		/// </summary>
		private XPathNavigator SearchXml(string[] split)
		{
			bool bNodeFound = false;
			for (int i = 0; i < split.Length; i++)		
			{
				if (m_nav.HasChildren)
				{
					m_nav.MoveToFirstChild();
					// Only an element first child is compared; if the first child is another node
					// type, nothing happens for this segment.
					if (m_nav.NodeType == XPathNodeType.Element)
					{
						if (m_nav.Name == (string)split.GetValue(i))
						{
							if (split.Length == 1)
								return m_nav;
							else
							{
								string [] newSplit = new string[split.Length-1];
								for (int j = 1; j < split.Length; j++)
									newSplit.SetValue(split.GetValue(j), j-1);
								m_nav = SearchXml(newSplit);
								return m_nav;
							}							
						}
						else
						{
							// Sibling names are compared without checking the node type.
							while (m_nav.MoveToNext()) 
							{
								if (m_nav.Name == (string)split.GetValue(i))
								{
									bNodeFound = true;
									if (split.Length == 1)
										return m_nav;
									else
									{
										string [] newSplit = new string[split.Length-1];
										for (int j = 1; j < split.Length; j++)
											newSplit.SetValue(split.GetValue(j), j-1);
										m_nav = SearchXml(newSplit);
										return m_nav;
									}	
								}
							} //while
							// no node found through while loop
							if (!bNodeFound)
							{
								//construct original string down from (length-currsplit+1)
								string sNotFoundNode = "";
								string sBlanks = "";
								// Prints the original segments down to the failing depth, each
								// indented three more spaces. For a three-segment path failing on
								// its second segment, split.Length is 2, so ii runs 0..1 and both
								// of the first two segments are shown.
								for (int ii = 0; ii <= m_OriginalSplit.Length-split.Length ; ii++)
								{
									sBlanks += "   ";
									sNotFoundNode = sNotFoundNode + (string)m_OriginalSplit.GetValue(ii)+".\n"+sBlanks;
								}																
								string sMessage = "Cannot find following xml node: \n" + 
									sNotFoundNode + "\nAbort the iteration?";
								// The modal dialog blocks the conversion until the user answers;
								// No lets the outer loop continue with the next segment from where
								// the sibling scan stopped.
								DialogResult result = MessageBox.Show(sMessage, "!!!", MessageBoxButtons.YesNo, MessageBoxIcon.Error);
								if (result == DialogResult.Yes)
								{
									m_bAbort = true;
									return null; // For Yes response, controlled back to main function
								}
								// For NO response, continue seaching for next splited item
							}
						}
					} //if (m_nav.NodeType == XPathNodeType.Element)
				}
			} //for outter for
			return null;
		}
		/// <summary>
		/// Reads the string value of the node under m_nav, applies the rule column, trims and
		/// rounds it, records shared state, and writes it to the output. Some cell numbers write
		/// several values or several groups. The returned string is the value shown in the
		/// ListView.
		/// </summary>
		private string ExtractValue( ArrayList arrayRules)
		{
			string sCellNumber = (string)arrayRules[0];
			string sCellDescription = (string)arrayRules[1];
			string sValue = "";
			string sUnit = "";

			if (sCellNumber == "SKW")
				sValue = sCellNumber;

			sValue = m_nav.Value;
			// The span count is kept for the later SKW and DLD rows.
			if (sCellDescription == "Number of Spans")
				m_iNumOfSpans = Convert.ToInt32(sValue);
						
			// For rows with a path, the node's first attribute is taken as the unit. A non-empty
			// unit later forces numeric rounding and skips the mapping rule.
			if ((string)arrayRules[2] != "")
				if (m_nav.MoveToFirstAttribute())
				{
					sUnit = m_nav.Value;
					m_nav.MoveToParent();
					if (sValue == "")
						sValue = "0.0";
				}

			string sRule = "";
			if (arrayRules.Count == 4)
				sRule = (string)arrayRules[3];

			//make decision on the column4
			if (sRule.StartsWith("!"))
			{
				if (sCellDescription == "Shape of Beam")
				{
					string sPattern = "AASHTO";					
					// This is a case-insensitive substring test, so any value containing "aashto"
					// becomes "IA".
					Regex r = new Regex(sPattern, RegexOptions.IgnoreCase);
					if (r.IsMatch(sValue))
						sValue = "IA";
					else 
						sValue = "IP";
				}
				else if (sCellDescription == "Number of Beams")
				{
					// Counts all child nodes of the current node; with no children the result is
					// "0".
					int iBeamCount = 0;
					if (m_nav.MoveToFirstChild())
					{
						iBeamCount++;
						while (m_nav.MoveToNext())
						{
							iBeamCount++;
						}
					}
					if (iBeamCount == 1)
						iBeamCount = 2; //at least 2 to have proper average.
					sValue = iBeamCount.ToString();
				}
				else if (sCellDescription == "Dynamic Load Allowance")
				{
					double impact = Convert.ToDouble(sValue);
					// Turns a percentage into a factor, so 33 becomes 1.33.
					impact = impact / 100 + 1;
					sValue = impact.ToString();
				}
				else if (sCellDescription == "Fatigue Dynamic Load Allowance")
				{					
					double val = Convert.ToDouble(sValue);
					val = val / 100 + 1;
					sValue = val.ToString();
				}
				else if (sCellDescription == "Deck Overhang") // Max left/right overhang
				{					
					// The left overhang comes from the current node and the right one from its
					// next sibling; for 3.5 and 4.0 the result is 4.0.
					double left = Convert.ToDouble(sValue);
					m_nav.MoveToNext();
					double right = Convert.ToDouble(m_nav.Value);
					m_dMaxOverhang = Math.Max(left, right);
					sValue = m_dMaxOverhang.ToString();

					m_nav.MoveToParent();
					m_nav.MoveToParent();
					// MoveToNext runs before the first test, so the first child of the grandparent
					// is never checked. The scan stops early once all five names are non-empty.
					if ( m_nav.MoveToFirstChild() )
					{
						while (m_nav.MoveToNext())
						{ 
							if ( m_nav.Name == "defaultBeamConcreteName")
								m_sBeamConcreteName = m_nav.Value;
							else if ( m_nav.Name == "defaultPrestressTendonsName")
								m_sPrestressName = m_nav.Value;
							else if ( m_nav.Name == "defaultStirrupReinfSteelName")
								m_sStirrupSteelName = m_nav.Value;
							else if (m_nav.Name == "defaultDeckReinfSteelName")
								m_sDeckSteelName = m_nav.Value;
							else if (m_nav.Name == "defaultMildReinfSteelName")
								m_sMildSteelName = m_nav.Value;
							if (((((m_sBeamConcreteName != "" && m_sPrestressName != "") &&
								m_sStirrupSteelName != "") && m_sDeckSteelName != "") &&
								m_sMildSteelName != ""))
								break;
						} //while
					} //if
				}
				else if (sCellDescription == "Distance to Outermost Wheel")
				{
					double sidewalkWidth = 0;
					// Any unit id other than "US" or "SI" subtracts nothing; for US, an overhang
					// of 4.0 gives 2.0.
					if (m_sUnitId == "US")
						sidewalkWidth = 2.0;
					else if (m_sUnitId == "SI")
						sidewalkWidth = 0.6;
					sValue = (m_dMaxOverhang - sidewalkWidth).ToString();
				}
				else if (sCellDescription == "Centerline Exterior Beam to Curb")
				{
					// Depends on the "Exterior/Interior" row having been processed earlier.
					if (m_bExteriorBeam)
						sValue = m_dMaxOverhang.ToString();
					else sValue = "";
				}
				else if (sCellDescription == "Apply Skew Correction Factor")
					sValue = "R";
				else if (sCellDescription == "Beam Concrete 28 Day Strength" ||
					sCellDescription == "Beam Concrete Initial Strength")
				{				
					// On a match the navigator rests on the group's first child, and the property
					// is searched among the siblings after it; if it is not found, sValue keeps
					// the node value read above.
					if (CompareFirstElement(m_sBeamConcreteName))
					{
						string sSearch = "";
						if (sCellDescription == "Beam Concrete 28 Day Strength")
							sSearch = "compressiveStrength28Day";//compressive
						else if (sCellDescription == "Beam Concrete Initial Strength")
							sSearch = "initialCompressiveStrength"; //compressive

						while (m_nav.MoveToNext()) 
							if (m_nav.Name == sSearch)
							{
								sValue = m_nav.Value;
								break;
							}
					}
				} //Beam Concrete 
				else if (sCellNumber == "MCA" && sCellDescription != "spanNumber")
				{
					// CompareAnyElement leaves the navigator on the matching concreteName element,
					// so the property must come after it among its siblings.
					if (CompareAnyElement("concreteName", m_sBeamConcreteName))
					{
						string sSearch = "";
						if (sCellDescription == "Initial Allowable Compression")
							sSearch = "initComprGirderLrfd"; 
						else if (sCellDescription == "Initial Allowable Tension")
							sSearch = "initTensGirderLrfd";
						else if (sCellDescription == "Final Allowable Compression")
							sSearch = "finalTotalComprGirderLrfd";
						else if (sCellDescription == "Final Allowable Tension")
							sSearch = "finalTensGirderLrfd";
						else if (sCellDescription == "Final Allowable DL Compression")
							sSearch = "finalDlComprGirderLrfd";
						else if (sCellDescription == "Final Allowable Compression 1/2(DL+PS) + LL")
							sSearch = "finalAllowComprLlPlusHalfPermanentDlLrfd";
						else if (sCellDescription == "Final Allowable Slab Compression")
							sSearch = "comprDeckLrfd";

						while (m_nav.MoveToNext()) 
							if (m_nav.Name == sSearch)
							{
								sValue = m_nav.Value;
								break;
							}
					}
					// any compression stress is negative value
					if (sCellDescription != "Initial Allowable Tension" && 
						sCellDescription != "Final Allowable Tension")
						sValue = '-' + sValue;
				} //Resisting Stresses
				else if (sCellDescription == "Beam Concrete Unit Weight for DL" ||
					sCellDescription == "Beam Concrete Unit Weight for E")
				{
					if (CompareFirstElement(m_sBeamConcreteName))
					{
						string sSearch = "";
						if (sCellDescription == "Beam Concrete Unit Weight for DL")
							sSearch = "densityForDl";
						else if (sCellDescription == "Beam Concrete Unit Weight for E")
							sSearch = "densityForModulusOfElasticity";

						while (m_nav.MoveToNext())
							if (m_nav.Name == sSearch)
							{
								sValue = m_nav.Value;
								if (m_nav.MoveToFirstAttribute())
								{
									sUnit = m_nav.Value;
									m_nav.MoveToParent();
									if (sValue == "")
										sValue = "0.0";
								}
								break;
							}
					}
					
					// A density in kcf is scaled to lbcf, so 0.15 becomes 150; values in any other
					// unit are left unchanged.
					double fValue = Convert.ToDouble(sValue);
					fValue = ConvertForcePerVolumeUnit(fValue, sUnit, "lbcf");
					sValue = fValue.ToString();
				}
				else if (sCellDescription == "Jacking P/S Tension")
				{
					if (CompareAnyElement("psStrandName", m_sPrestressName))
					{
						while (m_nav.MoveToNext()) 
							if (m_nav.Name == "jackingStressRatio")
							{
								sValue = m_nav.Value;
								break;
							}
					}
					// Multiplies the ratio by the ultimate strength stored by an earlier MPS row;
					// 270 × 0.75 gives 202.5, and without that row the result is 0.
					sValue = (m_dUltTensStrength * Convert.ToDouble(sValue)).ToString();

					// collect vertical shear reinforcement definition
					m_nav.MoveToParent();
					m_nav.MoveToParent();
					m_nav.MoveToNext();
					while (m_nav.Name != "ShearReinforcementDefinitionsVert")
						m_nav.MoveToNext();
					if (m_nav.MoveToFirstChild())
					{
						m_arrayVertShear = new ArrayList();
						if (m_nav.MoveToFirstChild())
						{
							m_arrayVertShear.Add(m_nav.Value);
							while (m_nav.MoveToNext())
								if (m_nav.Name == "barSize" || m_nav.Name == "vertNumberOfLegs")
									m_arrayVertShear.Add(Convert.ToInt32(m_nav.Value));
						}
					}

					// collect horizontal shear reinforcement definition
					m_nav.MoveToParent();
					// Same climb for the horizontal definitions. Its children must appear in the
					// order barSize1, horzNumberOfLegs1, horzNumberOfLegs2 to match the indexes
					// used later.
					m_nav.MoveToParent();
					m_nav.MoveToNext();
					while (m_nav.Name != "ShearReinforcementDefinitionsHorz")
						m_nav.MoveToNext();
					if (m_nav.MoveToFirstChild())
					{
						m_arrayHorzShear = new ArrayList();
						if (m_nav.MoveToFirstChild())
						{
							m_arrayHorzShear.Add(m_nav.Value);
							while (m_nav.MoveToNext())
								if (m_nav.Name == "barSize1" || m_nav.Name == "horzNumberOfLegs1" ||
									m_nav.Name == "horzNumberOfLegs2")
								{
									if (m_nav.Value == "")
										m_arrayHorzShear.Add(0);
									else
										m_arrayHorzShear.Add(Convert.ToInt32(m_nav.Value));
								}
						}
					}
				}
				else if (sCellNumber == "MPS" && sCellDescription != "Estimated % P/S Loss")
				{
					if (CompareFirstElement(m_sPrestressName))
					{
						string sSearch = "";
						if (sCellDescription == "P/S Steel Ultimate Strength")
							sSearch = "ultimateTensileStrength";
						else if (sCellDescription == "P/S Steel Yield Strength")
							sSearch = "yieldStrength";
						else if (sCellDescription == "P/S Steel Modulus of Elasticity")
							sSearch = "modulusOfElasticity";
						
						while (m_nav.MoveToNext()) 
							if (m_nav.Name == sSearch)
							{
								sValue = m_nav.Value;
								break;
							}
					}
					// Stored for the "Jacking P/S Tension" row, which must therefore come after
					// this one.
					if (sCellDescription == "P/S Steel Ultimate Strength")
							m_dUltTensStrength = Convert.ToDouble(sValue);
				}
				else if (sCellDescription == "Beam Stirrup Yield Strength" ||
					sCellDescription == "Beam Fy Other Steel" )
				{
					bool bFound = false;
					if (sCellDescription == "Beam Stirrup Yield Strength")
						bFound = CompareFirstElement(m_sStirrupSteelName);
					else if ( sCellDescription == "Beam Fy Other Steel")
						bFound = CompareFirstElement(m_sMildSteelName);
					if (bFound)
						while (m_nav.MoveToNext()) 
							if (m_nav.Name == "yieldStrength")
							{
								sValue = m_nav.Value;
								break;
							}
				}
				else if (sCellDescription == "B2")
					sValue = ((m_dW1 - m_dW3)/2).ToString();
				else if (sCellDescription == "X1")
					sValue = (((m_dW2 - m_dW3) - 2*m_dB4)/2).ToString();
				else if ( sCellDescription == "Area Beam Long. Steel Positive" ||
					sCellDescription == "Area Beam Long. Steel Negative")
				{
					double fValue = Convert.ToDouble(sValue);
					// Half the beam area stored by the B1 row, minus the node value.
					sValue = (m_dBeamArea/2-fValue).ToString();
				}
				else if (sCellDescription == "Positive Steel CGS")
					sValue = (m_dDepth / 4).ToString();
				else if (sCellDescription == "Negative Steel CGS")
					sValue = (m_dDepth - (m_dT2 + m_dD1 + m_dB3)).ToString();
				else if (sCellDescription == "Vertical Spacing of Rows")
				{
					// Subtracts the current row's distance from the next row's verticalDistance; 2
					// and 4 give 2. If there is no next row, the cell is left empty.
					double val1 = 0;
					double val2 = Convert.ToDouble(sValue);
					
					m_nav.MoveToParent();
					if (m_nav.MoveToNext()) //rows (1, 2 & 3)
					{
						if (m_nav.MoveToFirstChild()) //individual row info
						{
							// verticalDistance must exist among the next row's children.
							while (m_nav.Name != "verticalDistance")
								m_nav.MoveToNext();
							val1 = Convert.ToDouble(m_nav.Value); // reset to a correct value for this cell
							sValue = (val1 - val2).ToString(); // current is assumed to be larger
						}
					}
					else // there is no row2 node.
						sValue = "";
				}

				else if (sCellDescription == "Total Number of Strands")
				{
					// Adds the third child of the current row and of every following row; for rows
					// of 10, 8 and 6 strands the total is 24.
					int iCount = 0;
					//total the strands for each row
					//row 1 should have value
					if (m_nav.MoveToFirstChild()) 
					{
						// Reads the third child of each row, the strand count.
						m_nav.MoveToNext(); //1st child is number, 2nd is distance, 3rd is "strandCount"
						m_nav.MoveToNext();
						iCount = iCount + Convert.ToInt32(m_nav.Value);
						m_nav.MoveToParent();
					}
					while (m_nav.MoveToNext()) 
					{
						if (m_nav.MoveToFirstChild()) 
						{
							m_nav.MoveToNext(); //1st child is number, 2nd is distance, 3rd is "strandCount"
							m_nav.MoveToNext();
							iCount = iCount + Convert.ToInt32(m_nav.Value);
							m_nav.MoveToParent();
						}
					}
					sValue = iCount.ToString();
				}
				else if (sCellDescription == "Vertical Shear Reinforcement Area")
				{
					// Computes an area only when the definition name matches; bar size 4 in US
					// units with 2 legs gives 0.20 × 2 = 0.4. The Jacking row must have filled the
					// array first.
					if ((string)m_arrayVertShear[0] == sValue)
					{
						double dSingleBar = GetNominalArea((int)m_arrayVertShear[1]);
						sValue = (dSingleBar * (int)m_arrayVertShear[2]).ToString();
					}
				}
				else if (sCellDescription == "Horizontal Shear Reinforcement Area")
				{
					if ((string)m_arrayHorzShear[0] == sValue)
					{
						// Both horizontal leg counts are added, so 2 and 0 legs with bar size 5 in
						// US units give 0.62.
						double dSingleBar = GetNominalArea((int)m_arrayHorzShear[1]);
						int totalLegs = (int)m_arrayHorzShear[2] + (int)m_arrayHorzShear[3];
						sValue = (dSingleBar * totalLegs ).ToString();
					}
				}
				else if (sCellDescription == "Stirrup Spacing" ||
					sCellDescription == "Horizontal Shear Stirrup Spacing")
				{
					// A spacing of "0" is replaced with the spacing child of the next sibling.
					if (sValue == "0")
					{
						m_nav.MoveToParent();
						if ((m_nav.MoveToNext()) && (m_nav.MoveToFirstChild()))
						{
							while (m_nav.Name != "spacing")
								m_nav.MoveToNext();
							sValue = m_nav.Value;
						}
					}
				}
				else if (sCellDescription == "Slab Concrete Strength" ||
					sCellDescription == "Concrete Density for Loads" ||
					sCellDescription == "Concrete Density for Ec" ||
					sCellDescription == "Slab Concrete Type" ||
					sCellDescription == "Slab Reinforcement Strength")
				{
					// The deck concrete name comes from the "Actual Slab Thickness" row, so that
					// row must come first.
					bool bFound = false;
					if (sCellDescription == "Slab Reinforcement Strength")
						bFound = CompareFirstElement(m_sDeckSteelName);
					else 
						bFound = CompareFirstElement(m_sDeckConcreteName);
					if (bFound)
						while (m_nav.MoveToNext())
						{
							string sSearch = "";
							if (sCellDescription == "Slab Concrete Strength")
								sSearch = "compressiveStrength28Day";
							else if (sCellDescription == "Concrete Density for Loads")
								sSearch = "densityForDl";
							else if (sCellDescription == "Concrete Density for Ec")
								sSearch = "densityForModulusOfElasticity";
							else if (sCellDescription == "Slab Concrete Type")
								sSearch = "compositionType";
							else if (sCellDescription == "Slab Reinforcement Strength")
								sSearch = "yieldStrength";

							if (m_nav.Name == sSearch)
							{
								sValue = m_nav.Value;
								if (m_nav.MoveToFirstAttribute())
								{
									sUnit = m_nav.Value;
									m_nav.MoveToParent();
								}
								break;
							}
						}
					if (sCellDescription == "Concrete Density for Loads" ||
						sCellDescription == "Concrete Density for Ec")
					{
						double fValue = Convert.ToDouble(sValue);
						fValue = ConvertForcePerVolumeUnit(fValue, sUnit, "lbcf");
						sValue = fValue.ToString();
					}
					else if (sCellDescription == "Slab Concrete Type")
						if (String.Compare(sValue, "Normal", true) == 0)
							sValue = "N";
						else if (String.Compare(sValue, "Sand-Lightweight", true) == 0)
							sValue = "S";
						else if (String.Compare(sValue, "All-Lightweight", true) == 0)
							sValue = "O";
				}
				else if (sCellDescription == "Drape Point Location")
				{
					// Uses the first row with a non-empty harpPointLeftDistance, as a rounded
					// percentage of span length: 30 over a span of 100 gives 30. The fallback is
					// 33.
					if (m_nav.MoveToFirstChild())
					{
						if (m_nav.MoveToFirstChild())
						{
							while (m_nav.Name != "harpPointLeftDistance")
								m_nav.MoveToNext();
							sValue = m_nav.Value;

							//if no node in the first row (directNumber), look for another row
							if (sValue == "")
							{
								m_nav.MoveToParent(); //get to rows(1 to 3)
								while (m_nav.MoveToNext())
								{
									if (m_nav.MoveToFirstChild())
									{
										while (m_nav.Name != "harpPointLeftDistance")
											m_nav.MoveToNext();
										sValue = m_nav.Value;
										if (sValue == "")
										{
											m_nav.MoveToParent();
										}
										else {break;}
									} 
								} 
							} 
							
							// if all three rows have no values
							if (sValue == "")
								sValue = "33";
							else
							{
								double distance = Convert.ToDouble(sValue);
								sValue = (Math.Round((distance*100) / m_dSpanLength, 0)).ToString();
							} 
						}// directNumber node
						else // No debondInfo node
							sValue = "33";
					}// Result
				}
			} 
			else if (sRule != "")
			{
				// Splitting "%x=5!y" on '=' or '!' gives ["%x", "5", "y"], so the value becomes
				// "5".
				if (sRule.StartsWith("%")) // converstion
				{
					string[] conv = {"=!"};
					// The rule is split on '=' or '!' into at most 3 parts, and the second part is
					// used as the value.
					string[] convArr = sRule.Split(conv[0].ToCharArray(), 3);
					if (convArr.Length >= 2)
						sValue = (string)convArr.GetValue(1);
				}
				else if (sRule.StartsWith("Default"))
				{
					// Grab the value after "="
					string[] def = {"=!"};
					
					// "Default=0.9" splits into ["Default", "0.9"], so the value becomes "0.9".
					string[] defArr = sRule.Split(def[0].ToCharArray(), 3);
					
					if (defArr.Length >= 2)
						sValue = (string)defArr.GetValue(1);
				}
				else if (sRule.StartsWith("N/A"))
					sValue = "";
				//only invoked when there are values for cell4
				else if (sUnit == "")// column2 is not related to xml directly and exclude those
				{
					//sRule = "Rectangular|No=Rectangular,IA=Pedestrian Railing..."
					sRule = sRule.TrimStart(',');
					string[] deli = {"|"};
					// Splits into at most three parts, so the third part keeps any further '|'.
					// With "Yes=Y|No=N|X", the value "no" maps to "N" and an unmatched value maps
					// to "X".
					string[] Rules = sRule.Split(deli[0].ToCharArray(), 3);

					// now sRules should contain "Rectangular" and "No=Rectangular".. subsets
					for (int jj = 0; jj < Rules.Length; jj++)
					{
						deli[0] = "=";
						string[] subDeli = ((string)Rules.GetValue(jj)).Split(deli[0].ToCharArray(), 2);

						//subRule seprated into two subsets.
						if (subDeli.Length == 2)
						{
							//Grab the value before "="
							string sSubKey = (string)subDeli.GetValue(0);
							sSubKey = sSubKey.TrimStart();
							sSubKey = sSubKey.TrimEnd();
							// Keys are compared case-insensitively against the raw value; if
							// nothing matches and the last part contains '=', the value is left
							// unchanged.
							if (String.Compare(sSubKey, sValue, true) == 0)
							{
								sValue = (string)subDeli.GetValue(1);
								break;
							}
							// else continue with next Rule instance
						}
						else
						{
							// The last entry without an '=' acts as the default when no pair
							// has matched.
							if (jj == Rules.Length-1)
								sValue = (string)subDeli.GetValue(0);						
						}
					} //end of for to go through each rule

				}
				else if (sCellDescription == "Prestress Transfer Time")
				{
					// Hours are divided by 24, so 48 becomes 2 days; months count as 30 days and
					// years as 365.
					double fValue = Convert.ToDouble(sValue);
					fValue = ConvertTimeUnit(fValue, sUnit, "day");
					sValue = fValue.ToString();
				}
			}			
			sValue = sValue.TrimStart();
			sValue = sValue.TrimEnd();
			// Rounding applies only to valued nodes with a unit, so 12.34567 becomes 12.346. A
			// non-numeric value throws here.
			if (sValue != "" && sUnit != "")
				sValue = (Math.Round(Convert.ToDouble(sValue), 3)).ToString();
			
			// ret is captured before the multi-value writes below overwrite sValue, so the
			// ListView shows the row's own value.
			string ret = sValue;

			if (sCellDescription == "System of Units")
			{
				if (sValue == "US")
					m_sUnitId = "US";
				else if (sValue == "SI")
					m_sUnitId = "SI";
			}
			else if ( sCellDescription == "Exterior/Interior")
			{
				if ( sValue == "E")
					m_bExteriorBeam = true;
				else 
					m_bExteriorBeam = false;
			}
			else if ( sCellDescription == "Span Length")
				m_dSpanLength = Convert.ToDouble(sValue);			
			else if ( sCellDescription == "Skew Angle")
				m_dSkewAngle = Convert.ToDouble(sValue);
			else if ( sCellDescription == "Designation or D")
				m_dDepth = Convert.ToDouble(sValue);
			else if (sCellDescription == "W1")
				m_dW1 = Convert.ToDouble(sValue);
			else if (sCellDescription == "W2")
				m_dW2 = Convert.ToDouble(sValue);
			else if ( sCellDescription == "W3")
				m_dW3 = Convert.ToDouble(sValue);
			else if ( sCellDescription == "T2")
				m_dT2 = Convert.ToDouble(sValue);
			else if ( sCellDescription == "B1")
			{
				// The beam area is read from the next sibling, while the output below still
				// carries the B1 value.
				m_nav.MoveToNext();
				m_dBeamArea = Convert.ToDouble(m_nav.Value);
			}
			else if ( sCellDescription == "B3")
				m_dB3 = Convert.ToDouble(sValue);
			else if ( sCellDescription == "B4")
				m_dB4 = Convert.ToDouble(sValue);
			else if ( sCellDescription == "D1")
				m_dD1 = Convert.ToDouble(sValue);
			else if ( sCellDescription == "Actual Slab Thickness")
			{
				// The deck concrete name is taken from the first child of the parent node.
				m_nav.MoveToParent();
				m_nav.MoveToFirstChild();
				m_sDeckConcreteName = m_nav.Value;
			}
			WriteOutputArray(sValue, sCellNumber);
			// special cases greater than one line
			if (sCellNumber == "SSI" && sCellDescription == "Draped or Debonded") 
			{
			}
			// (2) regardless of how many spans and which source is lifted, all info written out. 
			else if (sCellNumber == "SPL" && sCellDescription == "Span Length")
			{
				// For each following span group, writes its first two children to the same SPL
				// row.
				m_nav.MoveToParent();
				while (m_nav.MoveToNext())
				{
					if (m_nav.MoveToFirstChild())
					{
						sValue = m_nav.Value;
						WriteOutputArray(sValue, sCellNumber);
						//get Length value right away as well
						m_nav.MoveToNext();
						sValue = m_nav.Value;
						WriteOutputArray(sValue, sCellNumber);
						m_nav.MoveToParent();
					}
				}
			}
			// (3) Check spanBeamIndex = numspans+1, then it is for deck super structure
			else if (sCellNumber == "SKW" && sCellDescription == "Apply Skew Correction Factor")
			{
				// For each following group, writes its index, the stored skew angle and its
				// remaining children (empty becomes "0.0"), then "L" or "B". With 2 spans, index 3
				// gives "L".
				m_nav.MoveToParent();
				while (m_nav.MoveToNext())
				{
					if (m_nav.MoveToFirstChild())
					{						
						sValue = m_nav.Value; // spanBeamIndex
						int iIndex = Convert.ToInt32(sValue);
						WriteOutputArray(sValue, sCellNumber);

						sValue = m_dSkewAngle.ToString();
						WriteOutputArray(sValue, sCellNumber);
						while (m_nav.MoveToNext())
						{
							sValue = m_nav.Value;
							if (sValue == "")
								sValue = "0.0";
							WriteOutputArray(sValue, sCellNumber);
						}
						if (iIndex == m_iNumOfSpans+1) 
							sValue = "L";
						else 
							sValue = "B";
						WriteOutputArray(sValue, sCellNumber);
						m_nav.MoveToParent();
					}					
				}
			}
			//(4) beamDimension, debond, mixedDesign...fine for now cause those don't have problems with values = 2 lines
			else if (!(sCellNumber == "MCS" && sCellDescription == "Beam Concrete Initial Strength") &&
				!(sCellNumber == "MCA" && sCellDescription == "") &&
				!(sCellNumber == "MST" && sCellDescription == "") &&
				!(sCellNumber == "BDM" && sCellDescription == "") &&
				!(sCellNumber == "SCA" && sCellDescription == "") &&
				!(sCellNumber == "STI" && sCellDescription == "") &&
				!(sCellNumber == "DPL" && sCellDescription == ""))
			{
				// Each following load gets its own key, DLD1 upward, holding intensity (Parapets
				// becomes DC2), span count, distance and span count, length, loadStart and
				// loadEnd.
				if (sCellNumber == "DLD" && sCellDescription == "End Magnitude")
				{
					int iOccurs = 0;
					m_nav.MoveToParent();
					while (m_nav.MoveToNext())
					{
						iOccurs++;
						// Numbers each following load, so the keys are DLD1, DLD2, DLD3, and each load
						// starts its own output group.
						sCellNumber = "DLD" + iOccurs.ToString();
						if (m_nav.MoveToFirstChild()) //Intensity node
						{
							sValue = m_nav.Value;
							//need to convert in here AFTER making a copy for sValue to return
							if (0 == String.Compare(sValue, "Parapets", true))
								sValue = "DC2";
							WriteOutputArray(sValue, sCellNumber);
						}
						WriteOutputArray(m_iNumOfSpans.ToString(), sCellNumber);
						while (m_nav.MoveToNext())
						{
							if (m_nav.Name == "distance")
							{
								WriteOutputArray(m_nav.Value, sCellNumber);
								WriteOutputArray(m_iNumOfSpans.ToString(), sCellNumber);
							}
							else if (m_nav.Name == "length")
								WriteOutputArray(m_nav.Value, sCellNumber);
							else if (m_nav.Name == "loadStart")
								WriteOutputArray(m_nav.Value, sCellNumber);
							else if (m_nav.Name == "loadEnd")
								WriteOutputArray(m_nav.Value, sCellNumber);
						}
						m_nav.MoveToParent();
					}							
				}
			} //oneline
			return ret;
		}// end of ExtractValue()

		/// <summary>
		/// Appends to an existing key's row. A new key first queues the row of the previous new
		/// key, so each key is queued at most once here. It always returns true.
		/// </summary>
		private bool WriteOutputArray(string sValue, string sCommand)
		{
			ArrayList arrayCMD;
			if (m_arrayOutputCMD.ContainsKey(sCommand))
			{
				int iIndex = m_arrayOutputCMD.IndexOfKey(sCommand);
				arrayCMD = (ArrayList)m_arrayOutputCMD.GetByIndex(iIndex);
				arrayCMD.Add(sValue);
			}
			else
			{
				//enqueue previously stored one
				if (m_sPrevKey != "")
				{
					int nIndex = m_arrayOutputCMD.IndexOfKey(m_sPrevKey);
					ArrayList currArray = (ArrayList)m_arrayOutputCMD.GetByIndex(nIndex);
					m_FinalOutput.Enqueue(currArray);
				}
				arrayCMD = new ArrayList();
				arrayCMD.Add(sCommand);
				arrayCMD.Add(sValue);
				m_arrayOutputCMD.Add(sCommand, arrayCMD);
				m_sPrevKey = sCommand;
			}

			return true;
		}
		
		/// <summary>
		/// Steps from sibling group to sibling group until the first child's value equals sSearch.
		/// Returns whether a group matched; past the last group the caller keeps its own value.
		/// </summary>
		private bool CompareFirstElement(string sSearch)
		{
			// Leaves the navigator on the matching group's first child, so callers can scan that
			// group's later siblings.
			bool bNodeFound = true;
			m_nav.MoveToParent();
			m_nav.MoveToFirstChild(); //should be the one that has concreteName and/or material type ID
			while (m_nav.Value != sSearch)
			{
				m_nav.MoveToParent();
				if (!m_nav.MoveToNext())
				{
					bNodeFound = false;
					break;
				}
				m_nav.MoveToFirstChild();					
			} 
			return bNodeFound;
		}
		/// <summary>
		/// Searches the current group, then each following group, for the first element named
		/// sNodeName, and stops on it. It succeeds only if that element's value equals sSearch.
		/// </summary>
		private bool CompareAnyElement(string sNodeName, string sSearch)
		{
			bool bNodeFound = false;
			m_nav.MoveToParent();
			m_nav.MoveToFirstChild(); //should be the one that has concreteName and/or material type ID
			while (m_nav.MoveToNext()) 
			{
				if (m_nav.Name == sNodeName)
				{
					if (m_nav.Value == sSearch)
						bNodeFound = true;
					else
						bNodeFound = false;
					break;
				} 
			} 
			// If nothing matches in any later group, the navigator is left on the last group's
			// first child.
			while (!bNodeFound)
			{
				m_nav.MoveToParent();
				if (m_nav.MoveToNext()) //next beam type
				{
					m_nav.MoveToFirstChild();
					while (m_nav.MoveToNext()) 
					{
						if (m_nav.Name == sNodeName)
						{
							if (m_nav.Value == sSearch)
								bNodeFound = true;
							else
								bNodeFound = false;
							break;
						} 
					} 
				}
				else 
				{
					m_nav.MoveToFirstChild();
					break;
				}
			} // while (!bNodeFound)
			return bNodeFound;
		}

		private double ConvertTimeUnit(double dValue, string sFromUnit, string sToUnit)
		{
			// Units other than hours, months or years, and targets other than "day", leave the
			// value unchanged.
			if (sToUnit == "day")
				if (0 == String.Compare("Hours", sFromUnit, true))
					dValue /= 24;
				else if (0 == String.Compare("Months", sFromUnit, true))
					dValue *= 30;
				else if (0 == String.Compare("Years", sFromUnit, true))		
					dValue *= 365;

			return dValue;

		}
		private double ConvertLengthUnit(double dValue, string sFromUnit, string sToUnit)
		{
			if (sToUnit == "ft")
				if (0 == String.Compare("in", sFromUnit, true))
					dValue *= 12;

			return dValue;
		}
		private double ConvertForcePerVolumeUnit(double dValue, string sFromUnit, string sToUnit)
		{
			if (sToUnit == "lbcf")
				if (0 == String.Compare("kcf", sFromUnit, true))
					dValue *= 1000;
			
			return dValue;
		}

		/// <summary>
		/// Returns a per-bar area by bar size from one of two tables; any unit id other than "US"
		/// uses the second table, and sizes outside 3–7 return 0.
		/// </summary>
		private double GetNominalArea(int iBarsize)
		{
			double value = 0;
			switch (iBarsize)
			{
				case 3:
					if (m_sUnitId == "US")
						value = 0.11;
					else
						value = 71;
					break;
				case 4:
					if (m_sUnitId == "US")
						value = 0.20;
					else
						value = 129;
					break;
				case 5:
					if (m_sUnitId == "US")
						value = 0.31;
					else
						value = 200;
					break;
				case 6:
					if (m_sUnitId == "US")
						value = 0.44;
					else
						value = 284;
					break;
				case 7:
					if (m_sUnitId == "US")
						value = 0.6;
					else
						value = 387;
					break;
			}
			return value;
		}
	}//end of class
}
