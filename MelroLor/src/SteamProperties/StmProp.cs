// Water and steam properties from the IAPWS Industrial Formulation 1997 (IAPWS-IF97): the basic
// equations of region 1 (liquid), region 2 (vapour) and region 4 (the saturation line), with
// temperatures from (p, h) and (p, s) solved on them. Region 3 (near the critical point) and
// region 5 (above 1073.15 K) are not covered. Units: T in K, p in kPa, v in m^3/kg, h in kJ/kg,
// s in kJ/kg/K.
using System;

namespace SteamProperties
{
    /// <summary>
    /// Pressures passed in or returned are in kPa and temperatures in K, while the formulas work in
    /// MPa. A failure sets stat to 1, stores a message in errorMessage and returns NaN. Nothing
    /// ever resets stat to 0, so a caller passes it in non-positive and checks it after the call.
    /// Successful calls other than Psat and Tsat also record the solved point in state through
    /// SetState.
    /// </summary>
    internal class StmProp
    {
        /// <summary>
        /// The state of the last solve: temperature, pressure, region and quality.
        /// </summary>
        public STATE state;
        /// <summary>
        /// Why the last call set stat positive.
        /// </summary>
        public string errorMessage;

        /// <summary>
        /// Specific gas constant used by Properties. Since kJ/kg/K equals kPa·m^3/kg/K, dividing
        /// R*T by a pressure in kPa gives m^3/kg.
        /// </summary>
        private const double R = 0.461526; // kJ/kg/K
        /// <summary>
        /// TMin and TMax bound SinglePhase and Solve. Psat accepts TMin up to TCrit, but
        /// SaturatedAtT stops at T13, the highest saturation temperature still handled by regions 1
        /// and 2.
        /// </summary>
        private const double TMin = 273.15, TMax = 1073.15, T13 = 623.15, TCrit = 647.096;
        /// <summary>
        /// These are in MPa, unlike the kPa of the public methods. PMax limits SinglePhase and
        /// Solve. PCrit limits Tsat and, in Solve, decides whether a saturation temperature exists
        /// at the given pressure.
        /// </summary>
        private const double PMax = 100, PCrit = 22.064; // MPa

        // Region 1, Gibbs free energy: I, J, n.
        private static readonly double[,] region1 =
        {
            { 0, -2, 0.14632971213167 }, { 0, -1, -0.84548187169114 }, { 0, 0, -0.37563603672040e1 },
            { 0, 1, 0.33855169168385e1 }, { 0, 2, -0.95791963387872 }, { 0, 3, 0.15772038513228 },
            { 0, 4, -0.16616417199501e-1 }, { 0, 5, 0.81214629983568e-3 }, { 1, -9, 0.28319080123804e-3 },
            { 1, -7, -0.60706301565874e-3 }, { 1, -1, -0.18990068218419e-1 }, { 1, 0, -0.32529748770505e-1 },
            { 1, 1, -0.21841717175414e-1 }, { 1, 3, -0.52838357969930e-4 }, { 2, -3, -0.47184321073267e-3 },
            { 2, 0, -0.30001780793026e-3 }, { 2, 1, 0.47661393906987e-4 }, { 2, 3, -0.44141845330846e-5 },
            { 2, 17, -0.72694996297594e-15 }, { 3, -4, -0.31679644845054e-4 }, { 3, 0, -0.28270797985312e-5 },
            { 3, 6, -0.85205128120103e-9 }, { 4, -5, -0.22425281908000e-5 }, { 4, -2, -0.65171222895601e-6 },
            { 4, 10, -0.14341729937924e-12 }, { 5, -8, -0.40516996860117e-6 }, { 8, -11, -0.12734301741641e-8 },
            { 8, -6, -0.17424871230634e-9 }, { 21, -29, -0.68762131295531e-18 }, { 23, -31, 0.14478307828521e-19 },
            { 29, -38, 0.26335781662795e-22 }, { 30, -39, -0.11947622640071e-22 }, { 31, -40, 0.18228094581404e-23 },
            { 32, -41, -0.93537087292458e-25 },
        };

