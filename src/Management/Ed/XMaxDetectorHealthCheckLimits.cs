/*
 * Fixed and computed bounds for judging X-Max detector readings: the constants come in MIN and MAX
 * pairs, and the four methods derive a range from a value known only at run time. Nothing here
 * compares a reading; it only supplies the numbers.
 */
using System;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.Ed
{
    /// <summary>
    /// Ranges within which the readings of an X-Max detector count as healthy: fixed for the supply
    /// rails (5 %, unregulated 15 %) and for the temperatures of each firmware generation, around
    /// the preset for bias voltages (5 %), and from the voltage for the Peltier current.
    /// </summary>
    public static class XMaxDetectorHealthCheckLimits
    {
        /// <summary>
        /// Each regulated rail is its nominal value plus or minus 5 %, so 24 V gives 22.8 to 25.2
        /// and 2.5 V gives 2.375 to 2.625; for negative rails MIN is still the lower number.
        /// </summary>
        public const double POWER_N24V_MIN = -25.2;
        public const double POWER_N24V_MAX = -22.8;
        public const double POWER_N5V_MIN = -5.25;
        public const double POWER_N5V_MAX = -4.75;
        public const double POWER_P11VM_MIN = 10.45;
        public const double POWER_P11VM_MAX = 11.55;
        public const double POWER_P24V_MIN = 22.8;
        public const double POWER_P24V_MAX = 25.2;
        public const double POWER_P2V5_MIN = 2.375;
        public const double POWER_P2V5_MAX = 2.625;
        public const double POWER_P5VA_MIN = 4.75;
        public const double POWER_P5VA_MAX = 5.25;
        public const double POWER_P5VM_MIN = 4.75;
        public const double POWER_P5VM_MAX = 5.25;
        public const double POWER_P5V_MIN = 4.75;
        public const double POWER_P5V_MAX = 5.25;
        /// <summary>
        /// The RAW rails allow 15 %: 24 × 0.15 = 3.6, so 20.4 to 27.6.
        /// </summary>
        public const double POWER_RAW_N24V_MIN = -27.6;
        public const double POWER_RAW_N24V_MAX = -20.4;
        public const double POWER_RAW_P24V_MIN = 20.4;
        public const double POWER_RAW_P24V_MAX = 27.6;

        /// <summary>
        /// Across the PRE15, 15, 17 and 30 sets, the detector's upper bound stays at -10 while its
        /// lower bound falls from -40 to -60, and the board maximum rises from 60 to 70.
        /// </summary>
        public const double TEMPERATURE_PRE15_BACKBOARD_MIN = 0.0;
        public const double TEMPERATURE_PRE15_BACKBOARD_MAX = 60.0;
        public const double TEMPERATURE_PRE15_DETECTOR_MIN = -40.0;
        public const double TEMPERATURE_PRE15_DETECTOR_MAX = -10.0;
        public const double TEMPERATURE_PRE15_FRONTBOARD_MIN = 0.0;
        public const double TEMPERATURE_PRE15_FRONTBOARD_MAX = 60.0;
        public const double TEMPERATURE_15_BACKBOARD_MIN = 0.0;
        public const double TEMPERATURE_15_BACKBOARD_MAX = 65.0;
        public const double TEMPERATURE_15_DETECTOR_MIN = -45.0;
        public const double TEMPERATURE_15_DETECTOR_MAX = -10.0;
        public const double TEMPERATURE_15_FRONTBOARD_MIN = 0.0;
        public const double TEMPERATURE_15_FRONTBOARD_MAX = 65.0;
        public const double TEMPERATURE_17_BACKBOARD_MIN = 0.0;
        public const double TEMPERATURE_17_BACKBOARD_MAX = 70.0;
        public const double TEMPERATURE_17_DETECTOR_MIN = -50.0;
        public const double TEMPERATURE_17_DETECTOR_MAX = -10.0;
        public const double TEMPERATURE_17_FRONTBOARD_MIN = 0.0;
        public const double TEMPERATURE_17_FRONTBOARD_MAX = 70.0;
        public const double TEMPERATURE_30_BACKBOARD_MIN = 0.0;
        public const double TEMPERATURE_30_BACKBOARD_MAX = 70.0;
        public const double TEMPERATURE_30_DETECTOR_MIN = -60.0;
        public const double TEMPERATURE_30_DETECTOR_MAX = -10.0;
        public const double TEMPERATURE_30_FRONTBOARD_MIN = 0.0;
        public const double TEMPERATURE_30_FRONTBOARD_MAX = 70.0;

        private const double VoltageTolerance = 0.05;
        private const double PeltierResistance = 16.0;

        /// <summary>
        /// Math.Abs keeps the window the right way round for a negative preset: -100 gives -100 - 5
        /// = -105 here and -95 from Power_PresetMax. A preset of 0 gives a zero-width range.
        /// </summary>
        public static double Power_PresetMin(double preset) => preset - (Math.Abs(preset) * VoltageTolerance);

        public static double Power_PresetMax(double preset) => preset + (Math.Abs(preset) * VoltageTolerance);

        /// <summary>
        /// The expected current is the voltage divided by the 16 of PeltierResistance, accepted
        /// from 60 % to 140 % of that value: 4.0 gives 0.25, so the range is 0.15 to 0.35.
        /// </summary>
        public static double Peltier_PresetMin(double voltage) => 0.6 * (voltage / PeltierResistance);

        public static double Peltier_PresetMax(double voltage) => 1.4 * (voltage / PeltierResistance);
    }
}
