/*
 * Holds a span of audio whose Start and End are step counts that the properties multiply by
 * TimeStep into seconds.
 */
namespace Weldania.Video.Subtitles
{
	public class AudioSegment
	{
		public int Start;
		public int End;
		public double TimeStep;
		public byte[] Data;
		public long StreamStart { get; set; }
		public long StreamEnd { get; set; }
		public double StartSeconds
		{
			get
			{
				return Start * TimeStep;
			}
		}
		public double EndSeconds
		{
			get
			{
				return End * TimeStep;
			}
		}
	}
}