        // Region 2, ideal-gas part: J, n.
        private static readonly double[,] region2Ideal =
        {
            { 0, -0.96927686500217e1 }, { 1, 0.10086655968018e2 }, { -5, -0.56087911283020e-2 },
            { -4, 0.71452738081455e-1 }, { -3, -0.40710498223928 }, { -2, 0.14240819171444e1 },
            { -1, -0.43839511319450e1 }, { 2, -0.28408632460772 }, { 3, 0.21268463753307e-1 },
        };

        // Region 2, residual part: I, J, n.
        private static readonly double[,] region2Residual =
        {
            { 1, 0, -0.17731742473213e-2 }, { 1, 1, -0.17834862292358e-1 }, { 1, 2, -0.45996013696365e-1 },
            { 1, 3, -0.57581259083432e-1 }, { 1, 6, -0.50325278727930e-1 }, { 2, 1, -0.33032641670203e-4 },
            { 2, 2, -0.18948987516315e-3 }, { 2, 4, -0.39392777243355e-2 }, { 2, 7, -0.43797295650573e-1 },
            { 2, 36, -0.26674547914087e-4 }, { 3, 0, 0.20481737692309e-7 }, { 3, 1, 0.43870667284435e-6 },
            { 3, 3, -0.32277677238570e-4 }, { 3, 6, -0.15033924542148e-2 }, { 3, 35, -0.40668253562649e-1 },
            { 4, 1, -0.78847309559367e-9 }, { 4, 2, 0.12790717852285e-7 }, { 4, 3, 0.48225372718507e-6 },
            { 5, 7, 0.22922076337661e-5 }, { 6, 3, -0.16714766451061e-10 }, { 6, 16, -0.21171472321355e-2 },
            { 6, 35, -0.23895741934104e2 }, { 7, 0, -0.59059564324270e-17 }, { 7, 11, -0.12621808899101e-5 },
            { 7, 25, -0.38946842435739e-1 }, { 8, 8, 0.11256211360459e-10 }, { 8, 36, -0.82311340897998e1 },
            { 9, 13, 0.19809712802088e-7 }, { 10, 4, 0.10406965210174e-18 }, { 10, 10, -0.10234747095929e-12 },
            { 10, 14, -0.10018179379511e-8 }, { 16, 29, -0.80882908646985e-10 }, { 16, 50, 0.10693031879409 },
            { 18, 57, -0.33662250574171 }, { 20, 20, 0.89185845355421e-24 }, { 20, 35, 0.30629316876232e-12 },
            { 20, 48, -0.42002467698208e-5 }, { 21, 21, -0.59056029685639e-25 }, { 22, 53, 0.37826947613457e-5 },
            { 23, 39, -0.12768608934681e-14 }, { 24, 26, 0.73087610595061e-28 }, { 24, 40, 0.55414715350778e-16 },
            { 24, 58, -0.94369707241210e-6 },
        };

        // Region 4, saturation line: n1 to n10.
        private static readonly double[] region4 =
        {
            0.11670521452767e4, -0.72421316703206e6, -0.17073846940092e2, 0.12020824702470e5, -0.32325550322333e7,
            0.14915108613530e2, -0.48232657361591e4, 0.40511340542057e6, -0.23855557567849, 0.65017534844798e3,
        };

        // Boundary between regions 2 and 3: n1 to n5.
        private static readonly double[] b23 =
        {
            0.34805185628969e3, -0.11671859879975e1, 0.10192970039326e-2, 0.57254459862746e3, 0.13918839778870e2,
        };

