using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.IO;

namespace ELMStart
{
	public partial class ValidatePretty : Form
	{
		string m_XmlText = "";  // Xml-Text aus der Datei
		string m_XmlSchema = "";// Xml-Text aus SalaryDeclaration.txt (Id = Schema)

		public ValidatePretty()
		{
			InitializeComponent();
		}

		public void FillErrorText(string ErrorText, string XMLFileName)
		{
			// Apostrophes become spaces, so after trimming, the field at index 3 holds the id
			// without quotes.
			ErrorText = ErrorText.Replace("'", " ");// ARA-Tests
			richTextBox1.Text = ErrorText;

			string[] errorTextSplit = ErrorText.Split('\n');
			// ErrorText needs at least three lines. The third line is split on ':', and its fourth
			// field, when present, is the id to highlight.
			errorTextSplit = errorTextSplit[2].Split(':');// Pos 2 enthält die Art des Fehlers
			if (errorTextSplit.Length > 3)// Falls keine Benutzer-Id vorhanden ist (Fehler in XML-Datei selbst (z.B. < statt &lt; etc.))
			{
				errorTextSplit[3] = errorTextSplit[3].Trim();// Die Benutzer-Id
				// Highlights the first occurrence of the id anywhere in the error text.
				richTextBox1.Select(ErrorText.IndexOf(errorTextSplit[3]), errorTextSplit[3].Length);
				richTextBox1.SelectionColor = Color.Red;
				richTextBox1.SelectionFont = new Font(richTextBox1.Font, FontStyle.Bold);
				richTextBox1.SelectionLength = 0;
			}

			m_XmlText = File.ReadAllText(XMLFileName);
			m_XmlSchema = File.ReadAllText(Application.StartupPath + @"\SalaryDeclaration.txt");

			// Vorsicht, falsch verschachtelte oder falsch abgeschlossene Seiten werden von Prettify nicht korrekt formatiert
			try
			{
				// If parsing fails, m_XmlText keeps the raw file text, and offsets are later
				// looked up in whichever text is stored.
				m_XmlText = XDocument.Parse(m_XmlText, LoadOptions.PreserveWhitespace).ToString();
			}
			catch (System.Exception)
			{				
			}

			// Schreiben des XML-Texts in Box 2
			richTextBox2.Text = m_XmlText;
		}

		/* Formats a xml with indentation and returns it. */
		private string PrettyXml(string xml)
		{
			var stringBuilder = new StringBuilder();

			var element = XElement.Parse(xml);

			// Each attribute goes on its own line, and no XML declaration is written.
			var settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			settings.Indent = true;
			settings.NewLineOnAttributes = true;

			using (var xmlWriter = XmlWriter.Create(stringBuilder, settings))
			{
				element.Save(xmlWriter);
			}

			return stringBuilder.ToString();
		}

		// Tag für Prettify ermitteln für <xx/> Tags
		private string getTag(int pos)
		{
			// Returns the text from the nearest '<' before pos through its '>'. It is empty if pos
			// < 2 or no '<' precedes pos.
			string tagText = "";
			if (pos < 2)
				return tagText;
			if (pos > m_XmlText.Length)
				pos = m_XmlText.Length - 8;// Evtl. sind im Fakturierungsbereich die Meldungs-Tags nicht richtig definiert (bei Fehler 3000)
			// Suche vor der Position nach 3 Sonderzeichen: 
			// 1.<  2./  3.>	
			if (m_XmlText[pos - 2] == '/')// Bei <xx/> zuerst den gesamten Tag-Namen aus dem text ermitteln
			{
				// A '/' at pos - 2 means pos lies just past the "/>" of an empty tag such as
				// <xx/>, whose text is collected first.
				pos = pos - 3;
				while (pos-- > 0)
				{
					if (m_XmlText[pos] == '<')
					{
						// The search for the enclosing tag goes on before this tag.
						int tagStart = pos;
						while (m_XmlText[pos] != '>')
						{
							tagText += m_XmlText[pos++];
						}
						tagText += ">";
						pos = tagStart;
						break;
					}
				}
			}
			while (pos-- > 0)
			{
				if (m_XmlText[pos] == '<')
				{
					while (m_XmlText[pos] != '>')
					{
						tagText += m_XmlText[pos++];
					}
					tagText += ">";
					return tagText;
				}
			}
			return tagText;
		}

		// Tag für Prettify neben dem Fehler in Box 1 einfügen
		private void addTag(int pos, string tag)
		{
			// Tag zusammenstellen
			string sTag = "";
			// Searches forward from pos + 1 for "<tag>", then appends everything through "</tag>"
			// in green.
			while (pos++ < m_XmlText.Length)
			{
				if (m_XmlText.Substring(pos, tag.Length + 2) == "<" + tag + ">")// Erst vorwärts suchen bis zum ersten Tag (bei Person kann die Benutzer-Id dazwischen liegen)
				{
					while (pos < m_XmlText.Length)
					{
						if (m_XmlText.Substring(pos, tag.Length + 3) == "</" + tag + ">")// dann weiter bis zum schliessenden Tag
						{
							while (m_XmlText[pos] != '>')
							{
								sTag += m_XmlText[pos++];
							}
							// <xx>::::</xx> ausgeben
							AppendText(richTextBox2, sTag + ">\n", Color.Green);

							return;
						}
						else
							sTag += m_XmlText[pos++];
					}
				}
			}
		}

