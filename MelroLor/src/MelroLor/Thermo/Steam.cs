/*
 * Exposes water and steam property functions to scripts. Each method converts its inputs to K,
 * kPa, kJ/kg or kJ/kg/K and calls one StmProp routine on a fresh instance. It then passes the raw
 * double, tagged with an SI unit, through Adjusted. Adjusted turns a positive status from StmProp
 * into an ArgumentException carrying that instance's error message. Otherwise it keeps the SI unit
 * or, when the first argument's unit reports IsUS, swaps in the paired US unit. Two-argument
 * methods take P first, so the unit of P alone decides the output scale.
 */
using System;
using Evlavel.Scripts;
using Evlavel.Library.Bundling;
using Evlavel.Scripts.NativeWrappers;
using Evlavel.Values;
using SteamProperties;

namespace MelroLor.Thermo
{
    [BundledAssemblyTarget]
    public class Steam : IModule
    {
        public static IBundleContext Context => Bundling.Context;

        /// <summary>
        /// Fields come in SI/US pairs. Adjusted matches a result's unit against each SI field and,
        /// for US input, switches to the US field of the same pair.
        /// </summary>
        IUnit specificVolumeUnit;
        IUnit specificVolumeUnitUS;
        IUnit specificEnthalpyUnit;
        IUnit specificEnthalpyUnitUS;
        IUnit specificEntropyUnit;
        IUnit specificEntropyUnitUS;
        IUnit tempUnit;
        IUnit tempUnitUS;
        IUnit pressureUnit;
        IUnit pressureUnitUS;
        IUnit thermalConductivityUnit;
        IUnit thermalConductivityUnitUS;
        IUnit viscosityUnit;
        IUnit viscosityUnitUS;
        IUnit specificHeatUnit;
        IUnit specificheatUnitUS;

        /// <summary>
        /// Units are parsed once per instance. Each method must tag its result with one of these
        /// exact fields for Adjusted to recognise it and offer the US counterpart.
        /// </summary>
        public Steam()
        {
            specificVolumeUnit = Context.Unit("m^3/kg");
            specificVolumeUnitUS = Context.Unit("ft^3/lbm");
            specificEnthalpyUnit = Context.Unit("kJ/kg");
            specificEnthalpyUnitUS = Context.Unit("Btu/lbm");
            specificEntropyUnit = Context.Unit("kJ/kg/K");
            specificEntropyUnitUS = Context.Unit("Btu/lbm/R");
            tempUnit = Context.Unit("K");
            tempUnitUS = Context.Unit("R");
            pressureUnit = Context.Unit("kPa");
            pressureUnitUS = Context.Unit("psi");
            thermalConductivityUnit = Context.Unit("W/m/K");
            thermalConductivityUnitUS = Context.Unit("Btu/hr/ft/F");
            viscosityUnit = Context.Unit("Pa*s");
            viscosityUnitUS = Context.Unit("lbf/s/ft^2");
            specificHeatUnit = Context.Unit("kJ/kg/K");
            specificheatUnitUS = Context.Unit("Btu/lbm/F");
        }

        /// <summary>
        /// T is converted to K. The result is tagged kPa, or psi when T's unit is US.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber Psat_T(INumber T)
        {
            var stmprop = new StmProp();
            // stat starts at 0 and is written by StmProp through ref. Adjusted treats any value
            // above 0 as failure and throws.
            int stat = 0;
            var p = stmprop.Psat(T.ToDoubleOrThrow(tempUnit), ref stat, 0);
            return Adjusted(Context.Number(p, pressureUnit), T.Unit, stat, stmprop);
        }

        /// <summary>
        /// P is converted to kPa. The temperature comes back in K, switched to R when P's unit is
        /// US and left in K otherwise.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber Tsat_P(INumber P)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var T = stmprop.Tsat(P.ToDoubleOrThrow(pressureUnit), ref stat, 0);
            return Adjusted(Context.Number(T, tempUnit), P.Unit, stat, stmprop);
        }

