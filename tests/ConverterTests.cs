/*
 * Tests that drive CMainForm.ConvertFiles and check the written command file. The input is either
 * the shipped example files or inline XML and template text written to temporary files. The fixed
 * five-line header and the four closing commands are asserted and then stripped. Conversions that
 * may show a prompt run on a separate STA thread, where a timer clicks the requested button, and a
 * join timeout turns a hang into a failure. The last test opens the About box from the menu and
 * checks that the main window is enabled again afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Converter;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Tests
{
	public class ConverterTests
	{
		/// <summary>
		/// The folder is found four directories above the test binaries, so the tests depend on
		/// that build output layout.
		/// </summary>
		private static readonly string TEMPLATES = Path.GetFullPath(Path.Combine(
			AppDomain.CurrentDomain.BaseDirectory, "../../../../Converter/Templates"));

		private static readonly string[] HEADER = {
			"! ***********************************************************************",
			"! PROGRAM:",
			"! LRFD Prestress Concrete Girder Design and Rating",
			"!",
			"! ***********************************************************************" };

		private static readonly string[] CLOSING = { "OIN 1", "OAN", "OSC", "ORF" };

		// Runs the main window's conversion and returns the command lines between the header and
		// the closing commands.
		private static string[] Convert(string sXMLFileName, string sTemplateFileName)
		{
			string sOutput = Path.GetTempFileName();
			Assert.True(new CMainForm().ConvertFiles(sXMLFileName, sTemplateFileName, sOutput));
			string[] lines = File.ReadAllLines(sOutput);
			File.Delete(sOutput);
			// The first five lines must match HEADER exactly, and the last four must match CLOSING
			// in this order.
			Assert.Equal(HEADER, lines.Take(5));
			Assert.Equal(CLOSING, lines.Skip(lines.Length - 4));
			// This keeps the lines between header and closing. For example, a 23-line file yields
			// 23 - 9 = 14 command lines, which is the count the shipped example expects.
			return lines.Skip(5).Take(lines.Length - 9).ToArray();
		}

		private static string[] ConvertText(string sXML, string sTemplate)
		{
			string sXMLFileName = Path.GetTempFileName();
			string sTemplateFileName = Path.GetTempFileName();
			File.WriteAllText(sXMLFileName, sXML);
			File.WriteAllText(sTemplateFileName, sTemplate);
			// The finally block deletes both temporary inputs even when the conversion or an
			// assertion throws.
			try
			{
				return Convert(sXMLFileName, sTemplateFileName);
			}
			finally
			{
				File.Delete(sXMLFileName);
				File.Delete(sTemplateFileName);
			}
		}

		[Fact]
		public void ConvertsExampleWithShippedTemplate()
		{
			string[] lines = Convert(Path.Combine(TEMPLATES, "ExampleBridge.xml"),
				Path.Combine(TEMPLATES, "Template.txt"));

			Assert.Equal(new[] {
				"GEN US,4,E,3.5,1.5,3.5,1.33,1.15,30",
				"SPL 2,1,60,2,80",
				"SKW R,1,30,0.95,1.1,B,2,30,0.97,0.0,B,3,30,1,1,L",
				"DLD DW,0,140,0.025,0.025",
				"DLD DC2,2,0,2,140,0.3,0.3",
				"BDM IA,45,16,22,7,7,7.5,4.5,4.5,4.5,6,3",
				"MCS 6.5,5.5,155,150,60,40",
				"MCA 1,-3.3,0.2,-3.9,0.48,-2.93,-2.6,-2.4",
				"MPS 270,243,28500,202.5,20,0.75",
				"MST 270,268,11.25,27.5",
				"STI 0.4,6,0.62,12",
				"SCA 8,4,150,145,N,40,",
				"SSI D,22,2",
				"DPL 40" }, lines);
		}

		// Converts on a thread of its own that answers any message box with the given button, so
		// that a conversion that hangs fails the test by timing out instead of hanging it.
		private static string[] ConvertTextAnswering(string sXML, string sTemplate, DialogResult answer)
		{
			string[] lines = null;
			Exception error = null;
			Thread thread = new Thread(() =>
			{
				// A Windows Forms timer ticks through the message loop of the thread that created
				// it, and a modal prompt pumps that loop, so ticks arrive while the conversion
				// waits for an answer.
				Timer timer = new Timer { Interval = 200 };
				timer.Tick += (sender, e) =>
				{
					// The open forms are copied to an array first, because clicking a button can
					// close a form and change the collection while it is being enumerated.
					foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
						open.Controls.OfType<Button>().First(button => button.Text == answer.ToString()).PerformClick();
				};
				timer.Start();
				try
				{
					lines = ConvertText(sXML, sTemplate);
				}
				catch (Exception e)
				{
					// The exception is kept and checked on the test thread after Join, because
					// otherwise it would not reach the test's assertions.
					error = e;
				}
				timer.Stop();
			});
			// As a background thread, a conversion that is still stuck after the join timeout does
			// not keep the test process alive.
			thread.IsBackground = true;
			// Windows Forms windows and dialogs need a single-threaded apartment.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();

			// Join returns false after 30 seconds, which fails the test instead of blocking it.
			Assert.True(thread.Join(TimeSpan.FromSeconds(30)));
			Assert.Null(error);
			return lines;
		}

		[Fact]
		public void DeclinedAbortForAMissingNodeGoesOnWithTheNextRows()
		{
			// Answering No declines the abort. The row for the missing a.y adds no field, so only
			// the last row's 20 follows GEN.
			string[] lines = ConvertTextAnswering("<a><x>5</x></a>",
				"Data GEN\nMissing, a.y\nEstimated % P/S Loss, , %=20\n", DialogResult.No);

			Assert.Equal(new[] { "GEN 20" }, lines);
		}

		[Fact]
		public void MaterialRowsReadTheNamedGroupOrKeepTheirOwnValue()
		{
			// The beam concrete and the stress limit match in the first group; no strand is named
			// P0, so the strand rows keep their own values; the deck concrete's density is in kcf
			// while the first concrete's is in pcf.
			string[] lines = ConvertTextAnswering(
				"<b><s><n>B</n><g><l>1</l><r>2</r></g><defaultBeamConcreteName>C1</defaultBeamConcreteName>" +
				"<defaultPrestressTendonsName>P0</defaultPrestressTendonsName></s>" +
				"<c><k><name>C1</name><compressiveStrength28Day>6</compressiveStrength28Day>" +
				"<densityForDl unit=\"pcf\">150</densityForDl></k>" +
				"<k><name>C2</name><densityForDl unit=\"kcf\">0.145</densityForDl></k></c>" +
				"<l><x><spanNumber>1</spanNumber><concreteName>C1</concreteName>" +
				"<initComprGirderLrfd>3.3</initComprGirderLrfd></x></l>" +
				"<p><x><name>P1</name><ultimateTensileStrength>270</ultimateTensileStrength></x></p>" +
				"<d><x><spanNumber>1</spanNumber><psStrandName>P1</psStrandName>" +
				"<jackingStressRatio>0.75</jackingStressRatio></x></d>" +
				"<ShearReinforcementDefinitionsVert><x><name>V</name></x></ShearReinforcementDefinitionsVert>" +
				"<ShearReinforcementDefinitionsHorz><x><name>H</name></x></ShearReinforcementDefinitionsHorz>" +
				"<e><n>C2</n><t>8</t></e></b>",
				"Data GEN\nDeck Overhang, b.s.g.l, !\n" +
				"Concrete MCS\nBeam Concrete 28 Day Strength, b.c.k.name, !\n" +
				"Stresses MCA\nInitial Allowable Compression, b.l.x.concreteName, !\n" +
				"Strands MPS\nP/S Steel Ultimate Strength, b.p.x.ultimateTensileStrength, !\n" +
				"Jacking P/S Tension, b.d.x.jackingStressRatio, !\n" +
				"Slab SCA\nActual Slab Thickness, b.e.t\nConcrete Density for Loads, b.c.k.densityForDl, !\n",
				DialogResult.Yes);

			// The expected numbers come from the XML: 0.75 × 270 = 202.5 for the jacking tension,
			// the compression 3.3 is written as -3.3, and the deck density 0.145 kcf appears as
			// 145.
			Assert.Equal(new[] { "GEN 2", "MCS 6", "MCA -3.3", "MPS 270,202.5", "SCA 8,145" }, lines);
		}

		[Fact]
		public void TemplateCommandLinesNameTheRowsAfterThem()
		{
			// A row before any command and a row after a blank line have no command and are not
			// written; "Girder LOA " names LOA.
			string[] lines = ConvertText("<a><x>5</x></a>",
				"Before Command, a.x\nGirder LOA \nValue, a.x\n\nCleared, a.x\n");

			Assert.Equal(new[] { "LOA 5" }, lines);
		}

		[Fact]
		public void UnitsRoundValuesAndSetSidewalkWidth()
		{
			string[] lines = ConvertText(
				"<a><u>SI</u><o unit=\"m\">3.50049</o><r unit=\"m\">1</r><e unit=\"m\" /></a>",
				"Data GEN\nSystem of Units, a.u\nDeck Overhang, a.o, !\n" +
				"Distance to Outermost Wheel, , !\nEmpty, a.e\n");

			// The overhang 3.50049 is written as 3.5, the derived distance keeps all the digits of
			// 2.90049, and the empty a.e element gives 0.
			Assert.Equal(new[] { "GEN SI,3.5,2.90049,0" }, lines);
		}

		[Fact]
		public void RulesMapAndComputeOtherBranches()
		{
			string[] lines = ConvertText(
				"<a><g><b>G1</b></g><t>Interior</t><s>Bulb Tee</s></a>",
				"Data GEN\nNumber of Beams, a.g, !\nExterior/Interior, a.t, Exterior=E|Interior=I|E\n" +
				"Centerline Exterior Beam to Curb, , !\nShape of Beam, a.s, !\nKind, a.s, Box=X|Slab=Y|Z\n");

			// Interior matches its own pair and gives I, while Bulb Tee matches neither pair of
			// the last rule, so that rule's trailing Z is used.
			Assert.Equal(new[] { "GEN 2,I,,IP,Z" }, lines);
		}

		private static MenuItem FindMenuItem(Form form, string sText)
		{
			// Only the items one level under the top menus are searched, by text that includes the
			// accelerator ampersand. First throws if no item matches.
			return form.Menu.MenuItems.Cast<MenuItem>().SelectMany(menu => menu.MenuItems.Cast<MenuItem>())
				.First(item => item.Text == sText);
		}

		[Fact]
		public void AboutBoxClosesAndGivesTheMainWindowBack()
		{
			// The main window runs on its own thread, so that a dialog that does not give it back
			// fails the test by timing out instead of hanging it; Exit must end the program.
			bool bAboutSeen = false, bEnabledAfter = false;
			Thread thread = new Thread(() =>
			{
				CMainForm form = new CMainForm();
				Timer timer = new Timer { Interval = 200 };
				timer.Tick += (sender, e) =>
				{
					foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
						if (open is CAboutBox && open.Visible)
						{
							bAboutSeen = true;
							((Button)open.AcceptButton).PerformClick();
						}
				};
				// The handlers run after the window is shown, so the About box gets a real owner.
				// PerformClick on About stays inside ShowDialog until the timer clicks the box's
				// accept button.
				form.Shown += (sender, e) =>
				{
					timer.Start();
					FindMenuItem(form, "&About...").PerformClick();
					timer.Stop();
					// While a modal dialog is open its owner is disabled, so Enabled read after it
					// returns shows that the main window was given back.
					bEnabledAfter = form.Enabled;
					// Closing the main form ends Application.Run, which lets the thread finish
					// before the join timeout.
					FindMenuItem(form, "E&xit").PerformClick();
				};
				Application.Run(form);
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();

			Assert.True(thread.Join(TimeSpan.FromSeconds(30)));
			Assert.True(bAboutSeen);
			Assert.True(bEnabledAfter);
		}
	}
}
