/*
 * Gives each test its own machine description in a temporary file named by the STUB_MACHINE
 * environment variable, with layout changes kept in a sibling ".state" file. Because that variable
 * is process-wide, test parallelization is turned off.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FnF5_2.Tests
{
    /// <summary>Points the stand-ins at a machine description written for one test.</summary>
    internal sealed class Machine : IDisposable
    {
        private readonly string file = Path.GetTempFileName();

        public Machine(string description)
        {
            File.WriteAllText(file, description);
            Environment.SetEnvironmentVariable("STUB_MACHINE", file);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("STUB_MACHINE", null);
            File.Delete(file);
            File.Delete(file + ".state");
        }

        public string State
        {
            // State is empty until a layout change writes the state file.
            get { return File.Exists(file + ".state") ? File.ReadAllText(file + ".state") : ""; }
        }
    }
}