        /// <summary>
        /// P is converted to kPa and passed to vfp. The result is tagged m^3/kg, or ft^3/lbm for US
        /// pressure.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber vf_P(INumber P)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var v = stmprop.vfp(P.ToDoubleOrThrow(pressureUnit), ref stat, 0);
            return Adjusted(Context.Number(v, specificVolumeUnit), P.Unit, stat, stmprop);
        }

        /// <summary>
        /// Same flow as vf_P, through vgp.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber vg_P(INumber P)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var v = stmprop.vgp(P.ToDoubleOrThrow(pressureUnit), ref stat, 0);
            return Adjusted(Context.Number(v, specificVolumeUnit), P.Unit, stat, stmprop);
        }

        /// <summary>
        /// P in kPa goes to hfp. The result is in kJ/kg, or Btu/lbm for US pressure.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber hf_P(INumber P)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var h = stmprop.hfp(P.ToDoubleOrThrow(pressureUnit), ref stat, 0);
            return Adjusted(Context.Number(h, specificEnthalpyUnit), P.Unit, stat, stmprop);
        }

        /// <summary>
        /// Same flow as hf_P, through hgp.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber hg_P(INumber P)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var h = stmprop.hgp(P.ToDoubleOrThrow(pressureUnit), ref stat, 0);
            return Adjusted(Context.Number(h, specificEnthalpyUnit), P.Unit, stat, stmprop);
        }

        /// <summary>
        /// P in kPa goes to sfp. The result is in kJ/kg/K, or Btu/lbm/R for US pressure.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber sf_P(INumber P)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var s = stmprop.sfp(P.ToDoubleOrThrow(pressureUnit), ref stat, 0);
            return Adjusted(Context.Number(s, specificEntropyUnit), P.Unit, stat, stmprop);
        }

        /// <summary>
        /// Same flow as sf_P, through sgp.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber sg_P(INumber P)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var s = stmprop.sgp(P.ToDoubleOrThrow(pressureUnit), ref stat, 0);
            return Adjusted(Context.Number(s, specificEntropyUnit), P.Unit, stat, stmprop);
        }

        /// <summary>
        /// Temperature-based counterpart of vf_P. T is converted to K, and T's unit decides whether
        /// ft^3/lbm replaces m^3/kg.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber vf_T(INumber T)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var v = stmprop.vft(T.ToDoubleOrThrow(tempUnit), ref stat, 0);
            return Adjusted(Context.Number(v, specificVolumeUnit), T.Unit, stat, stmprop);
        }

        /// <summary>
        /// As vf_T, through vgt.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber vg_T(INumber T)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var v = stmprop.vgt(T.ToDoubleOrThrow(tempUnit), ref stat, 0);
            return Adjusted(Context.Number(v, specificVolumeUnit), T.Unit, stat, stmprop);
        }

        /// <summary>
        /// T in K goes to hft. The result is in kJ/kg, or Btu/lbm when T is US.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber hf_T(INumber T)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var h = stmprop.hft(T.ToDoubleOrThrow(tempUnit), ref stat, 0);
            return Adjusted(Context.Number(h, specificEnthalpyUnit), T.Unit, stat, stmprop);
        }

        /// <summary>
        /// As hf_T, through hgt.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber hg_T(INumber T)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var h = stmprop.hgt(T.ToDoubleOrThrow(tempUnit), ref stat, 0);
            return Adjusted(Context.Number(h, specificEnthalpyUnit), T.Unit, stat, stmprop);
        }

        /// <summary>
        /// T in K goes to sft. The result is in kJ/kg/K, or Btu/lbm/R when T is US.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber sf_T(INumber T)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var s = stmprop.sft(T.ToDoubleOrThrow(tempUnit), ref stat, 0);
            return Adjusted(Context.Number(s, specificEntropyUnit), T.Unit, stat, stmprop);
        }

        /// <summary>
        /// As sf_T, through sgt.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber sg_T(INumber T)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var s = stmprop.sgt(T.ToDoubleOrThrow(tempUnit), ref stat, 0);
            return Adjusted(Context.Number(s, specificEntropyUnit), T.Unit, stat, stmprop);
        }

        /// <summary>
        /// Both inputs are converted, but only P's unit reaches Adjusted. With P in an SI unit, the
        /// result stays in m^3/kg even if T was given in a US unit.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber v_P_T(INumber P, INumber T)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var v = stmprop.vpt(P.ToDoubleOrThrow(pressureUnit), T.ToDoubleOrThrow(tempUnit), ref stat, 0);
            return Adjusted(Context.Number(v, specificVolumeUnit), P.Unit, stat, stmprop);
        }

        /// <summary>
        /// Enthalpy from P in kPa and T in K. The US switch follows P only.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber h_P_T(INumber P, INumber T)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var h = stmprop.hpt(P.ToDoubleOrThrow(pressureUnit), T.ToDoubleOrThrow(tempUnit), ref stat, 0);
            return Adjusted(Context.Number(h, specificEnthalpyUnit), P.Unit, stat, stmprop);
        }

        /// <summary>
        /// Entropy from P and T. As with the other two-input methods, T's unit has no effect on the
        /// output unit.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber s_P_T(INumber P, INumber T)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var s = stmprop.spt(P.ToDoubleOrThrow(pressureUnit), T.ToDoubleOrThrow(tempUnit), ref stat, 0);
            return Adjusted(Context.Number(s, specificEntropyUnit), P.Unit, stat, stmprop);
        }

        /// <summary>
        /// h is converted to kJ/kg, but its unit is ignored for output. The temperature is in K, or
        /// R when P is US.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber T_P_h(INumber P, INumber h)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var T = stmprop.Tph(P.ToDoubleOrThrow(pressureUnit), h.ToDoubleOrThrow(specificEnthalpyUnit), ref stat, 0);
            return Adjusted(Context.Number(T, tempUnit), P.Unit, stat, stmprop);
        }

        /// <summary>
        /// Inverse from entropy in kJ/kg/K. As in T_P_h, the output unit follows P.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber T_P_s(INumber P, INumber s)
        {
            var stmprop = new StmProp();
            int stat = 0;
            var T = stmprop.Tps(P.ToDoubleOrThrow(pressureUnit), s.ToDoubleOrThrow(specificEntropyUnit), ref stat, 0);
            return Adjusted(Context.Number(T, tempUnit), P.Unit, stat, stmprop);
        }

        /// <summary>
        /// Runs the same Tph solve as T_P_h but discards the returned temperature and reads x from
        /// the instance's state afterwards. The solve must therefore come before the read.
        /// </summary>
        [ScriptAccess]
        [Safe]
        public INumber x_P_h(INumber P, INumber h)
        {
            var stmprop = new StmProp();
            int stat = 0;
            stmprop.Tph(P.ToDoubleOrThrow(pressureUnit), h.ToDoubleOrThrow(specificEnthalpyUnit), ref stat, 0);
            // x is read while the argument is built, before Adjusted sees stat. A failed solve
            // still throws, but only after the read. The number carries a null unit, so it falls
            // through to the final return unchanged.
            return Adjusted(Context.Number(stmprop.state.x, null), P.Unit, stat, stmprop);
        }

        [ScriptAccess]
        [Safe]
        public INumber x_P_s(INumber P, INumber s)
        {
            var stmprop = new StmProp();
            int stat = 0;
            stmprop.Tps(P.ToDoubleOrThrow(pressureUnit), s.ToDoubleOrThrow(specificEntropyUnit), ref stat, 0);
            return Adjusted(Context.Number(stmprop.state.x, null), P.Unit, stat, stmprop);
        }

        /// <summary>
        /// A positive stat throws first, so a failed call never returns a value. The unit is then
        /// compared against each SI field in order, returning at the first match. The US unit is
        /// used only when inputUnit is non-null and reports IsUS; any other input keeps the number
        /// as is.
        /// </summary>
        private INumber Adjusted(INumber number, IUnit inputUnit, int stat, StmProp stmProp)
        {
            if (stat > 0)
            {
                // Zero or negative stat values pass; only a positive one raises, using the message
                // StmProp left on this instance.
                throw new ArgumentException(stmProp.errorMessage);
            }
            // Example: Tsat_P with P in psi returns its K result through WithUnit(R).
            if(number.Unit == this.tempUnit)
            {
                if(inputUnit != null && inputUnit.IsUS())
                {
                    return number.WithUnit(this.tempUnitUS);
                }
                else
                {
                    return number;
                }
            }
            
            // Example: Psat_T with T in a US unit returns its kPa result through WithUnit(psi).
            if(number.Unit == this.pressureUnit)
            {
                if(inputUnit != null && inputUnit.IsUS())
                {
                    return number.WithUnit(this.pressureUnitUS);
                }
                else
                {
                    return number;
                }
            }

            if(number.Unit == this.specificVolumeUnit)
            {
                if(inputUnit != null && inputUnit.IsUS())
                {
                    return number.WithUnit(this.specificVolumeUnitUS);
                }
                else
                {
                    return number;
                }
            }

            if(number.Unit == this.specificEnthalpyUnit)
            {
                if(inputUnit != null && inputUnit.IsUS())
                {
                    return number.WithUnit(this.specificEnthalpyUnitUS);
                }
                else
                {
                    return number;
                }
            }
            if(number.Unit == this.specificEntropyUnit)
            {
                if(inputUnit != null && inputUnit.IsUS())
                {
                    return number.WithUnit(this.specificEntropyUnitUS);
                }
                else
                {
                    return number;
                }
            }
            // Thermal conductivity, viscosity and specific heat follow the same pair rule as the
            // properties above.
            if(number.Unit == this.thermalConductivityUnit)
            {
                if(inputUnit != null && inputUnit.IsUS())
                {
                    return number.WithUnit(this.thermalConductivityUnitUS);
                }
                else
                {
                    return number;
                }
            }
            if(number.Unit == this.viscosityUnit)
            {
                if(inputUnit != null && inputUnit.IsUS())
                {
                    return number.WithUnit(this.viscosityUnitUS);
                }
                else
                {
                    return number;
                }
            }
            if(number.Unit == this.specificHeatUnit)
            {
                if(inputUnit != null && inputUnit.IsUS())
                {
                    return number.WithUnit(this.specificheatUnitUS);
                }
                else
                {
                    return number;
                }
            }

            // Fallback for a unit matching no field, as for the null-unit quality from x_P_h and
            // x_P_s.
            return number;
        }
        
    }
}
