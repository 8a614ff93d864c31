/*
 * Builds the loudness envelope and an optional mono stream from interleaved signed 32-bit samples.
 * Piece sums are kept in a long, and each point is the mean magnitude over Int32.MaxValue. For
 * pcm, frames are mixed at full width and only then shifted down to their high 16 bits.
 */
using System;
using System.IO;
using System.Collections.Generic;
namespace Weldania.Video.Subtitles
{
	public class AudioSampleingInt32
	{
		public List<float> Samples = new List<float>();
		public Stream PCMStream { get; set; }

		public void Handle()
		{
			;
		}

		public unsafe void TakeSamples(byte[] buff, List<float> samples, int sampleRate, int sampleSize, int channels, int samplingRate = 10)
		{
			int PieceCount = 0;//片元段数
			long sumVal = 0;
			int VoicesPerPiece = sampleRate * channels / samplingRate;//多少声音采样为1个片元
			fixed (byte* p = buff)
			{
				int len = buff.Length;//需要填充的音频数据大小
				int m = 0;//采样计数

				int* sp = (int*)p;
				// With sampleSize 32 the bit-based limit equals buff.Length / 4.
				len = Math.Min(len * 8 / sampleSize, buff.Length / sizeof(int));
				int i = 0;
				while (i < len)
				{
					// Widening before Math.Abs matters: Math.Abs on int.MinValue throws
					// OverflowException, while the long gives 2147483648.
					sumVal += Math.Abs((long)*sp);
					PieceCount++;
					if (PieceCount >= VoicesPerPiece)
					{
						samples.Add((float)sumVal / ((float)VoicesPerPiece * Int32.MaxValue));
						PieceCount = 0;
						sumVal = 0;
						m++;
					}
					i++;
					sp++;
				}
				if (m < samplingRate)
				{
					for (int j = m; j < samplingRate; j++)
					{
						samples.Add((float)sumVal / ((float)VoicesPerPiece * Int32.MaxValue));
					}
				}
			}
		}

		public unsafe void TakePcmAndSamples(byte[] buff, List<float> samples, List<short> pcm, int sampleRate, int sampleSize, int channels, int samplingRate = 10)
		{
			fixed (byte* p = buff)
			{
				int len = buff.Length;//需要填充的音频数据大小
				int PieceCount = 0;//片元段数
				long sumVal = 0;
				int VoicesPerPiece = sampleRate * channels / samplingRate;//多少声音采样为1个片元
				int m = 0;//采样计数

				int* sp = (int*)p;
				len = Math.Min(len * 8 / sampleSize, buff.Length / sizeof(int));
				int i = 0;
				while (i < len)
				{
					sumVal += Math.Abs((long)*sp);
					PieceCount++;
					if (PieceCount >= VoicesPerPiece)
					{
						samples.Add((float)sumVal / ((float)VoicesPerPiece * Int32.MaxValue));
						PieceCount = 0;
						sumVal = 0;
						m++;
					}
					i++;
					sp++;
				}
				if (m < samplingRate)
				{
					for (int j = m; j < samplingRate; j++)
					{
						samples.Add((float)sumVal / ((float)VoicesPerPiece * Int32.MaxValue));
					}
				}
				if (pcm == null)
				{
					return;
				}
				// The pcm end pointer covers the whole buffer and ignores the sampleSize cap used
				// above.
				int* ep = (int*)p + buff.Length / sizeof(int);

				if (channels == 1)
				{
					for (sp = (int*)p; sp < ep; sp++)
					{
						// Keeps the high 16 bits of each 32-bit value.
						short v = (short)(*sp >> 16);
						pcm.Add(v);
					}
				}
				else if (channels == 2)
				{
					ep--;
					int val = 0;
					for (sp = (int*)p; sp < ep; sp += 2)
					{
						// Adding in a long stops two large same-sign values from wrapping, and
						// halving brings the mean back into int range.
						val = (int)(((long)(*sp) + sp[1]) >> 1);
						pcm.Add((short)(val >> 16));
					}
				}
				else if (channels > 2)
				{
					long val = 0;
					ep = ep - channels + 1;
					int per = 1024 / channels;
					for (sp = (int*)p; sp < ep; sp += channels)
					{
						val = 0;
						for (int k = 0; k < channels; k++)
						{
							val += sp[k];
						}
						// The long sum of the frame is scaled by per/1024, about 1/channels, then
						// shifted by 16. With 4 channels per is 256, an exact quarter.
						pcm.Add((short)(((val * per) >> 10) >> 16));
					}
				}
			}
		}
	}
}
