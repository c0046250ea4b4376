/*
 * Talks to a separately running Evlavel.exe over the named pipe "Evlavel-IPC". If no process holds
 * the "Evlavel.exe" mutex, it first starts the app in the background. Each request opens a fresh
 * pipe connection and writes one length-prefixed JSON message built with
 * DataContractJsonSerializer; eval and run requests then read one reply in the same framing.
 * EnsureAppOpen runs before connecting, and the static flags openingApp and appKnownToBeOpen hold
 * off repeated launches and mutex probes for about ten seconds. StartRunSession returns a session
 * whose own pipe is named by the Guid the app sends back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Evlavel
{
	public static class AppClient
	{
		/// <summary>
		/// RawValueInfo is registered as a known type so that object-typed members, such as
		/// PipeResponse.Value and the request variables, can carry it through serialization.
		/// </summary>
		private static DataContractJsonSerializerSettings jsonSettings = new DataContractJsonSerializerSettings
		{
			KnownTypes = new[] { typeof(RawValueInfo) },
			SerializeReadOnlyTypes = true,
		};

		/// <summary>
		/// Set while a launched process is starting, and cleared when it exits or after ten
		/// seconds, so calls made in that window do not launch a second copy.
		/// </summary>
		private static bool openingApp;
		/// <summary>
		/// Caches a positive IsAppOpen result for ten seconds so that repeated calls skip the mutex
		/// probe.
		/// </summary>
		private static bool appKnownToBeOpen;

		public const string PipeName = "Evlavel-IPC";

		public static void PassArgs(string[] args)
		{
			// The launch must come before connecting; Connect then waits up to ten seconds, which
			// gives a background start time to create the pipe.
			EnsureAppOpen();
			PassArgsToExistingProcess(args);
		}

		public static void EnsureAppOpen()
		{
			if (!IsAppOpen())
			{
				// A launch is already under way, so return and let the caller's Connect timeout
				// wait for it.
				if (openingApp)
					return;

				var appFilesDir = GetAppFilesDirectory();
				var appPath = Path.Combine(appFilesDir, "Evlavel.exe");

				if (File.Exists(appPath))
				{
					openingApp = true;
					var hasExited = false;
					var proc = new Process
					{
						StartInfo =
						{
							FileName = appPath,
							Arguments = "-background",
							UseShellExecute = false,
							WorkingDirectory = appFilesDir,
						},
						EnableRaisingEvents = true,
					};
					// Exited fires only because EnableRaisingEvents is true; an early exit clears
					// openingApp so the next call can try again at once.
					proc.Exited += (s, e) =>
					{
						hasExited = true;
						openingApp = false;
					};
					proc.Start();
					// If the process is still running after ten seconds, openingApp is cleared and
					// later calls rely on the mutex check in IsAppOpen.
					Task.Delay(10000).ContinueWith((t) =>
					{
						if (!hasExited)
							openingApp = false;
					});
				}
				else
				{
					throw new InvalidOperationException("Evlavel app files not found");
				}
			}
			else if (!appKnownToBeOpen)
			{
				appKnownToBeOpen = true;
				// For example, with two calls two seconds apart, the first probes the mutex and
				// sets the flag, and the second returns from IsAppOpen without probing.
				Task.Delay(10000).ContinueWith(t => appKnownToBeOpen = false);
			}
		}

		/// <summary>
		/// The per-user location is tried before the Program Files one; a folder counts only when
		/// Evlavel.exe is inside it.
		/// </summary>
		private static string GetAppFilesDirectory()
		{
			// Appx bundle location
			var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evlavel", "appfiles");
			if (Directory.Exists(dir) && File.Exists(Path.Combine(dir, "Evlavel.exe")))
				return dir;

			// Older legacy install location
			dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Evlavel");
			if (Directory.Exists(dir) && File.Exists(Path.Combine(dir, "Evlavel.exe")))
				return dir;

			throw new InvalidOperationException("Could not find Evlavel installation");
		}

		private static bool IsAppOpen()
		{
			if (appKnownToBeOpen)
				return true;

			// Opens the named mutex without taking ownership. If it cannot be acquired within 1
			// ms, another process holds it and the app counts as open. If it is acquired, it is
			// released at once so the probe keeps no ownership.
			var mutex = new Mutex(false, "Evlavel.exe");
			try
			{
				if (!mutex.WaitOne(1))
				{
					return true;
				}
				else
				{
					mutex.ReleaseMutex();
				}
			}
			finally
			{
				mutex?.Close();
				mutex?.Dispose();
				mutex = null;
				GC.Collect();
			}

			return false;
		}

		public static void ShowApp()
		{
			PassArgs(new string[] { "-activate" });
		}

		public static void PassArgsToExistingProcess(string[] args)
		{
			using (var pipeClient = new NamedPipeClientStream(
					".",
					PipeName,
					PipeDirection.InOut,
					PipeOptions.WriteThrough))
			{
				// Waits up to ten seconds for the server, and a TimeoutException propagates if no
				// server accepts in time; no reply is read for process-args.
				pipeClient.Connect(10000);
				var request = new PipeRequest
				{
					Type = "process-args",
					Args = args,
				};
				Serialize(request, pipeClient);
			}
		}

		public static object Evaluate(object context, string script, Dictionary<string, object> variables, List<string> includes)
		{
			return EvaluateRawValue(context, script, variables, includes);
		}

		public static object EvaluateRawValue(object context, string script, Dictionary<string, object> variables, List<string> includes)
		{
			var sw = new Stopwatch();
			sw.Start();
			EnsureAppOpen();

			using (var pipeClient = new NamedPipeClientStream(
					".",
					PipeName,
					PipeDirection.InOut,
					PipeOptions.WriteThrough))
			{
				// The timeout here is one second, shorter than the ten seconds used when passing
				// args; a TimeoutException propagates if no server accepts in time.
				pipeClient.Connect(1000);
				var request = new PipeRequest
				{
					Type = "eval",
					Context = "",
					Script = script,
					Vars = variables,
					Includes = includes,
				};
				Serialize(request, pipeClient);

				var response = Deserialize<PipeResponse>(pipeClient);
				sw.Stop();

				// Any reply other than eval-result, including a null from the failed cast in
				// Deserialize, ends in InvalidOperationException.
				if (response?.Type == "eval-result")
				{
					return response.Value;
				}
				throw new InvalidOperationException();
			}
		}

		public static AppClientRunSession StartRunSession()
		{
			EnsureAppOpen();

			using (var pipeClient = new NamedPipeClientStream(
					".",
					PipeName,
					PipeDirection.InOut,
					PipeOptions.WriteThrough))
			{
				pipeClient.Connect(1000);
				var request = new PipeRequest
				{
					Type = "run",
				};
				Serialize(request, pipeClient);
				var response = Deserialize<PipeResponse>(pipeClient);
				Guid id;
				// The reply must be run-result with an Id that parses as a Guid; otherwise the
				// pipe is disposed and InvalidOperationException is thrown below.
				if (response?.Type == "run-result" && Guid.TryParse(response.Id, out id))
				{
					var session = new AppClientRunSession(id);
					// The loop runs in the background; Close must be called to end it and send
					// exit to the app. If it fails, the session's pending and later scripts fail too.
					Task.Run(session.RunLoop).ContinueWith(t => session.Fail(t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
					return session;
				}
			}
			throw new InvalidOperationException();
		}

		public static string Serialize<T>(T value)
		{
			using (var ms = new MemoryStream())
			{
				var jsonSer = new DataContractJsonSerializer(typeof(T), jsonSettings);
				jsonSer.WriteObject(ms, value);
				// Rewinds so the StreamReader reads the JSON just written from its start.
				ms.Position = 0;
				return new StreamReader(ms).ReadToEnd();
			}
		}

		public static void Serialize<T>(T value, PipeStream stream)
		{
			var json = Serialize(value);
			WriteToPipe(stream, json);
		}

		/// <summary>
		/// Writes the frame as a 4-byte little-endian unsigned length of the UTF-8 bytes, followed
		/// by those bytes; for example, "{}" is written as 02 00 00 00 and then two bytes. The
		/// BinaryWriter is not disposed, so the pipe stays open for the reply.
		/// </summary>
		public static void WriteToPipe(Stream stream, string json)
		{
			var bw = new BinaryWriter(stream, Encoding.UTF8);
			var buf = Encoding.UTF8.GetBytes(json);
			bw.Write((UInt32)buf.Length);
			bw.Write(buf);
			bw.Flush();
		}

		public static T Deserialize<T>(string json)
			where T : class
		{
			using (var ms = new MemoryStream())
			{
				var sw = new StreamWriter(ms);
				sw.Write(json);
				sw.Flush();
				ms.Position = 0;
				var dcjs = new DataContractJsonSerializer(typeof(T), jsonSettings);
				return dcjs.ReadObject(ms) as T;
			}
		}

		public static T Deserialize<T>(PipeStream stream)
			where T : class
		{
			// ReadFromPipe consumes exactly one framed message, so any further messages on the
			// same connection stay unread for later calls.
			var json = ReadFromPipe(stream);
			using (var ms = new MemoryStream())
			{
				var sw = new StreamWriter(ms);
				sw.Write(json);
				sw.Flush();
				ms.Position = 0;
				var dcjs = new DataContractJsonSerializer(typeof(T), jsonSettings);
				return dcjs.ReadObject(ms) as T;
			}
		}

		public static string ReadFromPipe(Stream pipeServer)
		{
			var br = new BinaryReader(pipeServer, Encoding.UTF8);
			var length = (int)br.ReadUInt32();
			var bytes = new List<byte>();
			// ReadBytes can return fewer bytes than requested, so the loop keeps reading until
			// length bytes are collected. An empty read means the stream ended mid-message and
			// raises EndOfStreamException. A length of zero yields an empty string.
			while (bytes.Count < length)
			{
				var morebytes = br.ReadBytes(length - bytes.Count);
				if (morebytes.Length == 0)
					throw new EndOfStreamException();
				bytes.AddRange(morebytes);
			}
			return Encoding.UTF8.GetString(bytes.ToArray());
		}
	}
}
