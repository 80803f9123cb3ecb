/*
 * Plain settable holder pairing a canton abbreviation with its address type.
 */
namespace ELMStart.Model
{
	public class CantonData
	{
		public string CantonShort { get; set; }
		public CantonAddressType CantonType { get; set; }
	}
}
