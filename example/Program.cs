// A program that uses the SDK: each argument NAME=NUMBER UNIT becomes a variable, every other
// argument is a script that the app evaluates, first one by one, then in one run session.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Evlavel;

AppClient.ShowApp();

var variables = new Dictionary<string, object>();
var scripts = new List<string>();
foreach (var arg in args)
{
    var variable = Regex.Match(arg, @"^(\w+)=\s*([-+]?[\d.]+(?:[eE][-+]?\d+)?)\s*(.*)$");
    if (variable.Success)
        variables[variable.Groups[1].Value] = new RawValueInfo
        {
            Type = "number",
            Magnitude = double.Parse(variable.Groups[2].Value, CultureInfo.InvariantCulture),
            Unit = variable.Groups[3].Value.Trim(),
        };
    else
        scripts.Add(arg);
}

foreach (var script in scripts)
{
    try
    {
        Console.WriteLine($"{script} = {AppClient.Evaluate(null, script, variables, null)}");
    }
    catch (InvalidOperationException)
    {
        Console.WriteLine($"{script}: the app answered with an error");
    }
}

var session = AppClient.StartRunSession();
foreach (var script in scripts)
    Console.WriteLine($"session: {script} = {await session.ExecuteAsync(script)}");
session.Close();
