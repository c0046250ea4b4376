/*
 * Checks the Steam functions against reference values for water and steam. The tests cover
 * saturation properties by pressure or by temperature, and single-phase properties from pressure
 * and temperature. They also cover temperature and quality found back from pressure and enthalpy
 * or entropy, the unit system of results, and the errors for states outside the covered regions.
 * Each test resets the static Bundling.Context before Steam is built. N, which PsychroTests also
 * uses, makes its numbers through that context. AssertNumber checks the unit text exactly and the
 * magnitude to a given number of decimals.
 */
using System;
using Evlavel.Library.Bundling;
using Evlavel.Values;
using EvlavelApp;
using MelroLor.Thermo;
using Xunit;

namespace Evlavel.Tests.MelroLor
{
    public class SteamTests
    {
        private readonly Steam steam;

        public SteamTests()
        {
            Bundling.Context = new BundleContext();
            steam = new Steam();
        }

        /// <summary>
        /// Parses the unit text with the current Bundling.Context, so N must only run after a
        /// test's constructor has set that context.
        /// </summary>
        internal static INumber N(double magnitude, string unit) => Bundling.Context.Number(magnitude, Bundling.Context.Unit(unit));

        /// <summary>
        /// The unit is compared as text first. A null unit on the result only matches a null
        /// expected unit.
        /// </summary>
        private static void AssertNumber(double expected, string unit, INumber actual, int digits)
        {
            Assert.Equal(unit, actual.Unit?.ToString());
            Assert.Equal(expected, actual.Magnitude, digits);
        }

        [Fact]
        public void SaturationByTemperatureOrPressure()
        {
            // SI inputs give results in K and kJ/kg.
            AssertNumber(373.12, "K", steam.Tsat_P(N(101.325, "kPa")), 2);
            AssertNumber(3.5366, "kPa", steam.Psat_T(N(300, "K")), 4);
            AssertNumber(419.0, "kJ/kg", steam.hf_P(N(101.325, "kPa")), 1);
            AssertNumber(2675.5, "kJ/kg", steam.hg_P(N(101.325, "kPa")), 1);
            var T = steam.Tsat_P(N(500, "kPa"));
            // Feeding the saturation temperature at 500 kPa into the _T functions must match the
            // _P functions to nine decimals, so both routes reach the same saturation state.
            Assert.Equal(steam.vg_P(N(500, "kPa")).Magnitude, steam.vg_T(T).Magnitude, 9);
            Assert.Equal(steam.sf_P(N(500, "kPa")).Magnitude, steam.sf_T(T).Magnitude, 9);
            Assert.True(steam.vf_T(T).Magnitude < steam.vg_T(T).Magnitude);
            Assert.True(steam.hf_T(T).Magnitude < steam.hg_T(T).Magnitude);
            Assert.True(steam.sf_P(N(500, "kPa")).Magnitude < steam.sg_P(N(500, "kPa")).Magnitude);
            Assert.True(steam.vf_P(N(500, "kPa")).Magnitude < steam.sg_T(T).Magnitude);
        }

        [Fact]
        public void LiquidAndVapourAtPressureAndTemperature()
        {
            // At 300 K the saturation pressure is 3.5366 kPa, as the previous test shows. 3000 kPa
            // is therefore compressed liquid and 3.5 kPa is just on the vapour side, so one
            // temperature is checked on both sides of the saturation line.
            AssertNumber(0.00100215, "m^3/kg", steam.v_P_T(N(3000, "kPa"), N(300, "K")), 8);
            AssertNumber(115.331, "kJ/kg", steam.h_P_T(N(3000, "kPa"), N(300, "K")), 3);
            AssertNumber(0.392295, "kJ/kg/K", steam.s_P_T(N(3000, "kPa"), N(300, "K")), 6);
            AssertNumber(39.4914, "m^3/kg", steam.v_P_T(N(3.5, "kPa"), N(300, "K")), 4);
            AssertNumber(2549.91, "kJ/kg", steam.h_P_T(N(3.5, "kPa"), N(300, "K")), 2);
            AssertNumber(8.52239, "kJ/kg/K", steam.s_P_T(N(3.5, "kPa"), N(300, "K")), 5);
            // Above 623.15 K and below the B23 boundary, region 2.
            AssertNumber(2631.49, "kJ/kg", steam.h_P_T(N(30, "MPa"), N(700, "K")), 2);
        }

