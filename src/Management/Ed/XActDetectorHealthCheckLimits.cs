/*
 * Gives fixed bounds for the rails, the reference voltage and the board temperatures. It computes
 * the other bounds from a preset or a measured voltage, with each min and max as its own method.
 */
using System;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.Ed
{
    /// <summary>
    /// Ranges within which the readings of an X-ACT detector count as healthy: fixed for the supply
    /// rails and board temperatures, around the preset for bias voltages (5 %) and temperatures
    /// (2 K, 5 K in extended operating mode), and from the voltage for the stage currents.
    /// </summary>
    public static class XActDetectorHealthCheckLimits
    {
        /// <summary>
        /// Fixed limits: the reference band is 2.5 ± 0.05, and the rail bands are 24 ± 1.2 and its
        /// mirror −24 ± 1.2. Both board temperatures share 0 to 60.
        /// </summary>
        public const double P2V5_REFERENCE_VOLTAGE_MIN = 2.45;
        public const double P2V5_REFERENCE_VOLTAGE_MAX = 2.55;
        public const double N24V_RAIL_MIN = -25.2;
        public const double N24V_RAIL_MAX = -22.8;
        public const double P24V_RAIL_MIN = 22.8;
        public const double P24V_RAIL_MAX = 25.2;
        public const double BOARD_TEMPERATURE1_MIN = 0.0;
        public const double BOARD_TEMPERATURE1_MAX = 60.0;
        public const double BOARD_TEMPERATURE2_MIN = 0.0;
        public const double BOARD_TEMPERATURE2_MAX = 60.0;

        /// <summary>
        /// Fraction of the preset's magnitude allowed on each side of a voltage preset.
        /// </summary>
        private const double VoltageTolerance = 0.05;
        private const double TemperatureTolerance = 2.0;
        private const double ExtendedTemperatureTolerance = 5.0;
        /// <summary>
        /// Divisor that turns a stage voltage into its expected current; the current bounds are set
        /// at 0.6 and 1.4 times that value.
        /// </summary>
        private const double StageResistance = 2.0;

        /// <summary>
        /// Math.Abs keeps min below max for negative presets: a preset of −500 gives −500 − 25 =
        /// −525 here and −475 as the max. A preset of 0 gives the range 0 to 0.
        /// </summary>
        public static double HVVoltage_PresetMin(double preset) => preset - (Math.Abs(preset) * VoltageTolerance);

        public static double HVVoltage_PresetMax(double preset) => preset + (Math.Abs(preset) * VoltageTolerance);

        public static double BackVoltage_PresetMin(double preset) => preset - (Math.Abs(preset) * VoltageTolerance);

        public static double BackVoltage_PresetMax(double preset) => preset + (Math.Abs(preset) * VoltageTolerance);

        public static double RingNVoltage_PresetMin(double preset) => preset - (Math.Abs(preset) * VoltageTolerance);

        public static double RingNVoltage_PresetMax(double preset) => preset + (Math.Abs(preset) * VoltageTolerance);

        public static double SubstrateVoltage_PresetMin(double preset) => preset - (Math.Abs(preset) * VoltageTolerance);

        public static double SubstrateVoltage_PresetMax(double preset) => preset + (Math.Abs(preset) * VoltageTolerance);

        public static double Ring1Voltage_PresetMin(double preset) => preset - (Math.Abs(preset) * VoltageTolerance);

        public static double Ring1Voltage_PresetMax(double preset) => preset + (Math.Abs(preset) * VoltageTolerance);

        /// <summary>
        /// Temperature bounds use a fixed offset, not a fraction: a preset of −20 gives −22 to −18,
        /// or −25 to −15 with the extended methods.
        /// </summary>
        public static double SecondaryTemperature_PresetMin(double preset) => preset - TemperatureTolerance;

        public static double SecondaryTemperature_PresetMax(double preset) => preset + TemperatureTolerance;

        public static double PrimaryTemperature_PresetMin(double preset) => preset - TemperatureTolerance;

        public static double PrimaryTemperature_PresetMax(double preset) => preset + TemperatureTolerance;

        public static double PrimaryTemperatureExtended_PresetMin(double preset) => preset - ExtendedTemperatureTolerance;

        public static double PrimaryTemperatureExtended_PresetMax(double preset) => preset + ExtendedTemperatureTolerance;

        /// <summary>
        /// A voltage of 4 gives an expected current of 4 / 2 = 2, so the current must lie between
        /// 1.2 and 2.8.
        /// </summary>
        public static double SecondaryCurrent_PresetMin(double voltage) => 0.6 * (voltage / StageResistance);

        public static double SecondaryCurrent_PresetMax(double voltage) => 1.4 * (voltage / StageResistance);

        public static double PrimaryCurrent_PresetMin(double voltage) => 0.6 * (voltage / StageResistance);

        public static double PrimaryCurrent_PresetMax(double voltage) => 1.4 * (voltage / StageResistance);
    }
}