        public double Psat(double T, ref int stat, int units)
        {
            // The range test is negated, so a NaN temperature also fails: every comparison with
            // NaN is false.
            if (!(T >= TMin && T <= TCrit))
                return Fail(ref stat, $"Temperature {T} K is outside the saturation line ({TMin} K to {TCrit} K)");
            // SaturationPressure gives MPa; for 300 K it is about 0.00354 MPa, returned as about
            // 3.54 kPa.
            return SaturationPressure(T) * 1000;
        }

        public double Tsat(double p, ref int stat, int units)
        {
            var pMPa = p / 1000;
            // The accepted range is the saturation line from TMin (about 0.611 kPa) up to the
            // critical pressure, compared in MPa; a NaN pressure also fails this test.
            if (!(pMPa >= SaturationPressure(TMin) && pMPa <= PCrit))
                return Fail(ref stat, $"Pressure {p} kPa is outside the saturation line ({SaturationPressure(TMin) * 1000} kPa to {PCrit * 1000} kPa)");
            return SaturationTemperature(pMPa);
        }

        /// <summary>
        /// Names read as property, then f for saturated liquid (region 1) or g for saturated vapour
        /// (region 2), then p for a given pressure. The last argument indexes the result of
        /// Properties: 0 is v, 1 is h, 2 is s.
        /// </summary>
        public double vfp(double p, ref int stat, int units) => SaturatedAtP(p, 1, 0, ref stat);
        public double vgp(double p, ref int stat, int units) => SaturatedAtP(p, 2, 0, ref stat);
        public double hfp(double p, ref int stat, int units) => SaturatedAtP(p, 1, 1, ref stat);
        public double hgp(double p, ref int stat, int units) => SaturatedAtP(p, 2, 1, ref stat);
        public double sfp(double p, ref int stat, int units) => SaturatedAtP(p, 1, 2, ref stat);
        public double sgp(double p, ref int stat, int units) => SaturatedAtP(p, 2, 2, ref stat);

        /// <summary>
        /// The same properties for a given saturation temperature; the pressure comes from Psat.
        /// </summary>
        public double vft(double T, ref int stat, int units) => SaturatedAtT(T, 1, 0, ref stat);
        public double vgt(double T, ref int stat, int units) => SaturatedAtT(T, 2, 0, ref stat);
        public double hft(double T, ref int stat, int units) => SaturatedAtT(T, 1, 1, ref stat);
        public double hgt(double T, ref int stat, int units) => SaturatedAtT(T, 2, 1, ref stat);
        public double sft(double T, ref int stat, int units) => SaturatedAtT(T, 1, 2, ref stat);
        public double sgt(double T, ref int stat, int units) => SaturatedAtT(T, 2, 2, ref stat);

        /// <summary>
        /// Single-phase v, h or s at a given pressure and temperature; SinglePhase picks region 1
        /// or 2 from them.
        /// </summary>
        public double vpt(double p, double T, ref int stat, int units) => SinglePhase(p, T, 0, ref stat);
        public double hpt(double p, double T, ref int stat, int units) => SinglePhase(p, T, 1, ref stat);
        public double spt(double p, double T, ref int stat, int units) => SinglePhase(p, T, 2, ref stat);

        /// <summary>
        /// Inverses of hpt and spt; name and unit only enter the error messages.
        /// </summary>
        public double Tph(double p, double h, ref int stat, int units) => Solve(p, h, 1, "enthalpy", "kJ/kg", ref stat);
        public double Tps(double p, double s, ref int stat, int units) => Solve(p, s, 2, "entropy", "kJ/kg/K", ref stat);

        /// <summary>
        /// Returning NaN lets each check end its method with return Fail(...). A later failing call
        /// overwrites errorMessage.
        /// </summary>
        private double Fail(ref int stat, string message)
        {
            stat = 1;
            errorMessage = message;
            return double.NaN;
        }

        private double SaturatedAtP(double p, int region, int property, ref int stat)
        {
            // Tsat either fails, leaving NaN and stat set, or gives the saturation temperature
            // used for the property. The stat test relies on stat having been non-positive on
            // entry.
            var T = Tsat(p, ref stat, 0);
            return stat > 0 ? T : SaturatedAtT(T, region, property, ref stat);
        }

