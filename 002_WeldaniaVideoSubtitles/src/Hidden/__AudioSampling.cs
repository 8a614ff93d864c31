/*
 * Converts interleaved signed 16-bit audio into a loudness envelope, one point per piece of
 * values, and can also mix it down to a mono list of shorts. Each point is the mean absolute value
 * of a piece divided by 32767. In TakePcmAndSamples the envelope pass runs first. pcm is filled
 * only when a list is passed; otherwise the method returns after the envelope.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Weldania.Video.Subtitles.Hidden
{
	public class __AudioSampling {
		public List<float> Samples = new List<float>();
		public Stream PCMStream { get; set; }

		public void Handle()
		{
			;
		}

		public unsafe void TakeSamples(byte[] buff, List<float> samples, int sampleRate, int sampleSize, int channels, int samplingRate = 10)
		{
			int PieceCount = 0;//片元段数
			int sumVal = 0;
			// Mono 16000 Hz with samplingRate 10 gives 1600 values per point, and a whole second
			// of 32000 bytes then gives exactly 10 points.
			int VoicesPerPiece = sampleRate * channels / samplingRate;//多少声音采样为1个片元
			fixed (byte* p = buff)
			{
				int len = buff.Length;//需要填充的音频数据大小
				int m = 0;//采样计数

				short* sp = (short*)p;
				len = Math.Min(len * 8 / sampleSize, buff.Length / sizeof(short));
				int i = 0;
				while (i < len)
				{
					// Casting to int before Math.Abs avoids the OverflowException that
					// Math.Abs(short.MinValue) would throw.
					sumVal += Math.Abs((int)*sp);
					PieceCount++;
					if (PieceCount >= VoicesPerPiece)
					{
						samples.Add((float)sumVal / (float)(VoicesPerPiece * 32767));
						PieceCount = 0;
						sumVal = 0;
						m++;
					}
					i++;
					sp++;
				}
				// Missing points repeat the unfinished piece's sum, still divided by a full piece.
				// 20000 bytes of the audio above give 6 points, then 4 copies of a value built
				// from only the last 400 values.
				if (m < samplingRate)
				{
					for (int j = m; j < samplingRate; j++)
					{
						samples.Add((float)sumVal / (float)(VoicesPerPiece * 32767));
					}
				}
			}
		}

		public unsafe void TakePcmAndSamples(byte[] buff,List<float> samples,List<short> pcm, int sampleRate, int sampleSize, int channels, int samplingRate = 10)
		{
			fixed (byte* p = buff)
			{
				int len = buff.Length;//需要填充的音频数据大小
				int PieceCount = 0;//片元段数
				int sumVal = 0;
				int VoicesPerPiece = sampleRate * channels / samplingRate;//多少声音采样为1个片元
				int m = 0;//采样计数

				short* sp = (short*)p;
				len = Math.Min(len * 8 / sampleSize, buff.Length / sizeof(short));
				int i = 0;
				while (i < len)
				{
					sumVal += Math.Abs((int)*sp);
					PieceCount++;
					if (PieceCount >= VoicesPerPiece)
					{
						samples.Add((float)sumVal / (float)(VoicesPerPiece * 32767));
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
						samples.Add((float)sumVal / (float)(VoicesPerPiece * 32767));
					}
				}
				if (pcm == null)
				{
					return;
				}
				short* ep = (short*)p + buff.Length / sizeof(short);

				if (channels == 1)
				{
					for (sp = (short*)p; sp < ep; sp++)
					{
						short v = *sp;
						pcm.Add(v);
					}
				}
				else if (channels == 2)
				{
					ep--;
					int val = 0;
					for (sp = (short*)p; sp < ep; sp += 2)
					{
						val = (*sp) + sp[1];
						pcm.Add((short)(val >> 1));
					}
				}
				else if (channels > 2)
				{
					int val = 0;
					ep = ep - channels + 1;
					// Multiplying by per and shifting right by 10 stands in for dividing by
					// channels. 3 channels give per 341, a factor of about 0.333.
					int per = 1024 / channels;
					for (sp = (short*)p; sp < ep; sp += channels)
					{
						val = 0;
						for (int k = 0; k < channels; k++)
						{
							val += sp[k];
						}
						pcm.Add((short)((val * per) >> 10));
					}
				}
			}
		}
	}
}
