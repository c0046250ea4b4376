/*
 * Exposes moist-air property calculations to scripts. Each public overload converts its two or
 * three script numbers to plain SI doubles and computes a full PsychroLib state from one known
 * pair of properties. It then rejects any state whose relative humidity exceeds 1 and returns the
 * state as a script object of unit-tagged fields. The units resolved once in the constructor serve
 * both for converting inputs and for tagging outputs. Overloads without a pressure argument use
 * 101325 Pa. The static extension class supplies the humidity-ratio path and a raw enthalpy
 * formula used as a sign guard.
 */
using Evlavel;
using Evlavel.Scripts;
using Evlavel.Library.Bundling;
using Evlavel.Scripts.NativeWrappers;
using Evlavel.Values;
using PsychroLib;

namespace MelroLor.Thermo
{
    [BundledAssemblyTarget]
    public class Psychro : IModule
    {
        IUnit temperatureUnit;
        IUnit pressureUnit;
        IUnit densityUnit;
        IUnit specificVolUnit;
        IUnit specificEnthalpyUnit;
        /// <summary>
        /// Dimensionless unit for relative humidity, humidity ratio and degree of saturation.
        /// Relative humidity therefore travels as a fraction, which is why ValidateState rejects
        /// anything above 1.
        /// </summary>
        IUnit nullUnit;

        public static IBundleContext Context => Bundling.Context;

        public Psychro()
        {
            temperatureUnit = Context.Unit("C");
            pressureUnit = Context.Unit("Pa");
            densityUnit = Context.Unit("kg/m^3");
            specificVolUnit = Context.Unit("m^3/kg");
            specificEnthalpyUnit = Context.Unit("J/kg");
            nullUnit = Context.Unit("null");
        }

        /// <summary>
        /// Dry-bulb and wet-bulb temperatures at the standard pressure of 101325 Pa. A new SI
        /// Psychrometrics is created per call, so calls share no library state.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public IScriptObject State_Tdry_Twet(INumber Tdry, INumber Twet)
        {
            Psychrometrics psy = new Psychrometrics(UnitSystem.SI);
            double TDryBulb = Tdry.ToDoubleOrThrow(temperatureUnit);
            double TWetBulb = Twet.ToDoubleOrThrow(temperatureUnit);
            // Sea-level standard atmosphere in Pa. The three-argument overload replaces it with
            // the converted Patm.
            double standardPressure = 101325.0;

            var psyState = psy.CalcPsychrometricsFromTWetBulb(TDryBulb, TWetBulb, standardPressure);

            // The check runs on the finished state. A pair that the library accepts but that
            // implies supersaturated air is raised as an error here instead of being returned.
            ValidateState(psyState);
            return ScriptObjectFromPsychroValues(psyState);
        }

        /// <summary>
        /// Same flow as the two-argument overload, except that Patm is converted to Pa and used in
        /// place of 101325 Pa.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public IScriptObject State_Tdry_Twet(INumber Tdry, INumber Twet, INumber Patm)
        {
            Psychrometrics psy = new Psychrometrics(UnitSystem.SI);
            double TDryBulb = Tdry.ToDoubleOrThrow(temperatureUnit);
            double TWetBulb = Twet.ToDoubleOrThrow(temperatureUnit);
            double standardPressure = Patm.ToDoubleOrThrow(pressureUnit);

            var psyState = psy.CalcPsychrometricsFromTWetBulb(TDryBulb, TWetBulb, standardPressure);

            ValidateState(psyState);
            return ScriptObjectFromPsychroValues(psyState);
        }

        /// <summary>
        /// Dry-bulb and dew-point temperatures, both converted to C, at 101325 Pa.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public IScriptObject State_Tdry_Tdew(INumber Tdry, INumber Tdew)
        {
            Psychrometrics psy = new Psychrometrics(UnitSystem.SI);
            double TDryBulb = Tdry.ToDoubleOrThrow(temperatureUnit);
            double TDewPoint = Tdew.ToDoubleOrThrow(temperatureUnit);
            double standardPressure = 101325.0;

            var psyState = psy.CalcPsychrometricsFromTDewPoint(TDryBulb, TDewPoint, standardPressure);

            ValidateState(psyState);
            return ScriptObjectFromPsychroValues(psyState);
        }

        /// <summary>
        /// Dew-point variant with an explicit pressure converted to Pa.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public IScriptObject State_Tdry_Tdew(INumber Tdry, INumber Tdew, INumber Patm)
        {
            Psychrometrics psy = new Psychrometrics(UnitSystem.SI);
            double TDryBulb = Tdry.ToDoubleOrThrow(temperatureUnit);
            double TDewPoint = Tdew.ToDoubleOrThrow(temperatureUnit);
            double standardPressure = Patm.ToDoubleOrThrow(pressureUnit);

            var psyState = psy.CalcPsychrometricsFromTDewPoint(TDryBulb, TDewPoint, standardPressure);

            ValidateState(psyState);
            return ScriptObjectFromPsychroValues(psyState);
        }

