// Part of the Evlavel app's stand-in (see Program.cs): the host's bundle context, with the plain
// numbers, units, texts and script objects that the plug-in builds through it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Evlavel;
using Evlavel.Library.Bundling;
using Evlavel.Types;
using Evlavel.Values;

namespace EvlavelApp
{
    public class BundleContext : IBundleContext
    {
        public Dictionary<string, object> Modules { get; } = new Dictionary<string, object>();

        public object LibraryRoot => Modules;

        /// <summary>
        /// Loads every assembly beside the app that is not loaded yet, and creates each
        /// [BundledAssemblyTarget] class in it under its class name.
        /// </summary>
        public void LoadModules(string directory)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name).ToHashSet();
            foreach (var file in Directory.GetFiles(directory, "*.dll"))
            {
                if (loaded.Contains(Path.GetFileNameWithoutExtension(file)))
                    continue;
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (Exception e) when (e is BadImageFormatException || e is ReflectionTypeLoadException || e is FileLoadException)
                {
                    continue;
                }
                foreach (var type in types.Where(t => t.GetCustomAttribute<BundledAssemblyTargetAttribute>() != null))
                    Modules[type.Name] = Activator.CreateInstance(type);
            }
        }

        public INumber Number(double magnitude, IUnit unit) => new Number(magnitude, unit);

        public IUnit Unit(string text) => EvlavelApp.Unit.Parse(text);

        public IValueDefinition ValueDefinition(string def) => new ValueDefinition(def);

        public IValueDefinition GeometryWithSinglePoint() => new ValueDefinition("GeometryWithSinglePoint");

        public IScriptObject CreateScriptObject() => new ScriptObject();

        public object GetMember(object target, string member)
        {
            if (target is ScriptObject scriptObject && scriptObject.Fields.TryGetValue(member, out var field))
                return field;
            var property = target.GetType().GetProperty(member);
            if (property != null)
                return property.GetValue(target);
            var fieldInfo = target.GetType().GetField(member);
            if (fieldInfo != null)
                return fieldInfo.GetValue(target);
            throw new MissingMemberException($"'{member}' is not a member of {target.GetType().Name}");
        }

        public ITextPlaceholder GetTextToTranslate(string preTranslatedText) => new Text(preTranslatedText);

        public ITextPlaceholder GetFixedText(string text) => new Text(text);
    }

    /// <summary>
    /// A unit of one quantity: its value in the quantity's SI unit is magnitude * Factor + Offset.
    /// </summary>
    public class Unit : IUnit
    {
        private static readonly Dictionary<string, Unit> units = new[]
        {
            new Unit("null", "ratio", 1),
            new Unit("K", "temperature", 1), new Unit("C", "temperature", 1, 273.15),
            new Unit("R", "temperature", 5.0 / 9, 0, true), new Unit("F", "temperature", 5.0 / 9, 459.67 * 5 / 9, true),
            new Unit("Pa", "pressure", 1), new Unit("kPa", "pressure", 1e3), new Unit("MPa", "pressure", 1e6),
            new Unit("bar", "pressure", 1e5), new Unit("atm", "pressure", 101325), new Unit("psi", "pressure", 6894.757293168, 0, true),
            new Unit("m^3/kg", "specific volume", 1), new Unit("ft^3/lbm", "specific volume", 0.028316846592 / 0.45359237, 0, true),
            new Unit("kg/m^3", "density", 1), new Unit("lbm/ft^3", "density", 0.45359237 / 0.028316846592, 0, true),
            new Unit("J/kg", "specific energy", 1), new Unit("kJ/kg", "specific energy", 1e3), new Unit("Btu/lbm", "specific energy", 2326, 0, true),
            new Unit("J/kg/K", "specific entropy", 1), new Unit("kJ/kg/K", "specific entropy", 1e3),
            new Unit("Btu/lbm/R", "specific entropy", 4186.8, 0, true), new Unit("Btu/lbm/F", "specific entropy", 4186.8, 0, true),
            new Unit("W/m/K", "thermal conductivity", 1), new Unit("Btu/hr/ft/F", "thermal conductivity", 1.730734666, 0, true),
            new Unit("Pa*s", "viscosity", 1), new Unit("lbf/s/ft^2", "viscosity", 47.88025898, 0, true),
        }.ToDictionary(u => u.Text);

        private readonly bool isUS;

        private Unit(string text, string quantity, double factor, double offset = 0, bool isUS = false)
        {
            Text = text;
            Quantity = quantity;
            Factor = factor;
            Offset = offset;
            this.isUS = isUS;
        }

        public string Text { get; }
        public string Quantity { get; }
        public double Factor { get; }
        public double Offset { get; }

        public bool IsUS() => isUS;

        public static Unit Parse(string text)
            => units.TryGetValue(text.Trim(), out var unit) ? unit : throw new ArgumentException($"Unknown unit '{text}'");

        public override string ToString() => Text;
    }

    public class Number : INumber
    {
        public Number(double magnitude, IUnit unit)
        {
            Magnitude = magnitude;
            Unit = unit;
        }

        public double Magnitude { get; }
        public IUnit Unit { get; }

        /// <summary>
        /// Converts between units of one quantity; a number without a unit counts as a ratio.
        /// </summary>
        public double ToDoubleOrThrow(IUnit unit)
        {
            var from = (Unit as Unit) ?? EvlavelApp.Unit.Parse("null");
            var to = (unit as Unit) ?? EvlavelApp.Unit.Parse("null");
            if (from.Quantity != to.Quantity)
                throw new InvalidOperationException($"{this} can't be converted to {to}");
            return (Magnitude * from.Factor + from.Offset - to.Offset) / to.Factor;
        }

        public INumber WithUnit(IUnit unit) => new Number(ToDoubleOrThrow(unit), unit);

        public override string ToString() => Unit == null ? $"{Magnitude}" : $"{Magnitude} {Unit}";
    }

    public class Text : ITextPlaceholder
    {
        private readonly string text;

        public Text(string text)
        {
            this.text = text;
        }

        public override string ToString() => text;
    }

    public class ValueDefinition : IValueDefinition
    {
        public ValueDefinition(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override string ToString() => Text;
    }

    public class ScriptObject : IScriptObject
    {
        public Dictionary<string, object> Fields { get; } = new Dictionary<string, object>();

        public object this[string name]
        {
            get => Fields[name];
            set => Fields[name] = value;
        }

        public override string ToString() => string.Join(Environment.NewLine, Fields.Select(f => $"{f.Key}: {f.Value}"));
    }
}
