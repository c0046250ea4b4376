/*
 * Checks the psychrometric functions of Psychro. A state built from dry-bulb temperature and
 * relative humidity must give the expected humidity ratio, dew point, wet bulb, enthalpy, specific
 * volume and pressures. Rebuilding the state from the dry bulb plus any one of those values must
 * give back the same relative humidity, at standard pressure and at 80 kPa. The second test
 * expects inputs past saturation, or ones that imply a negative humidity ratio, to throw
 * ErrorValueException with a fixed message. Numbers are made with N, imported from SteamTests,
 * through the static context that the constructor resets.
 */
using Evlavel.Library.Bundling;
using Evlavel.Values;
using EvlavelApp;
using MelroLor.Thermo;
using Xunit;
using static Evlavel.Tests.MelroLor.SteamTests;

namespace Evlavel.Tests.MelroLor
{
    public class PsychroTests
    {
        private readonly Psychro psychro;

        /// <summary>
        /// xUnit builds a new instance of this class for each test, so every test starts with a new
        /// BundleContext in the static Bundling.Context, which N also reads. The context is set
        /// before Psychro is created.
        /// </summary>
        public PsychroTests()
        {
            Bundling.Context = new BundleContext();
            psychro = new Psychro();
        }

        /// <summary>
        /// Casts the named field to INumber, so a field that holds anything else ends the test with
        /// an InvalidCastException instead of a failed assertion.
        /// </summary>
        private static double Field(IScriptObject state, string name) => ((INumber)state[name]).Magnitude;

        [Fact]
        public void StateFromDryBulbAndAnyOtherPropertyAgrees()
        {
            // No pressure is given here, and the state reports a P_atm of 101325 Pa.
            var state = psychro.State_Tdry_RelHum(N(25, "C"), N(0.5, "null"));
            Assert.Equal(0.00988, Field(state, "HumRatio"), 5);
            Assert.Equal(13.86, Field(state, "T_dew"), 2);
            Assert.Equal(17.89, Field(state, "T_wet"), 2);
            Assert.Equal(50322, Field(state, "h"), 0);
            Assert.Equal(0.858, Field(state, "v"), 3);
            Assert.Equal(101325, Field(state, "P_atm"));
            // P_vap must follow from the state's own humidity ratio: 0.00988 / (0.621945 +
            // 0.00988) × 101325 ≈ 1584 Pa, matched to six decimals.
            Assert.Equal(Field(state, "HumRatio") / (0.621945 + Field(state, "HumRatio")) * 101325, Field(state, "P_vap"), 6);
            // The degree of saturation is expected just below the relative humidity of 0.5.
            Assert.InRange(Field(state, "DegreeOfSaturation"), 0.49, 0.5);
            // The wet bulb keeps the Celsius unit of the dry bulb given.
            Assert.Equal("C", ((INumber)state["T_wet"]).Unit.ToString());

            var T = N(25, "C");
            // Each inverse route must round-trip to a relative humidity of 0.5. The last entry
            // gives the same state in other units: 77 F is 25 C and 1 atm is 101325 Pa.
            foreach (var back in new[]
            {
                psychro.State_Tdry_Twet(T, (INumber)state["T_wet"]),
                psychro.State_Tdry_Tdew(T, (INumber)state["T_dew"]),
                psychro.State_Tdry_HumRat(T, (INumber)state["HumRatio"]),
                psychro.State_Tdry_h(T, (INumber)state["h"]),
                psychro.State_Tdry_RelHum(N(77, "F"), N(0.5, "null"), N(1, "atm")),
            })
                Assert.Equal(0.5, Field(back, "RelHum"), 6);

            // At the same vapour pressure, a lower total pressure shrinks the denominator of the
            // P_vap relation above, so the humidity ratio must come out larger than at 101325 Pa.
            var high = psychro.State_Tdry_RelHum(T, N(0.5, "null"), N(80, "kPa"));
            Assert.Equal(80000, Field(high, "P_atm"));
            Assert.True(Field(high, "HumRatio") > Field(state, "HumRatio"));
            // The inverse calls pass 80 kPa again, because the values read from the high state
            // only match a state at that pressure.
            Assert.Equal(Field(high, "HumRatio"), Field(psychro.State_Tdry_Twet(T, (INumber)high["T_wet"], N(80, "kPa")), "HumRatio"), 6);
            Assert.Equal(Field(high, "HumRatio"), Field(psychro.State_Tdry_Tdew(T, (INumber)high["T_dew"], N(80, "kPa")), "HumRatio"), 6);
            Assert.Equal(Field(high, "T_wet"), Field(psychro.State_Tdry_HumRat(T, (INumber)high["HumRatio"], N(80, "kPa")), "T_wet"), 6);
            Assert.Equal(Field(high, "HumRatio"), Field(psychro.State_Tdry_h(T, (INumber)high["h"], N(80, "kPa")), "HumRatio"), 6);
            // A zero humidity ratio must give a relative humidity of exactly 0.
            Assert.Equal(0, Field(psychro.State_Tdry_HumRat(T, N(0, "null")), "RelHum"));
            // Below freezing the wet bulb is taken over ice.
            Assert.Equal(0.5, Field(psychro.State_Tdry_Twet(N(-5, "C"), (INumber)psychro.State_Tdry_RelHum(N(-5, "C"), N(0.5, "null"))["T_wet"]), "RelHum"), 6);
        }

        [Fact]
        public void SupersaturatedOrNegativeStatesAreErrors()
        {
            // A dew point or wet bulb above the dry bulb, and a relative humidity of 1.1, must all
            // give the same message. The third call passes the pressure in Pa.
            Assert.Equal("RelHum > 1", Assert.Throws<ErrorValueException>(() => psychro.State_Tdry_Tdew(N(25, "C"), N(30, "C"))).Message);
            Assert.Equal("RelHum > 1", Assert.Throws<ErrorValueException>(() => psychro.State_Tdry_Twet(N(25, "C"), N(26, "C"))).Message);
            Assert.Equal("RelHum > 1", Assert.Throws<ErrorValueException>(() => psychro.State_Tdry_RelHum(N(25, "C"), N(1.1, "null"), N(101325, "Pa"))).Message);
            // Too low an enthalpy gives "HumRatio < 0", both in J/kg and in kJ/kg at 90 kPa.
            Assert.Equal("HumRatio < 0", Assert.Throws<ErrorValueException>(() => psychro.State_Tdry_h(N(25, "C"), N(20000, "J/kg"))).Message);
            Assert.Equal("HumRatio < 0", Assert.Throws<ErrorValueException>(() => psychro.State_Tdry_h(N(25, "C"), N(20, "kJ/kg"), N(90, "kPa"))).Message);
            // Dry air at that temperature is allowed: the humidity ratio is bounded above zero.
            Assert.InRange(Field(psychro.State_Tdry_h(N(25, "C"), N(25150, "J/kg")), "HumRatio"), 1e-8, 1e-6);
        }
    }
}