        /// <summary>
        /// RelHum is read through the dimensionless unit as a fraction. For example, Tdry 25 C with
        /// RelHum 0.5 describes half-saturated air at 101325 Pa.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public IScriptObject State_Tdry_RelHum(INumber Tdry, INumber RelHum)
        {
            Psychrometrics psy = new Psychrometrics(UnitSystem.SI);
            double TDryBulb = Tdry.ToDoubleOrThrow(temperatureUnit);
            double relHumnull = RelHum.ToDoubleOrThrow(nullUnit);
            double standardPressure = 101325.0;

            var psyState = psy.CalcPsychrometricsFromRelHum(TDryBulb, relHumnull, standardPressure);

            ValidateState(psyState);
            return ScriptObjectFromPsychroValues(psyState);
        }

        /// <summary>
        /// Relative-humidity variant with an explicit pressure.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public IScriptObject State_Tdry_RelHum(INumber Tdry, INumber RelHum, INumber Patm)
        {
            Psychrometrics psy = new Psychrometrics(UnitSystem.SI);
            double TDryBulb = Tdry.ToDoubleOrThrow(temperatureUnit);
            double relHumnull = RelHum.ToDoubleOrThrow(nullUnit);
            double standardPressure = Patm.ToDoubleOrThrow(pressureUnit);

            var psyState = psy.CalcPsychrometricsFromRelHum(TDryBulb, relHumnull, standardPressure);

            ValidateState(psyState);
            return ScriptObjectFromPsychroValues(psyState);
        }

        /// <summary>
        /// Humidity ratio (dimensionless) goes straight to the extension, which derives every other
        /// field from it.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public IScriptObject State_Tdry_HumRat(INumber Tdry, INumber HumRatio)
        {
            Psychrometrics psy = new Psychrometrics(UnitSystem.SI);
            double TDryBulb = Tdry.ToDoubleOrThrow(temperatureUnit);
            double humRatio = HumRatio.ToDoubleOrThrow(nullUnit);
            double standardPressure = 101325.0;

            var psyState = psy.CalcPsychrometricsFromHumRatio(TDryBulb, humRatio, standardPressure);

            ValidateState(psyState);
            return ScriptObjectFromPsychroValues(psyState);
        }

        /// <summary>
        /// Humidity-ratio variant with an explicit pressure.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public IScriptObject State_Tdry_HumRat(INumber Tdry, INumber HumRatio, INumber Patm)
        {
            Psychrometrics psy = new Psychrometrics(UnitSystem.SI);
            double TDryBulb = Tdry.ToDoubleOrThrow(temperatureUnit);
            double humRatio = HumRatio.ToDoubleOrThrow(nullUnit);
            double standardPressure = Patm.ToDoubleOrThrow(pressureUnit);

            var psyState = psy.CalcPsychrometricsFromHumRatio(TDryBulb, humRatio, standardPressure);
            
            ValidateState(psyState);
            return ScriptObjectFromPsychroValues(psyState);
        }
        
        /// <summary>
        /// Enthalpy is taken in J/kg. The humidity ratio is first computed by the raw formula and
        /// checked for sign, then obtained from the library and fed to the humidity-ratio path.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public IScriptObject State_Tdry_h(INumber Tdry, INumber h)
        {
            Psychrometrics psy = new Psychrometrics(UnitSystem.SI);
            double TDryBulb = Tdry.ToDoubleOrThrow(temperatureUnit);
            double moistAirEnthalpy = h.ToDoubleOrThrow(specificEnthalpyUnit);
            double standardPressure = 101325.0;

            double uncorrectedHumRatio = psy.GetUncorrectedHumRatioFromEnthalpyAndTDryBulb(moistAirEnthalpy, TDryBulb);
            // An enthalpy below the dry-air part at this temperature gives a negative ratio. For
            // example, 10000 J/kg at 25 C gives (10 − 25.15)/2547.5 ≈ −0.0059, so the call stops
            // here before the library conversion is reached.
            if (uncorrectedHumRatio < 0)
            {
                throw new ErrorValueException(new ErrorValue(Context.GetFixedText("HumRatio < 0")));
            }

            var HumRatio = psy.GetHumRatioFromEnthalpyAndTDryBulb(moistAirEnthalpy, TDryBulb);

            var psyState = psy.CalcPsychrometricsFromHumRatio(TDryBulb, HumRatio, standardPressure);

            ValidateState(psyState);
            return ScriptObjectFromPsychroValues(psyState);
        }