        /// <summary>
        /// Saturated liquid (region 1) or vapour (region 2); above 623.15 K the saturated states
        /// lie in region 3.
        /// </summary>
        private double SaturatedAtT(double T, int region, int property, ref int stat)
        {
            // Psat checks the range up to TCrit and answers in kPa, so its result is divided back
            // to MPa.
            var p = Psat(T, ref stat, 0) / 1000;
            if (stat > 0)
                return double.NaN;
            // Between T13 and TCrit the saturated states lie in region 3, so this rejects
            // temperatures that Psat accepted.
            if (T > T13)
                return Fail(ref stat, $"Saturated states above {T13} K lie in region 3, which is not covered");
            // x is 0 for saturated liquid and 1 for saturated vapour.
            SetState(T, p, region, region == 1 ? 0 : 1);
            return Properties(region, p, T)[property];
        }

        private double SinglePhase(double p, double T, int property, ref int stat)
        {
            var pMPa = p / 1000;
            // The bound is open at zero because region 2 takes the logarithm of the pressure in
            // Properties; NaN fails too.
            if (!(pMPa > 0 && pMPa <= PMax))
                return Fail(ref stat, $"Pressure {p} kPa is outside 0 kPa to {PMax * 1000} kPa");
            if (!(T >= TMin && T <= TMax))
                return Fail(ref stat, $"Temperature {T} K is outside {TMin} K to {TMax} K");
            // Above T13, region 2 reaches only up to the region 2/3 boundary pressure. At 700 K
            // that boundary is about 30.48 MPa, so 20000 kPa is region 2 and 40000 kPa fails as
            // region 3.
            int region;
            // Up to T13 the saturation line splits the regions. At 300 K the saturation pressure
            // is about 3.54 kPa, so 100 kPa is liquid (region 1) and 2 kPa is vapour (region 2). A
            // pressure exactly on the line counts as liquid.
            if (T <= T13)
                region = pMPa >= SaturationPressure(T) ? 1 : 2;
            else if (pMPa <= B23Pressure(T))
                region = 2;
            else
                return Fail(ref stat, $"{p} kPa and {T} K lie in region 3, which is not covered");
            // x is set to 0 for region 1 and 1 for region 2, as for saturated states.
            SetState(T, pMPa, region, region == 1 ? 0 : 1);
            return Properties(region, pMPa, T)[property];
        }