        [Fact]
        public void TemperatureAndQualityFromPressureAndEnthalpyOrEntropy()
        {
            // The inverse functions must return the 300 K states of the previous test from their
            // own enthalpy and entropy values.
            AssertNumber(300, "K", steam.T_P_h(N(3000, "kPa"), N(115.331, "kJ/kg")), 3);
            AssertNumber(300, "K", steam.T_P_s(N(3000, "kPa"), N(0.392295, "kJ/kg/K")), 3);
            AssertNumber(300, "K", steam.T_P_h(N(3.5, "kPa"), N(2549.91, "kJ/kg")), 2);
            // Quality is unitless. With hf 419.0 and hg 2675.5 kJ/kg at 101.325 kPa, 1500 kJ/kg
            // gives (1500 − 419.0) / (2675.5 − 419.0) ≈ 0.479.
            Assert.Equal(0.479, steam.x_P_h(N(101.325, "kPa"), N(1500, "kJ/kg")).Magnitude, 3);
            Assert.Null(steam.x_P_h(N(101.325, "kPa"), N(1500, "kJ/kg")).Unit);
            // The compressed-liquid state must give a quality of exactly 0, and the vapour state
            // at 3.5 kPa exactly 1.
            Assert.Equal(0, steam.x_P_h(N(3000, "kPa"), N(115.331, "kJ/kg")).Magnitude);
            Assert.Equal(1, steam.x_P_s(N(3.5, "kPa"), N(8.52239, "kJ/kg/K")).Magnitude);
            // An entropy a quarter of the way from sf to sg must give a quality of 0.25, and a
            // temperature equal to the saturation temperature at that pressure.
            var sf = steam.sf_P(N(101.325, "kPa")).Magnitude;
            var sg = steam.sg_P(N(101.325, "kPa")).Magnitude;
            Assert.Equal(0.25, steam.x_P_s(N(101.325, "kPa"), N(sf + 0.25 * (sg - sf), "kJ/kg/K")).Magnitude, 9);
            AssertNumber(373.12, "K", steam.T_P_s(N(101.325, "kPa"), N(sf + 0.25 * (sg - sf), "kJ/kg/K")), 2);
        }

        [Fact]
        public void UsUnitsInGiveUsUnitsOut()
        {
            // psi input gives R, psi and Btu/lbm. 373.12 K × 1.8 ≈ 671.6 R, which matches the SI
            // saturation temperature at 1 atm.
            AssertNumber(671.6, "R", steam.Tsat_P(N(14.696, "psi")), 1);
            AssertNumber(14.709, "psi", steam.Psat_T(N(212, "F")), 3);
            AssertNumber(180.1, "Btu/lbm", steam.hf_P(N(14.696, "psi")), 1);
            // Only the pressure picks the unit system of a two-argument function.
            Assert.Equal("kJ/kg", steam.h_P_T(N(3000, "kPa"), N(80.33, "F")).Unit.ToString());
        }

        [Fact]
        public void StatesOutsideTheCoveredRegionsThrowStmPropsMessage()
        {
            // The first two calls need the message text only for the saturation temperature.
            // States that the test names as region 3 must name it in the message. The remaining
            // calls, beyond the pressure, temperature or enthalpy range or with a negative
            // entropy, only need to throw ArgumentException.
            var e = Assert.Throws<ArgumentException>(() => steam.Psat_T(N(700, "K")));
            Assert.Contains("700 K is outside the saturation line", e.Message);
            Assert.Throws<ArgumentException>(() => steam.Tsat_P(N(0.5, "kPa")));
            Assert.Contains("region 3", Assert.Throws<ArgumentException>(() => steam.T_P_h(N(20000, "kPa"), N(2000, "kJ/kg"))).Message);
            Assert.Contains("region 3", Assert.Throws<ArgumentException>(() => steam.hg_T(N(640, "K"))).Message);
            Assert.Contains("region 3", Assert.Throws<ArgumentException>(() => steam.v_P_T(N(50, "MPa"), N(700, "K"))).Message);
            Assert.Throws<ArgumentException>(() => steam.v_P_T(N(101, "MPa"), N(300, "K")));
            Assert.Throws<ArgumentException>(() => steam.h_P_T(N(100, "kPa"), N(1100, "K")));
            Assert.Throws<ArgumentException>(() => steam.T_P_h(N(100, "kPa"), N(5000, "kJ/kg")));
            Assert.Throws<ArgumentException>(() => steam.T_P_s(N(100, "kPa"), N(-1, "kJ/kg/K")));
        }
    }
}
