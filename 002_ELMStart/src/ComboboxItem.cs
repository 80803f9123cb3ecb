/*
 * Pairs display text with a value; list controls show Text.
 */
using System.Windows.Forms;

namespace ELMStart
{
	public class ComboboxItem
	{
		public string Text { get; set; }
		public object Value { get; set; }

		public override string ToString()
		{
			return Text;
		}
	}
}