        /// <summary>
        /// The temperature at which h (property 1) or s (property 2) takes the given value at p:
        /// bisection on region 1 or 2, or the saturation temperature in between.
        /// </summary>
        private double Solve(double p, double value, int property, string name, string unit, ref int stat)
        {
            // The lower bound is the saturation pressure at TMin rather than zero, because the
            // split below computes a saturation temperature at this pressure; NaN fails as well.
            var pMPa = p / 1000;
            if (!(pMPa >= SaturationPressure(TMin) && pMPa <= PMax))
                return Fail(ref stat, $"Pressure {p} kPa is outside {SaturationPressure(TMin) * 1000} kPa to {PMax * 1000} kPa");
            double liquidTop, vapourBottom;
            // Up to the saturation pressure at T13 (about 16.53 MPa), liquid and vapour meet at
            // the saturation temperature, which both ends the liquid range and starts the vapour
            // range.
            if (pMPa <= SaturationPressure(T13))
                liquidTop = vapourBottom = SaturationTemperature(pMPa);
            else
            {
                // Above that pressure, region 1 stops at T13. Region 2 starts at the higher of the
                // saturation temperature and the region 2/3 boundary, or at the boundary alone
                // above PCrit. At 20 MPa that start is the boundary, about 649.8 K, so 623.15 K to
                // 649.8 K is left to region 3.
                liquidTop = T13;
                vapourBottom = pMPa <= PCrit ? Math.Max(SaturationTemperature(pMPa), B23Temperature(pMPa)) : B23Temperature(pMPa);
            }
            // h and s grow with temperature inside each region. These are therefore the largest
            // liquid value and the smallest vapour value at this pressure, and they decide which
            // range holds the given value.
            var liquidMax = Properties(1, pMPa, liquidTop)[property];
            var vapourMin = Properties(2, pMPa, vapourBottom)[property];
            if (value <= liquidMax)
            {
                // A value below that of the liquid at TMin has no fitting temperature in range.
                if (value < Properties(1, pMPa, TMin)[property])
                    return Fail(ref stat, $"Specific {name} {value} {unit} is below the liquid at {TMin} K");
                // The bisection bracket runs from TMin to the top of the liquid range; state gets
                // region 1 and x 0.
                return SetState(Bisect(1, pMPa, property, value, TMin, liquidTop), pMPa, 1, 0);
            }
            if (value >= vapourMin)
            {
                // A value above that of the vapour at TMax has no fitting temperature in range.
                if (value > Properties(2, pMPa, TMax)[property])
                    return Fail(ref stat, $"Specific {name} {value} {unit} is above the vapour at {TMax} K");
                // The bisection bracket runs from the bottom of the vapour range to TMax; state
                // gets region 2 and x 1.
                return SetState(Bisect(2, pMPa, property, value, vapourBottom, TMax), pMPa, 2, 1);
            }
            // Reached only when the value lies strictly between liquidMax and vapourMin. If the
            // two range ends differ, that gap is region 3.
            if (liquidTop != vapourBottom)
                return Fail(ref stat, $"{p} kPa and {value} {unit} lie in region 3, which is not covered");
            // Otherwise the point is a two-phase mixture at the saturation temperature, and x is
            // the quality by the lever rule. A value halfway between liquidMax and vapourMin gives
            // x = 0.5; the returned temperature is liquidTop, with region 4.
            return SetState(liquidTop, pMPa, 4, (value - liquidMax) / (vapourMin - liquidMax));
        }

        private static double Bisect(int region, double p, int property, double value, double low, double high)
        {
            // Each step keeps the half where the property crosses value, assuming it rises with
            // temperature over the bracket. For a bracket of 273.15 K to 450 K, the width falls
            // under 1e-10 K after 41 halvings, well inside the limit of 100.
            for (var i = 0; i < 100 && high - low > 1e-10; i++)
            {
                var middle = (low + high) / 2;
                if (Properties(region, p, middle)[property] < value)
                    low = middle;
                else
                    high = middle;
            }
            // The midpoint of the last bracket is the result.
            return (low + high) / 2;
        }

        private double SetState(double T, double pMPa, int region, double x)
        {
            // Pressure is stored back in kPa. Returning T lets Solve hand the solved temperature
            // straight to its caller.
            state = new STATE { t = T, p = pMPa * 1000, region = region, x = x };
            return T;
        }

