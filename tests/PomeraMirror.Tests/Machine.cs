using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PomeraMirror.Tests
{
    // A machine of its own in a temp folder: drives.txt, the "X:" drive folders and a HOME
    // holding Documents, made the current directory and HOME while the test runs.
    sealed class Machine : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these hold the values from before
        /// the change. The current directory and HOME are process-wide, which is why tests run one
        /// at a time.
        /// </summary>
        private readonly string oldDirectory = Directory.GetCurrentDirectory();
        private readonly string oldHome = Environment.GetEnvironmentVariable("HOME");
        public readonly string Root = Directory.CreateTempSubdirectory("pomera").FullName;

        public Machine(params string[] disks)
        {
            File.WriteAllLines(Path.Combine(Root, "drives.txt"), disks);
            foreach (string disk in disks)
                Directory.CreateDirectory(Path.Combine(Root, disk.Remove(2)));
            // Destination expects the programs' Personal folder to be HOME/Documents.
            Directory.CreateDirectory(Path.Combine(Root, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Root);
            Directory.SetCurrentDirectory(Root);
        }

        // Today's destination folder, Documents/pomera/<yyyyMMdd>
        public string Destination => Path.Combine(Root, "Documents", "pomera", DateTime.Now.ToString("yyyyMMdd"));

        public void Write(string path, string content, DateTime? lastWrite = null)
        {
            path = Path.Combine(Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            // Set after writing, since writing sets the time to now.
            if (lastWrite != null)
                File.SetLastWriteTime(path, lastWrite.Value);
        }

        // Runs a program's private Main with its output captured. Its final Console.ReadKey()
        // throws InvalidOperationException, the input being redirected: that is the end of the run.
        public static string Run(string assembly, string type)
        {
            MethodInfo main = Assembly.Load(assembly).GetType(type).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            TextWriter stdout = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // DoNotWrapExceptions lets the InvalidOperationException through unwrapped; any
                // other exception fails the test.
                Assert.Throws<InvalidOperationException>(() => main.Invoke(null, BindingFlags.DoNotWrapExceptions, null, new object[] { new string[0] }, null));
            }
            finally
            {
                Console.SetOut(stdout);
            }
            Assert.EndsWith("End. Press any key." + Environment.NewLine, output.ToString());
            return output.ToString();
        }

        public void Dispose()
        {
            // Restored before the delete, as the current directory lies inside Root.
            Directory.SetCurrentDirectory(oldDirectory);
            Environment.SetEnvironmentVariable("HOME", oldHome);
            Directory.Delete(Root, true);
        }
    }
}
