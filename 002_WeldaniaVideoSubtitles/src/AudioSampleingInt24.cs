/*
 * Measures loudness from interleaved signed 24-bit little-endian audio, read three bytes at a time
 * through the Int24 struct. The envelope pass matches the 16-bit one, but it sums in a long and
 * scales each piece's mean magnitude by 2^23. TakePcmAndSamples then keeps the high 16 bits of
 * each value and mixes each frame into one short for pcm.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Weldania.Video.Subtitles
{
	/// <summary>
	/// Three bytes with no padding, so sizeof(Int24) is 3 and each pointer step lands on the next
	/// packed value.
	/// </summary>
	public unsafe struct Int24
	{
		public byte V0;
		public byte V1;
		public byte V2;

		/// <summary>
		/// This is 2^23, the magnitude of the most negative value, so a full-scale point is at most
		/// 1.
		/// </summary>
		public const int MaxValue = 8388608;

		/// <summary>
		/// Assembles V2:V1:V0 and sign-extends from bit 23, so bytes 0xFF, 0xFF, 0xFF give -1 and
		/// bytes 0x00, 0x00, 0x80 give -8388608.
		/// </summary>
		public int GetVal()
		{
			if ((this.V2 & 0x80) != 0)
			{
				return (unchecked((int)0xFF000000) | (this.V2 << 16) | (this.V1 << 8) | this.V0);
			}
			else
			{
				return (this.V2 << 16) | (this.V1 << 8) | this.V0;
			}
		}
	}
	public class AudioSampleingInt24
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
			// A long holds the sum because a piece of 8820 values near 2^23 goes past the int
			// range.
			long sumVal = 0;
			int VoicesPerPiece = sampleRate * channels / samplingRate;//多少声音采样为1个片元
			fixed (byte* p = buff)
			{
				int len = buff.Length;//需要填充的音频数据大小
				int m = 0;//采样计数

				Int24* sp = (Int24*)p;
				len = Math.Min(len * 8 / sampleSize, buff.Length / sizeof(Int24));
				int i = 0;
				while (i < len)
				{
					sumVal += Math.Abs(sp->GetVal());
					PieceCount++;
					if (PieceCount >= VoicesPerPiece)
					{
						samples.Add((float)sumVal / ((float)VoicesPerPiece * Int24.MaxValue));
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
						samples.Add((float)sumVal / ((float)VoicesPerPiece * Int24.MaxValue));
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

				Int24* sp = (Int24*)p;
				len = Math.Min(len * 8 / sampleSize, buff.Length / sizeof(Int24));
				int i = 0;
				while (i < len)
				{
					sumVal += Math.Abs(sp->GetVal());
					PieceCount++;
					if (PieceCount >= VoicesPerPiece)
					{
						samples.Add((float)sumVal / ((float)VoicesPerPiece * Int24.MaxValue));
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
						samples.Add((float)sumVal / ((float)VoicesPerPiece * Int24.MaxValue));
					}
				}
				if (pcm == null)
				{
					return;
				}
				Int24* ep = (Int24*)p + buff.Length / sizeof(Int24);

				if (channels == 1)
				{
					for (sp = (Int24*)p; sp < ep; sp++)
					{
						// The shift keeps the high 16 bits of the 24-bit value.
						short v = (short)(sp->GetVal() >> 8);
						pcm.Add(v);
					}
				}
				else if (channels == 2)
				{
					ep--;
					int val = 0;
					for (sp = (Int24*)p; sp < ep; sp += 2)
					{
						// Each channel is cut to 16 bits before adding, so the sum fits an int and
						// the halved result fits a short.
						val = (sp->GetVal() >> 8) + (sp[1].GetVal() >> 8);
						pcm.Add((short)(val >> 1));
					}
				}
				else if (channels > 2)
				{
					int val = 0;
					ep = ep - channels + 1;
					int per = 1024 / channels;
					for (sp = (Int24*)p; sp < ep; sp += channels)
					{
						val = 0;
						for (int k = 0; k < channels; k++)
						{
							val += (sp + k)->GetVal() >> 8;
						}
						pcm.Add((short)((val * per) >> 10));
					}
				}
			}
		}
	}
}
