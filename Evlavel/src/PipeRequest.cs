/*
 * Data contracts for the JSON messages exchanged with the app over the pipe: PipeRequest goes out,
 * PipeResponse comes back, and RawValueInfo is a value that can appear inside them. Members map to
 * lower-case JSON keys, and EmitDefaultValue = false leaves null or default members out of the
 * written JSON.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Evlavel
{
	[DataContract]
	public class PipeRequest
	{
		[DataMember(Name = "type", EmitDefaultValue = false)]
		public string Type { get; set; }
		[DataMember(Name = "args", EmitDefaultValue = false)]
		public string[] Args { get; set; }
		[DataMember(Name = "context", EmitDefaultValue = false)]
		public string Context { get; set; }
		[DataMember(Name = "script", EmitDefaultValue = false)]
		public string Script { get; set; }
		[DataMember(Name = "vars", EmitDefaultValue = false)]
		public Dictionary<string, object> Vars { get; set; }
		[DataMember(Name = "includes", EmitDefaultValue = false)]
		public List<string> Includes { get; set; }
	}

	[DataContract]
	public class PipeResponse
	{
		[DataMember(Name = "type", EmitDefaultValue = false)]
		public string Type { get; set; } = "eval-result";
		[DataMember(Name = "value", EmitDefaultValue = false)]
		public object Value { get; set; }
		[DataMember(Name = "id", EmitDefaultValue = false)]
		public string Id { get; set; }
	}

	[DataContract]
	public class RawValueInfo
	{
		[DataMember(Name = "type", EmitDefaultValue = false)]
		public string Type { get; set; }
		/// <summary>
		/// Because EmitDefaultValue is false, a magnitude of 0 is omitted from the JSON.
		/// </summary>
		[DataMember(Name = "magnitude", EmitDefaultValue = false)]
		public double Magnitude { get; set; }
		[DataMember(Name = "unit", EmitDefaultValue = false)]
		public string Unit { get; set; }
		[DataMember(Name = "path", EmitDefaultValue = false)]
		public string Path { get; set; }

		public override string ToString()
		{
			// For example, Type "number" with Magnitude 3 and Unit "m" gives "3 m"; a null or
			// unrecognised Type gives "Unknown".
			switch (Type)
			{
				case "number": return $"{Magnitude} {Unit}";
				case "xref": return $"External reference to '{Path}'";
			}
			return "Unknown";
		}
	}
}
