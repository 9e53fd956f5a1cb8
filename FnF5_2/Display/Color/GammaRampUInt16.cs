using System;

using System.Diagnostics;
using System.Runtime.InteropServices;

using Solvimex.Display.Color.DataType;

namespace Solvimex.Display.Color
{
	/// <summary>UInt16型の1024要素からなるガンマランプ</summary>
	public class GammaRampUInt16
	{
		#region Static Methods
		/// <summary>ガンマランプ値を計算する。</summary>
		/// <param name="a">ゲイン値</param>
		/// <param name="x">ランプ値</param>
		/// <param name="b">オフセット値</param>
		/// <returns>ガンマランプ値</returns>
		static UInt16 calcRampValue(double a, double x, double b)
		{
			// The value is rounded half away from zero and clamped to 0..65535 before it is
			// narrowed. For example, 70000 becomes 65535 and -3 becomes 0.
			double v = Math.Round(a * x + b, 0, MidpointRounding.AwayFromZero);
			if (v < 0) { v = 0; }
			else if (v > 65535) { v = 65535; }
			return (UInt16)((UInt32)v & 0xffff);
		}

		/// <summary>ガンマランプを計算する。</summary>
		/// <param name="gamma">ガンマ</param>
		/// <param name="brightness">明るさ</param>
		/// <param name="contrast">コントラスト</param>
		/// <param name="size">要素数</param>
		/// <returns>UInt16 の配列</returns>
		public static ushort[] GetGammaRamp(ColorData gamma, ColorData brightness, ColorData contrast, int size)
		{
			UInt16[] ramp = new UInt16[size];
			try
			{
				// These zero checks avoid division by zero later. The exception is swallowed
				// below, so the caller receives an all-zero ramp.
				if (contrast.Default == 0) { throw new Exception("Contrast Default is zero"); }
				if (brightness.Max == 0) { throw new Exception("Brighrtness Default is zero"); }

				if (gamma.Value == 0.0)
				{
					for (int i = 0; i < ramp.Length; i++) { ramp[i] = 0; }
				}
				else if (gamma.Value == 1.0)
				{
					for (int i = 0; i < ramp.Length; i++)
					{
						double p = brightness.Value * (double)65535;
						// The index is stretched over the 16-bit range: entry i is
						// i * 65535 / (size - 1), so the last entry is 0xFFFF (for 256 entries,
						// i * 257). Brightness adds an offset of Value/Max*65535.
						ramp[i] = calcRampValue(contrast.Value / contrast.Default, (double)i * 65535 / (ramp.Length - 1), p / brightness.Max);
					}
				}
				else
				{
					double ofs;
					double powbase = 1.0 / gamma.Value;
					for (int i = 0; i < ramp.Length; i++)
					{
						ofs = brightness.Value * (double)65535;
						// Each point is (i/size)^(1/gamma) scaled to 65535, then multiplied by the
						// contrast gain and shifted by the brightness offset. For example, with
						// gamma 2.2, i 512 and size 1024: 0.5^0.4545 * 65535 is about 47800.
						ramp[i] = calcRampValue(contrast.Value / contrast.Default, Math.Pow((double)i / (double)ramp.Length, powbase) * (double)65535 + 0.5, ofs / brightness.Max);
					}
				}
			}
			catch (Exception)
			{
			}
			// If an exception occurs partway through, the ramp is returned with only the entries
			// filled so far.
			return ramp;
		}

		/// <summary>ガンマから輝度・コントラストを推測する</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool CalcFromGammaRamp(UInt16[] ramp, double maxbrightness, double defaultcontrast, out double gamma, out double brightness, out double contrast)
		{
			gamma = 0.0;
			brightness = 0.0;
			contrast = 0.0;
			if (ramp != null)
			{
				double gv;
				double tg;

				// An empty or null ramp returns false and leaves all outputs at zero.
				int rampend = ramp.Length;

				if (rampend > 0)
				{
					UInt16 begin = ramp[0];
					if (begin == 0) { ramp[0] = 0; }
					if (begin > 0) { brightness = (double)begin; }
					else
					{
						UInt16 end = ramp[rampend - 1];
						if (end < 65535) { brightness = (double)end - (double)65535; }
					}

					// Converts the offset (the first entry, or for a ramp starting at 0 the last
					// entry's distance below 65535) into a percentage of 65535. For example, 6554
					// gives 10.
					brightness = brightness * 100 / 65535;
					tg = 0.0;
					gamma = 1.0;
					{
						int i, sz, gc;
						UInt16 gv1;

						gc = 0;
						sz = ramp.Length;
						for (i = 0; i < ramp.Length; i++)
						{
							gv1 = ramp[i];
							// Entries at exactly 0 or 65535 are skipped. Clamped points carry no
							// gamma information, and skipping them avoids log(0) and division by
							// log(1).
							if (i > 0 && gv1 > 0 && gv1 < 65535)
							{
								gv = (double)gv1 / 65535.0;
								double mm = (double)i / sz;
								Debug.WriteLine(String.Format("{0} {1}", gv, mm));
								tg += Math.Log10((double)gv1 / 65535.0) / Math.Log10((double)i / sz);
								gc++;
							}
						}

						if (gc > 0 && tg > 0.0)
						{
							// Gamma is the reciprocal of the average ratio log(v/65535) /
							// log(i/n).
							gamma = 1.0 / (tg / (double)gc);
						}
					}

					gamma = Math.Round(gamma, 1, MidpointRounding.AwayFromZero);

					tg = 0.0;
					contrast = defaultcontrast;
					{
						int i, sz, gc;
						UInt16 gv1;

						gc = 0;
						sz = ramp.Length;

						for (i = 0; i < ramp.Length; i++)
						{
							gv1 = ramp[i];
							if (i > 0 && gv1 > 0 && gv1 < 65535)
							{
								// Contrast scales defaultcontrast by the inverse of the average of
								// v^gamma / (i/n), using the gamma already rounded above.
								tg += (Math.Pow((double)gv1 / 65535.0, gamma) / ((double)i / (double)sz));
								gc++;
							}
						}

						if (gc > 0 && tg > 0.0)
						{
							contrast = 1.0 / (tg / (double)gc) * defaultcontrast;
						}
					}

					brightness = Math.Round(brightness, 0, MidpointRounding.AwayFromZero);
					contrast = Math.Round(contrast, 0, MidpointRounding.AwayFromZero);

					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
