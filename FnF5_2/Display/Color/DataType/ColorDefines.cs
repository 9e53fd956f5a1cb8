/*
 * Holds the numeric limits, defaults and steps for the colour parameters, and declares the
 * parameter and channel enums. ColorParam chooses which block of constants
 * ColorData.FromColorParam reads.
 */
namespace Solvimex.Display.Color.DataType
{
    /// <summary>
    /// Limits, default and step for each colour parameter; ColorData.FromColorParam builds its
    /// instances from these.
    /// </summary>
    public class ColorDefines
    {
        public const double GammaMax = 5.0;
        public const double GammaDefault = 1.0;
        public const double GammaMin = 0.4;
        public const double GammaStep = 0.1;

        public const double BrightnessMax = 100.0;
        public const double BrightnessDefault = 0.0;
        /// <summary>
        /// Brightness runs from −60 to 100, so the default 0 lies inside the range and the checked
        /// Default setter accepts it.
        /// </summary>
        public const double BrightnessMin = -60.0;
        public const double BrightnessStep = 1.0;

        public const double ContrastMax = 100.0;
        public const double ContrastDefault = 50.0;
        /// <summary>
        /// The default of 50 lies within 40 to 100; a default outside the range would leave Default
        /// at 0.
        /// </summary>
        public const double ContrastMin = 40.0;
        public const double ContrastStep = 1.0;

        public const double HueMax = 360.0;
        public const double HueDefault = 0.0;
        public const double HueMin = 0.0;
        public const double HueStep = 1.0;

        public const double SaturationMax = 100.0;
        public const double SaturationDefault = 0.0;
        public const double SaturationMin = -100.0;
        public const double SaturationStep = 1.0;
    }
}

namespace Solvimex.Display.Color.DataType
{
    public enum ColorParam
    {
        /// <summary>
        /// FromColorParam has a case for each of these five members.
        /// </summary>
        Gamma = 0,
        Brightness,
        Contrast,
        Hue,
        Saturation
    }

    public enum ColorChannel
    {
        /// <summary>
        /// Numbered from 0 in declaration order, so Red, Green and Blue are 1 to 3.
        /// </summary>
        White = 0,
        Red,
        Green,
        Blue
    }
}
