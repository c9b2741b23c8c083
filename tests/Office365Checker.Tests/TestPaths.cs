using System;
using System.IO;

namespace Office365Checker.Tests
{
    static class TestPaths
    {
        /// <summary>A file of src/, found from the test's output folder upwards.</summary>
        public static string Src(string file)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "src", "Office365Checker.csproj"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "src", file);
        }
    }
}
