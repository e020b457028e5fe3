using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Tests{
    // Starts the semantic service stand-in on a free loopback port and points UMKB_BASE_URL at it.
    public sealed class SemanticServiceFixture : IDisposable{
        private readonly HttpListener listener;

        public SemanticServiceFixture(){
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener = SemanticService.Program.Start($"http://127.0.0.1:{port}/", Path.Combine(AppContext.BaseDirectory, "graphs"));
            Environment.SetEnvironmentVariable("UMKB_BASE_URL", $"http://127.0.0.1:{port}");
        }

        public void Dispose() => listener.Close();
    }

    public class MeasurementsTests : IClassFixture<SemanticServiceFixture>{
        const uint Km = 120000001, M = 120000002, Cm = 120000003, Mm = 120000004, Kg = 120000011, G = 120000012, T = 120000013;

        static readonly Func<double, uint, uint, string, double?>[] Converts = {
            UMKBUtils.Measurements.Convert, UMKBUtils.Units.Convert, Utils.Measurements.Convert
        };

        public MeasurementsTests(SemanticServiceFixture service){}

        [Theory]
        [InlineData(5d, Km, M, 5000d)]        // direct edge, route 1
        [InlineData(5000d, M, Km, 5d)]        // the same edge the other way
        [InlineData(5000d, Mm, M, 5d)]        // direct edge, route 2
        [InlineData(5d, M, Mm, 5000d)]        // route 2 the other way
        [InlineData(2d, Km, Cm, 200000d)]     // through metres, both edges forward
        [InlineData(50d, Cm, Mm, 500d)]       // through metres, both edges the other way
        [InlineData(5000000d, G, T, 5d)]      // through kilograms, route 2 then route 1 back
        public void ConvertsAlongTheGraph(double value, uint from, uint to, double expected){
            foreach(var convert in Converts)
                Assert.Equal(expected, convert(value, from, to, "units"));
        }

        [Fact]
        public void GivesNullWhenNoPathJoinsTheUnits(){
            foreach(var convert in Converts)
                Assert.Null(convert(5, Km, Kg, "units"));
        }

        [Fact]
        public void KeepsTheFirstPathThatConvertsAndSkipsUnhandledEdges(){
            foreach(var convert in Converts){
                // 1 = 10 of 130000003 = 20 of 130000002; the later path through 130000004 starts with value_b 2
                Assert.Equal(100d, convert(5, 130000001, 130000002, "chains"));
                // the only path ends with value_b 3, so the value in 130000007 is no answer
                Assert.Null(convert(5, 130000005, 130000006, "chains"));
            }
        }
    }
}
