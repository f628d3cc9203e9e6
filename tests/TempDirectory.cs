using System;
using System.IO;

namespace PritaVel.Tests
{
    /// <summary>
    /// Runs a test in a new current directory, where the helpers write their Logs folder.
    /// </summary>
    public abstract class TempDirectory : IDisposable
    {
        private readonly string _previous = Environment.CurrentDirectory;

        protected TempDirectory()
        {
            Folder = Path.Combine(Path.GetTempPath(), "pritavel-" + Guid.NewGuid());
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
        }

        protected string Folder { get; private set; }

        protected static string LogFile(string name)
        {
            return Path.Combine(Environment.CurrentDirectory, "Logs", name);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _previous;
            Directory.Delete(Folder, true);
        }
    }
}
