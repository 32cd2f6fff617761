/*
 * Mutable start-and-length pair that the string helpers use for substring positions.
 */
namespace Lorlatro.Common.Helpers
{
	public class Range
	{
		public int Start { get; set; }

		public int Length { get; set; }

		public Range()
		{ }

		public Range(int start, int length)
		{
			this.Start = start;
			this.Length = length;
		}
	}
}
