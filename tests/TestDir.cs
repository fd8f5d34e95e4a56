using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalrovoTests
{
    /// <summary>
    /// Runs a test in a new temporary working directory (the program reads and writes relative to it).
    /// </summary>
    public class TestDir : IDisposable
    {
        /// <summary>
        /// Taken before the constructor changes directory, so Dispose can go back to it.
        /// </summary>
        private readonly string myOldDir = Directory.GetCurrentDirectory();
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "galrovo-" + Guid.NewGuid().ToString("N"));

        public TestDir()
        {
            Directory.CreateDirectory(Dir);
            Directory.SetCurrentDirectory(Dir);
        }

        public void Dispose()
        {
            // Leaves the directory before deleting it, since the current directory may not delete.
            Directory.SetCurrentDirectory(myOldDir);
            try
            {
                // A directory that cannot be removed is left in the temp folder and does not fail
                // the test.
                Directory.Delete(Dir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