        /// <summary>
        /// Same as the two-argument version. Pressure enters only at
        /// CalcPsychrometricsFromHumRatio, because neither humidity-ratio calculation takes it.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public IScriptObject State_Tdry_h(INumber Tdry, INumber h, INumber Patm)
        {
            Psychrometrics psy = new Psychrometrics(UnitSystem.SI);
            double TDryBulb = Tdry.ToDoubleOrThrow(temperatureUnit);
            double moistAirEnthalpy = h.ToDoubleOrThrow(specificEnthalpyUnit);
            double standardPressure = Patm.ToDoubleOrThrow(pressureUnit);

            double uncorrectedHumRatio = psy.GetUncorrectedHumRatioFromEnthalpyAndTDryBulb(moistAirEnthalpy, TDryBulb);
            if (uncorrectedHumRatio < 0)
            {
                throw new ErrorValueException(new ErrorValue(Context.GetFixedText("HumRatio < 0")));
            }

            var HumRatio = psy.GetHumRatioFromEnthalpyAndTDryBulb(moistAirEnthalpy, TDryBulb);

            var psyState = psy.CalcPsychrometricsFromHumRatio(TDryBulb, HumRatio, standardPressure);

            ValidateState(psyState);
            return ScriptObjectFromPsychroValues(psyState);
        }

        /// <summary>
        /// Only the upper bound is tested. RelHum exactly 1 passes, and no lower bound is checked
        /// here.
        /// </summary>
        private void ValidateState(PsychrometricValue PsychVal)
        {
            if (PsychVal.RelHum > 1.0)
            {
                throw new ErrorValueException(new ErrorValue(Context.GetFixedText("RelHum > 1")));
            }
        }

        /// <summary>
        /// Builds a new script object with ten named fields. The keys are what scripts read, so
        /// renaming one changes the script-visible result.
        /// </summary>
        private IScriptObject ScriptObjectFromPsychroValues(PsychrometricValue PsychVal)
        {
            var rval = Context.CreateScriptObject();
            rval["T_dry"] = Context.Number(PsychVal.TDryBulb, temperatureUnit);
            rval["T_wet"] = Context.Number(PsychVal.TWetBulb, temperatureUnit);
            // Echoes the pressure actually used, including the 101325 Pa default.
            rval["P_atm"] = Context.Number(PsychVal.Pressure, pressureUnit);
            rval["HumRatio"] = Context.Number(PsychVal.HumRatio, nullUnit);
            rval["T_dew"] = Context.Number(PsychVal.TDewPoint, temperatureUnit);
            rval["RelHum"] = Context.Number(PsychVal.RelHum, nullUnit);
            rval["P_vap"] = Context.Number(PsychVal.VapPres, pressureUnit);
            rval["h"] = Context.Number(PsychVal.MoistAirEnthalpy, specificEnthalpyUnit);
            rval["v"] = Context.Number(PsychVal.MoistAirVolume, specificVolUnit);
            rval["DegreeOfSaturation"] = Context.Number(PsychVal.DegreeOfSaturation, nullUnit);

            return rval;
        }
    }

    /// <summary>
    /// Extension methods on Psychrometrics, called on the per-call instances in Psychro as if they
    /// were library members.
    /// </summary>
    internal static class PsychroLibExtraFunctions
    {
        /// <summary>
        /// Fills every field of a state by calling one library getter per field with the same three
        /// inputs. TDryBulb, HumRatio and Pressure are copied unchanged, and no range check happens
        /// here.
        /// </summary>
        public static PsychrometricValue CalcPsychrometricsFromHumRatio(this Psychrometrics psychro, double tDryBulb, double humRatio, double pressure)
        {
            return new PsychrometricValue()
            {
                TDryBulb = tDryBulb,
                HumRatio = humRatio,
                Pressure = pressure,
                TWetBulb = psychro.GetTWetBulbFromHumRatio(tDryBulb, humRatio, pressure),
                TDewPoint = psychro.GetTDewPointFromHumRatio(tDryBulb, humRatio, pressure),
                RelHum = psychro.GetRelHumFromHumRatio(tDryBulb, humRatio, pressure),
                VapPres = psychro.GetVapPresFromHumRatio(humRatio, pressure),
                MoistAirEnthalpy = psychro.GetMoistAirEnthalpy(tDryBulb, humRatio),
                MoistAirVolume = psychro.GetMoistAirVolume(tDryBulb, humRatio, pressure),
                DegreeOfSaturation = psychro.GetDegreeOfSaturation(tDryBulb, humRatio, pressure)
            };
        }
        /// <summary>
        /// Humidity ratio from moist-air enthalpy and dry-bulb temperature by a linear formula. The
        /// branch is chosen by the instance's unit system; Psychro always builds SI instances, so
        /// only the SI branch is reached from there.
        /// </summary>
        public static double GetUncorrectedHumRatioFromEnthalpyAndTDryBulb(this Psychrometrics psychro, double moistAirEnthalpy, double tDryBulb)
        {
            double Wn;

            if (psychro.UnitSystem == UnitSystem.IP)
            {
                Wn = (moistAirEnthalpy - 0.24 * tDryBulb) / (1061 + 0.444 * tDryBulb);
            }
            else
            {
                // SI branch: enthalpy is divided by 1000 to go from J/kg to the kJ-based
                // constants. Example: 50000 J/kg at 25 C gives (50 − 25.15)/(2501 + 46.5) =
                // 24.85/2547.5 ≈ 0.00975.
                Wn = (moistAirEnthalpy / 1000 - 1.006 * tDryBulb) / (2501 + 1.86 * tDryBulb);
            }

            return Wn;
        }
    }
}
