// Moist-air psychrometrics with the formulas of the ASHRAE Handbook - Fundamentals (2017, chapter
// 1): saturation pressure over ice and over liquid water (Hyland and Wexler), humidity ratio,
// enthalpy and volume of moist air, and wet-bulb and dew-point temperatures solved on them by
// bisection. Only SI is computed: T in °C, pressures in Pa, enthalpy in J/kg, humidity ratio in
// kg of water per kg of dry air.
using System;

namespace PsychroLib
{
    public class Psychrometrics
    {
        /// <summary>
        /// The lower bound of a humidity ratio computed from enthalpy.
        /// </summary>
        private const double MinHumRatio = 1e-7;
        private const double TriplePoint = 0.01;
        private const double WaterToAirMolarMass = 0.621945;
        private const double DryAirGasConstant = 287.042; // J/kg/K

        public Psychrometrics(UnitSystem unitSystem)
        {
            UnitSystem = unitSystem;
        }

        public UnitSystem UnitSystem { get; }

        private double GetSatVapPres(double tDryBulb)
        {
            var T = tDryBulb + 273.15;
            var lnPws = tDryBulb <= TriplePoint
                ? -5.6745359e3 / T + 6.3925247 - 9.677843e-3 * T + 6.2215701e-7 * T * T + 2.0747825e-9 * T * T * T - 9.484024e-13 * T * T * T * T + 4.1635019 * Math.Log(T)
                : -5.8002206e3 / T + 1.3914993 - 4.8640239e-2 * T + 4.1764768e-5 * T * T - 1.4452093e-8 * T * T * T + 6.5459673 * Math.Log(T);
            return Math.Exp(lnPws);
        }

        private double GetSatHumRatio(double tDryBulb, double pressure) => GetHumRatioFromVapPres(GetSatVapPres(tDryBulb), pressure);

        private double GetHumRatioFromVapPres(double vapPres, double pressure) => WaterToAirMolarMass * vapPres / (pressure - vapPres);

        public double GetVapPresFromHumRatio(double humRatio, double pressure) => pressure * humRatio / (WaterToAirMolarMass + humRatio);

        public double GetRelHumFromHumRatio(double tDryBulb, double humRatio, double pressure)
            => GetVapPresFromHumRatio(humRatio, pressure) / GetSatVapPres(tDryBulb);

        public double GetDegreeOfSaturation(double tDryBulb, double humRatio, double pressure)
            => humRatio / GetSatHumRatio(tDryBulb, pressure);

        public double GetMoistAirEnthalpy(double tDryBulb, double humRatio)
            => (1.006 * tDryBulb + humRatio * (2501 + 1.86 * tDryBulb)) * 1000;

        public double GetMoistAirVolume(double tDryBulb, double humRatio, double pressure)
            => DryAirGasConstant * (tDryBulb + 273.15) * (1 + 1.607858 * humRatio) / pressure;

        public double GetHumRatioFromEnthalpyAndTDryBulb(double moistAirEnthalpy, double tDryBulb)
            => Math.Max((moistAirEnthalpy / 1000 - 1.006 * tDryBulb) / (2501 + 1.86 * tDryBulb), MinHumRatio);

        /// <summary>
        /// The psychrometer equation, over water at or above freezing and over ice below it.
        /// </summary>
        private double GetHumRatioFromTWetBulb(double tDryBulb, double tWetBulb, double pressure)
        {
            var satHumRatio = GetSatHumRatio(tWetBulb, pressure);
            if (tWetBulb >= 0)
                return ((2501 - 2.326 * tWetBulb) * satHumRatio - 1.006 * (tDryBulb - tWetBulb)) / (2501 + 1.86 * tDryBulb - 4.186 * tWetBulb);
            return ((2830 - 0.24 * tWetBulb) * satHumRatio - 1.006 * (tDryBulb - tWetBulb)) / (2830 + 1.86 * tDryBulb - 2.1 * tWetBulb);
        }

        /// <summary>
        /// The temperature at which saturation pressure equals the vapour pressure.
        /// </summary>
        public double GetTDewPointFromHumRatio(double tDryBulb, double humRatio, double pressure)
        {
            var vapPres = GetVapPresFromHumRatio(humRatio, pressure);
            return Bisect(t => GetSatVapPres(t) < vapPres, -100, Math.Max(tDryBulb, 200));
        }

        /// <summary>
        /// The wet bulb whose psychrometer equation gives the humidity ratio, between the dew point
        /// and the dry bulb.
        /// </summary>
        public double GetTWetBulbFromHumRatio(double tDryBulb, double humRatio, double pressure)
        {
            var tDewPoint = GetTDewPointFromHumRatio(tDryBulb, humRatio, pressure);
            return Bisect(t => GetHumRatioFromTWetBulb(tDryBulb, t, pressure) < humRatio, Math.Min(tDewPoint, tDryBulb), Math.Max(tDewPoint, tDryBulb));
        }

        public PsychrometricValue CalcPsychrometricsFromTWetBulb(double tDryBulb, double tWetBulb, double pressure)
            => Calc(tDryBulb, GetHumRatioFromTWetBulb(tDryBulb, tWetBulb, pressure), pressure, tWetBulb);

        public PsychrometricValue CalcPsychrometricsFromTDewPoint(double tDryBulb, double tDewPoint, double pressure)
            => Calc(tDryBulb, GetHumRatioFromVapPres(GetSatVapPres(tDewPoint), pressure), pressure, null);

        public PsychrometricValue CalcPsychrometricsFromRelHum(double tDryBulb, double relHum, double pressure)
            => Calc(tDryBulb, GetHumRatioFromVapPres(relHum * GetSatVapPres(tDryBulb), pressure), pressure, null);

        private PsychrometricValue Calc(double tDryBulb, double humRatio, double pressure, double? tWetBulb)
        {
            return new PsychrometricValue
            {
                TDryBulb = tDryBulb,
                HumRatio = humRatio,
                Pressure = pressure,
                TWetBulb = tWetBulb ?? GetTWetBulbFromHumRatio(tDryBulb, humRatio, pressure),
                TDewPoint = GetTDewPointFromHumRatio(tDryBulb, humRatio, pressure),
                RelHum = GetRelHumFromHumRatio(tDryBulb, humRatio, pressure),
                VapPres = GetVapPresFromHumRatio(humRatio, pressure),
                MoistAirEnthalpy = GetMoistAirEnthalpy(tDryBulb, humRatio),
                MoistAirVolume = GetMoistAirVolume(tDryBulb, humRatio, pressure),
                DegreeOfSaturation = GetDegreeOfSaturation(tDryBulb, humRatio, pressure),
            };
        }

        /// <summary>
        /// The point where isBelow turns false, in at most 100 halvings.
        /// </summary>
        private static double Bisect(Func<double, bool> isBelow, double low, double high)
        {
            for (var i = 0; i < 100 && high - low > 1e-9; i++)
            {
                var middle = (low + high) / 2;
                if (isBelow(middle))
                    low = middle;
                else
                    high = middle;
            }
            return (low + high) / 2;
        }
    }
}
