/*
 * Starts a Python stub server that serves a CSV file, runs the built program against it through
 * the ELSPOT_API variable, and checks the lines it writes to output.csv.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ElspotPrices.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void WritesDk1PricesNewestFirst()
        {
            Process stub = Process.Start(new ProcessStartInfo("python3", "stubs/energidataservice.py 8089 stubs/elspotprices.csv")
            {
                WorkingDirectory = Path.Combine(AppContext.BaseDirectory, "../../../.."),
                RedirectStandardOutput = true
            });
            try
            {
                // Blocks until the stub prints its first line, so the program does not start
                // before the stub is ready.
                stub.StandardOutput.ReadLine();
                // Seeding stale content shows that the program replaces output.csv.
                File.WriteAllText("output.csv", "stale\n");
                ProcessStartInfo program = new ProcessStartInfo("dotnet", "ElspotPrices.dll");
                program.Environment["ELSPOT_API"] = "http://127.0.0.1:8089";
                Process.Start(program).WaitForExit();
                Assert.Equal(new[] { "2026-12-14 00;-12.5", "2026-12-13 23;7", "2026-12-13 22;312.37", "2026-12-13 21;640.02", "2026-12-13 20;812.4" }, File.ReadAllLines("output.csv"));
            }
            finally
            {
                // Stops the stub even when the assertion fails.
                stub.Kill();
            }
        }
    }
}
