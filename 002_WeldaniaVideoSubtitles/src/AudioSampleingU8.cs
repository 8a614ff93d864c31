using System;
using System.IO;
using System.Collections.Generic;

namespace Weldania.Video.Subtitles
{
	/// <summary>
	/// The 8-bit unsigned version, where each byte is one sample.
	/// </summary>
	public class AudioSampleingU8
	{
		public List<float> Samples = new List<float>();
		public Stream PCMStream { get; set; }

		public void Handle()
		{
			;
		}

		/// <summary>
		/// Bytes are unsigned and centred at 128, so the magnitude is the byte's distance from 128
		/// over 255 and a point ranges from 0 to about 0.5.
		/// </summary>
		public unsafe void TakeSamples(byte[] buff, List<float> samples, int sampleRate, int sampleSize, int channels, int samplingRate = 10)
		{
			int PieceCount = 0;//片元段数
			int sumVal = 0;
			int VoicesPerPiece = sampleRate * channels / samplingRate;//多少声音采样为1个片元
			fixed (byte* p = buff)
			{
				int len = buff.Length;//需要填充的音频数据大小
				int m = 0;//采样计数

				byte* sp = (byte*)p;
				// With sampleSize 8 this equals buff.Length.
				len = Math.Min(len * 8 / sampleSize, buff.Length);
				int i = 0;
				while (i < len)
				{
					sumVal += Math.Abs(*sp - 128);
					PieceCount++;
					if (PieceCount >= VoicesPerPiece)
					{
						samples.Add((float)sumVal / (float)(VoicesPerPiece * 255));
						PieceCount = 0;
						sumVal = 0;
						m++;
					}
					i++;
					sp++;
				}
				// Pads up to samplingRate points by repeating the leftover partial sum over a full
				// piece.
				if (m < samplingRate)
				{
					for (int j = m; j < samplingRate; j++)
					{
						samples.Add((float)sumVal / (float)(VoicesPerPiece * 255));
					}
				}
			}
		}

		/// <summary>
		/// Computes the envelope as TakeSamples does, then optionally adds the byte values, mixed
		/// per frame and moved to signed 16-bit, to pcm.
		/// </summary>
		public unsafe void TakePcmAndSamples(byte[] buff, List<float> samples, List<short> pcm, int sampleRate, int sampleSize, int channels, int samplingRate = 10)
		{
			fixed (byte* p = buff)
			{
				int len = buff.Length;//需要填充的音频数据大小
				int PieceCount = 0;//片元段数
				int sumVal = 0;
				int VoicesPerPiece = sampleRate * channels / samplingRate;//多少声音采样为1个片元
				int m = 0;//采样计数

				byte* sp = (byte*)p;
				len = Math.Min(len * 8 / sampleSize, buff.Length);
				int i = 0;
				while (i < len)
				{
					sumVal += Math.Abs(*sp - 128);
					PieceCount++;
					if (PieceCount >= VoicesPerPiece)
					{
						samples.Add((float)sumVal / (float)(VoicesPerPiece * 255));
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
						samples.Add((float)sumVal / (float)(VoicesPerPiece * 255));
					}
				}
				if (pcm == null)
				{
					return;
				}
				byte* ep = (byte*)(p + buff.Length);

				if (channels == 1)
				{
					for (sp = (byte*)p; sp < ep; sp++)
					{
						// The byte's distance from 128, shifted into the high byte of a 16-bit value.
						short v = (short)((*sp - 128) << 8);
						pcm.Add(v);
					}
				}
				else if (channels == 2)
				{
					// Stops one byte early so that sp[1] stays inside the buffer.
					ep--;
					int val = 0;
					for (sp = (byte*)p; sp < ep; sp += 2)
					{
						val = ((*sp - 128) + (sp[1] - 128)) << 8;
						pcm.Add((short)(val >> 1));
					}
				}
				else if (channels > 2)
				{
					int val = 0;
					// Only whole frames are mixed.
					ep = ep - channels + 1;
					// Fixed-point division by the channel count: with 3 channels per is 341, about
					// one third of 1024.
					int per = 1024 / channels;
					for (sp = (byte*)p; sp < ep; sp += channels)
					{
						val = 0;
						for (int k = 0; k < channels; k++)
						{
							val += sp[k] - 128;
						}
						pcm.Add((short)(((val * per) >> 10) << 8));
					}
				}
			}
		}
	}
}
