// Part of the Evlavel app's stand-in (see Program.cs): evaluates scripts of a plain form only,
//   a number with an optional unit (2.5 kPa), a variable's name, Module.Function(arg, ...),
//   Module.Property, and .Name reading a field of the result before it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Evlavel;
using Evlavel.Scripts.NativeWrappers;
using Evlavel.Values;

namespace EvlavelApp
{
    public class ScriptEvaluator
    {
        private static readonly Regex numberPattern = new Regex(@"\G[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?");
        private static readonly Regex namePattern = new Regex(@"\G[A-Za-z_]\w*");

        private readonly BundleContext context;

        public ScriptEvaluator(BundleContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// The answer the app sends: a number as RawValueInfo, any other value as its text, and
        /// a failure as type "error" with its message.
        /// </summary>
        public PipeResponse Answer(string script, Dictionary<string, object> vars)
        {
            try
            {
                var value = Evaluate(script, vars ?? new Dictionary<string, object>());
                if (value is INumber number)
                    return new PipeResponse { Value = new RawValueInfo { Type = "number", Magnitude = number.Magnitude, Unit = number.Unit?.ToString() } };
                return new PipeResponse { Value = Format(value) };
            }
            catch (Exception e)
            {
                return new PipeResponse { Type = "error", Value = (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message };
            }
        }

        private static string Format(object value)
        {
            if (value is IEnumerable items && !(value is string))
                return string.Join(Environment.NewLine, items.Cast<object>().Select(Format));
            return value?.ToString() ?? "";
        }

        public object Evaluate(string script, Dictionary<string, object> vars)
        {
            var position = 0;
            script = script ?? "";
            var value = Expression(script, ref position, vars);
            if (position < script.Length)
                throw new FormatException($"Unexpected '{script.Substring(position)}'");
            return value;
        }

        private object Expression(string script, ref int position, Dictionary<string, object> vars)
        {
            SkipSpaces(script, ref position);
            object value;
            var number = numberPattern.Match(script, position);
            if (number.Success)
            {
                position += number.Length;
                var end = script.IndexOfAny(new[] { ',', ')' }, position);
                if (end < 0)
                    end = script.Length;
                var unitText = script.Substring(position, end - position).Trim();
                position = end;
                var magnitude = double.Parse(number.Value, CultureInfo.InvariantCulture);
                return new Number(magnitude, unitText.Length == 0 ? null : Unit.Parse(unitText));
            }
            var name = Name(script, ref position);
            if (vars.TryGetValue(name, out var variable))
                value = variable is RawValueInfo raw && raw.Type == "number"
                    ? new Number(raw.Magnitude, string.IsNullOrEmpty(raw.Unit) ? null : Unit.Parse(raw.Unit))
                    : variable;
            else if (!context.Modules.TryGetValue(name, out value))
                throw new KeyNotFoundException($"Unknown name '{name}'");

            while (position < script.Length && script[position] == '.')
            {
                position++;
                var member = Name(script, ref position);
                if (position < script.Length && script[position] == '(')
                {
                    var args = new List<object>();
                    position++;
                    SkipSpaces(script, ref position);
                    while (position < script.Length && script[position] != ')')
                    {
                        args.Add(Expression(script, ref position, vars));
                        SkipSpaces(script, ref position);
                        if (position < script.Length && script[position] == ',')
                            position++;
                    }
                    if (position >= script.Length)
                        throw new FormatException("Missing ')'");
                    position++;
                    value = Call(value, member, args.ToArray());
                }
                else
                {
                    value = context.GetMember(value, member);
                }
                SkipSpaces(script, ref position);
            }
            return value;
        }

        private static object Call(object target, string name, object[] args)
        {
            var method = target.GetType().GetMethods()
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length && m.GetCustomAttribute<ScriptAccessAttribute>() != null);
            if (method == null)
                throw new MissingMethodException($"{target.GetType().Name} has no function {name} taking {args.Length} arguments");
            return method.Invoke(target, args);
        }

        private static string Name(string script, ref int position)
        {
            var match = namePattern.Match(script, position);
            if (!match.Success)
                throw new FormatException($"A name was expected at '{script.Substring(position)}'");
            position += match.Length;
            return match.Value;
        }

        private static void SkipSpaces(string script, ref int position)
        {
            while (position < script.Length && char.IsWhiteSpace(script[position]))
                position++;
        }
    }
}
