/*
 * Checks the pipe message format. PipeRequest and PipeResponse must survive an AppClient Serialize
 * and Deserialize round trip, with numbers in Vars coming back as RawValueInfo. Messages written
 * to a stream sit behind a four-byte length prefix. The test also checks the text RawValueInfo
 * gives for a number, an external reference and a default instance.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace Evlavel.Tests.Sdk
{
    public class PipeFormatTests
    {
        [Fact]
        public void RequestsAndResponsesRoundTrip()
        {
            var request = new PipeRequest
            {
                Type = "eval",
                Script = "Steam.Tsat_P(P)",
                Vars = new Dictionary<string, object> { ["P"] = new RawValueInfo { Type = "number", Magnitude = 101.325, Unit = "kPa" } },
                Includes = new List<string> { "lib" },
            };
            var back = AppClient.Deserialize<PipeRequest>(AppClient.Serialize(request));
            Assert.Equal(("eval", "Steam.Tsat_P(P)", "lib"), (back.Type, back.Script, back.Includes[0]));
            var p = Assert.IsType<RawValueInfo>(back.Vars["P"]);
            Assert.Equal((101.325, "kPa"), (p.Magnitude, p.Unit));

            var response = AppClient.Deserialize<PipeResponse>(AppClient.Serialize(new PipeResponse { Value = new RawValueInfo { Type = "number", Magnitude = 2, Unit = "K" } }));
            // A response made without a Type comes back as "eval-result", while a type given in
            // the JSON text is kept.
            Assert.Equal("eval-result", response.Type);
            Assert.Equal("2 K", Assert.IsType<RawValueInfo>(response.Value).ToString());
            Assert.Equal("run-result", AppClient.Deserialize<PipeResponse>("{\"type\":\"run-result\",\"id\":\"x\"}").Type);
        }

        [Fact]
        public void MessagesAreFramedBehindTheirLength()
        {
            var stream = new MemoryStream();
            AppClient.WriteToPipe(stream, "{\"é\":1}");
            var bytes = stream.ToArray();
            // The prefix counts UTF-8 bytes, not characters. "é" takes two bytes, so the
            // 7-character text is 8 bytes and the stream holds 12.
            Assert.Equal(4 + Encoding.UTF8.GetByteCount("{\"é\":1}"), bytes.Length);
            // BitConverter reads the prefix in the machine's byte order.
            Assert.Equal((uint)bytes.Length - 4, System.BitConverter.ToUInt32(bytes, 0));
            stream.Position = 0;
            Assert.Equal("{\"é\":1}", AppClient.ReadFromPipe(stream));
            // A message cut short by two bytes must throw EndOfStreamException rather than return
            // part of the text.
            Assert.Throws<EndOfStreamException>(() => AppClient.ReadFromPipe(new MemoryStream(bytes, 0, bytes.Length - 2)));
        }

        [Fact]
        public void RawValueInfoShowsNumbersAndReferences()
        {
            Assert.Equal("2.5 kPa", new RawValueInfo { Type = "number", Magnitude = 2.5, Unit = "kPa" }.ToString());
            Assert.Equal("External reference to 'a/b'", new RawValueInfo { Type = "xref", Path = "a/b" }.ToString());
            Assert.Equal("Unknown", new RawValueInfo().ToString());
        }
    }
}