        /// <summary>
        /// v, h and s of region 1 or 2 from their dimensionless Gibbs free energy.
        /// </summary>
        private static double[] Properties(int region, double p, double T)
        {
            // Any region other than 1 is evaluated as region 2; the callers pass only 1 or 2.
            double gamma = 0, gammaPi = 0, gammaTau = 0, pi, tau;
            if (region == 1)
            {
                // Reduced pressure and inverse reduced temperature of region 1, with p in MPa.
                pi = p / 16.53;
                tau = 1386 / T;
                for (var i = 0; i < region1.GetLength(0); i++)
                {
                    double I = region1[i, 0], J = region1[i, 1], n = region1[i, 2];
                    // With pi at most 100/16.53 ≈ 6.05, 7.1 - pi stays positive. With T at most
                    // 623.15 K, tau - 1.222 stays above 1. So the negative exponents J and I - 1
                    // never meet a zero base.
                    gamma += n * Math.Pow(7.1 - pi, I) * Math.Pow(tau - 1.222, J);
                    gammaPi -= n * I * Math.Pow(7.1 - pi, I - 1) * Math.Pow(tau - 1.222, J);
                    gammaTau += n * Math.Pow(7.1 - pi, I) * J * Math.Pow(tau - 1.222, J - 1);
                }
            }
            else
            {
                // Region 2 reduces pressure by 1 MPa and temperature by 540 K.
                pi = p;
                tau = 540 / T;
                // The ideal-gas part is ln pi plus a sum in tau alone, so its pi derivative is
                // just 1/pi.
                gamma = Math.Log(pi);
                gammaPi = 1 / pi;
                for (var i = 0; i < region2Ideal.GetLength(0); i++)
                {
                    double J = region2Ideal[i, 0], n = region2Ideal[i, 1];
                    gamma += n * Math.Pow(tau, J);
                    gammaTau += n * J * Math.Pow(tau, J - 1);
                }
                for (var i = 0; i < region2Residual.GetLength(0); i++)
                {
                    double I = region2Residual[i, 0], J = region2Residual[i, 1], n = region2Residual[i, 2];
                    // tau - 0.5 stays positive: at TMax, tau = 540/1073.15 ≈ 0.503.
                    gamma += n * Math.Pow(pi, I) * Math.Pow(tau - 0.5, J);
                    gammaPi += n * I * Math.Pow(pi, I - 1) * Math.Pow(tau - 0.5, J);
                    gammaTau += n * Math.Pow(pi, I) * J * Math.Pow(tau - 0.5, J - 1);
                }
            }
            // The values are v, h and s in this order, matching property indices 0, 1 and 2. v
            // divides by p in kPa to give m^3/kg, h comes out in kJ/kg and s in kJ/kg/K.
            return new[]
            {
                R * T / (p * 1000) * pi * gammaPi,
                R * T * tau * gammaTau,
                R * (tau * gammaTau - gamma),
            };
        }

        private static double SaturationPressure(double T)
        {
            var n = region4;
            // theta is the transformed temperature. Grouping the saturation equation by beta =
            // p^(1/4) gives the quadratic A·beta² + B·beta + C = 0, and its root raised to the
            // fourth power is the pressure in MPa.
            var theta = T + n[8] / (T - n[9]);
            var A = theta * theta + n[0] * theta + n[1];
            var B = n[2] * theta * theta + n[3] * theta + n[4];
            var C = n[5] * theta * theta + n[6] * theta + n[7];
            return Math.Pow(2 * C / (-B + Math.Sqrt(B * B - 4 * A * C)), 4);
        }

        private static double SaturationTemperature(double p)
        {
            var n = region4;
            // The same equation is solved the other way: for theta given beta = p^(1/4), with p in
            // MPa. D and the final root turn theta back into T in K.
            var beta = Math.Pow(p, 0.25);
            var E = beta * beta + n[2] * beta + n[5];
            var F = n[0] * beta * beta + n[3] * beta + n[6];
            var G = n[1] * beta * beta + n[4] * beta + n[7];
            var D = 2 * G / (-F - Math.Sqrt(F * F - 4 * E * G));
            return (n[9] + D - Math.Sqrt((n[9] + D) * (n[9] + D) - 4 * (n[8] + n[9] * D))) / 2;
        }

        /// <summary>
        /// The region 2/3 boundary pressure in MPa, as a quadratic in T; B23Temperature inverts it.
        /// </summary>
        private static double B23Pressure(double T) => b23[0] + b23[1] * T + b23[2] * T * T;

        /// <summary>
        /// Solve uses this only above the saturation pressure at T13 (about 16.53 MPa), so p -
        /// 13.92 and the square-root argument stay positive.
        /// </summary>
        private static double B23Temperature(double p) => b23[3] + Math.Sqrt((p - b23[4]) / b23[2]);
    }
}
