// Stand-in for the Evlavel desktop app, a host program that can't be had here. It does only the
// host's part that the SDK and the plug-in call: it holds the app's named mutex, sets the bundle
// context, loads the plug-in assemblies beside it and serves AppClient's named pipe, evaluating
// scripts of a plain form (see ScriptEvaluator). It has no window and no script language of its own.
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Evlavel;
using Evlavel.Library.Bundling;

namespace EvlavelApp
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using var mutex = new Mutex(true, "Evlavel.exe", out var createdNew);
            if (!createdNew)
            {
                Console.WriteLine("Evlavel is already running");
                return;
            }
            var context = new BundleContext();
            Bundling.Context = context;
            context.LoadModules(AppContext.BaseDirectory);
            Console.WriteLine($"Evlavel stand-in started ({string.Join(" ", args)}), modules: {string.Join(", ", context.Modules.Keys)}");
            Serve(new ScriptEvaluator(context));
        }

        private static NamedPipeServerStream NewServer(string name, int instances)
            => new NamedPipeServerStream(name, PipeDirection.InOut, instances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

        /// <summary>
        /// One connection a request; the next server instance is open before a connection is
        /// handled, so a client that connects right after another one still finds the pipe.
        /// </summary>
        private static void Serve(ScriptEvaluator evaluator)
        {
            var server = NewServer(AppClient.PipeName, NamedPipeServerStream.MaxAllowedServerInstances);
            while (true)
            {
                server.WaitForConnection();
                var connected = server;
                server = NewServer(AppClient.PipeName, NamedPipeServerStream.MaxAllowedServerInstances);
                Task.Run(() => Handle(connected, evaluator));
            }
        }

        private static void Handle(NamedPipeServerStream pipe, ScriptEvaluator evaluator)
        {
            using (pipe)
            {
                try
                {
                    var request = AppClient.Deserialize<PipeRequest>(pipe);
                    switch (request?.Type)
                    {
                        case "process-args":
                            Console.WriteLine("process-args: " + string.Join(" ", request.Args ?? new string[0]));
                            break;
                        case "eval":
                            AppClient.Serialize(evaluator.Answer(request.Script, request.Vars), pipe);
                            break;
                        case "run":
                            var id = Guid.NewGuid();
                            var session = NewServer(id.ToString(), 1);
                            Task.Run(() => RunSession(session, evaluator));
                            AppClient.Serialize(new PipeResponse { Type = "run-result", Id = id.ToString() }, pipe);
                            break;
                        default:
                            Console.WriteLine($"Unknown request type '{request?.Type}'");
                            break;
                    }
                }
                catch (IOException e)
                {
                    Console.WriteLine("Pipe closed: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Answers each script on the session's own pipe until the script "exit".
        /// </summary>
        private static void RunSession(NamedPipeServerStream pipe, ScriptEvaluator evaluator)
        {
            using (pipe)
            {
                try
                {
                    pipe.WaitForConnection();
                    while (true)
                    {
                        var request = AppClient.Deserialize<PipeRequest>(pipe);
                        if (request.Script == "exit")
                        {
                            AppClient.Serialize(new PipeResponse(), pipe);
                            return;
                        }
                        AppClient.Serialize(evaluator.Answer(request.Script, null), pipe);
                    }
                }
                catch (IOException e)
                {
                    Console.WriteLine("Session closed: " + e.Message);
                }
            }
        }
    }
}