		// Schema-Erklärung anhängen
		private void addDescription(int pos, string text)
		{
			// Liegt die Beschreibung in der gewählten Applikations-Sprache vor
			string xmlTextCompare = "<xs:documentation xml:lang=\"de\"";
			// Descriptions are German unless the application language is French.
			if (Program.ELMMain.AppLanguage == Swissdec.Elm.Viewgen.Shared.Language.fr)
				xmlTextCompare = "<xs:documentation xml:lang=\"fr\"";

			while (pos++ < m_XmlSchema.Length - xmlTextCompare.Length)
			{
				if (m_XmlSchema.Substring(pos, xmlTextCompare.Length) == xmlTextCompare)
				{
					// Beschreibung zusammenstellen
					while (pos < m_XmlSchema.Length)
					{
						if (m_XmlSchema.Substring(pos, 19) == "</xs:documentation>")
						{
							AppendText(richTextBox2, text + "</xs:documentation>\n", Color.Black);
							return;
						}
						else
							text += m_XmlSchema[pos++];
					}
				}
			}
		}

		// Schema-Tag anhängen
		private void addSchemaTag(string key)
		{
			int pos = 0;
			string sKey = "name=\"" + key + "\"";
			string sTag = "";
			// Only the first name="key" match in the schema is used. Its text up to '>' is shown
			// in blue, followed by the next description after it.
			while (pos++ < m_XmlSchema.Length - sKey.Length)
			{
				if (m_XmlSchema.Substring(pos, sKey.Length) == sKey)
				{
					// Tag zusammenstellen
					while (m_XmlSchema[pos] != '>')
					{
						sTag += m_XmlSchema[pos++];
					}
					AppendText(richTextBox2, sTag + "\n", Color.Blue);

					addDescription(pos, "");
					return;
				}
			}
		}

		// Position des Personenblocks ermitteln
		private int getPersonPos(int pos)
		{
			if (pos < 0)
				return 0;
			if (pos > m_XmlText.Length - 8)
				pos = m_XmlText.Length - 8;
			// Scans backward to the nearest "<Person>" and appends EmployeeNumber, Lastname and
			// Firstname in that order. Returns 0 if none is found.
			while (pos-- > 0)
			{
				if (m_XmlText.Substring(pos, 8) == "<Person>")
				{
					addTag(pos, "EmployeeNumber");// Fehlermeldung kennt nur diese Id, die anderen 2 Tags sind hier zur Veranschaulichung der Personen zugehörigkeit gedacht					
					addTag(pos, "Lastname");
					addTag(pos, "Firstname");
					return pos;
				}
			}
			return 0;
		}

		// Text auf Box anhängen
		public static void AppendText(RichTextBox box, string text, Color color, bool bold = true)
		{
			// Moving the caret to the end first makes the colour apply only to the appended text.
			// The box colour is restored afterwards.
			box.SelectionStart = box.TextLength;
			box.SelectionLength = 0;
  
			box.SelectionColor = color;
			box.AppendText(text);
			box.SelectionColor = box.ForeColor;
		}

		// Position vom XML-Text ermitteln nach Fehlermeldung
		private void richTextBox1_SelectionChanged(object sender, EventArgs e)
		{
			string selectString = richTextBox1.SelectedText;
			if (selectString.Length > 0)
			{
				// A selection starting with a digit is read as a character offset into m_XmlText,
				// e.g. 431090.
				if (selectString[0] >= '0' && selectString[0] <= '9')// z.B. 561090}
				{
					richTextBox2.Text = "";
					try
					{
						int pos = Convert.ToInt32(selectString);// 431090
						// Called first so the person lines appear above the red tag. A non-numeric
						// selection throws in Convert.ToInt32 before anything is appended.
						getPersonPos(pos);// für die EmployeeNumber

						AppendText(richTextBox2, getTag(pos) + "\n", Color.Red);
					}
					catch
					{

					}

				}
				else
				{
					// Any other selection is taken as a schema element name.
					selectString = selectString.Trim();
					addSchemaTag(selectString);
				}
			}
		}

		// Schema-Tag für Position vom XML-Text ermitteln
		private void richTextBox2_SelectionChanged(object sender, EventArgs e)
		{
			string selectString = richTextBox2.SelectedText;
			if (selectString.Length > 0)// tabs löschen etc.
			{
				selectString = selectString.Trim();
				addSchemaTag(selectString);
			}
			richTextBox2.DeselectAll();// das unheimliche Selektieren verhindern
		}
	}
}
