using System;
using System.IO;
using GroundSchool.Example;

namespace GroundSchool.Core.Tests
{
    /// <summary>Starts the library as the example program does, on a fresh folder for each test.</summary>
    public static class TestHost
    {
        /// <summary>Mono's CurrentUser registry store for the tests.</summary>
        public static readonly string UserRegistry = NewFolder();

        static TestHost()
        {
            // Mono keeps the registry in files: the tests keep theirs apart from the user's. LocalMachine follows
            // MONO_REGISTRY_PATH; CurrentUser lies under the home folder, which Mono reads once, so its store is set here.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewFolder());
            typeof(Microsoft.Win32.RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler")
                .GetField("user_store", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, UserRegistry);
        }

        public static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "groundschool-tests", Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>Registers the caller's services on a new folder, connects the databases and loads the default session; returns the base folder.</summary>
        public static string Start()
        {
            var folder = NewFolder();
            Caller.Register(folder);
            Caller.Start();
            return folder;
        }

        /// <summary>Runs SQL on the connected main database, as a data update would change it.</summary>
        public static void MainSql(string sql, params object[] args) => DSDatabase.Context.Default.ExecuteNonQuery(sql, args);
    }
}

namespace GroundSchool.Core.Tests
{
    /// <summary>
    /// A test that starts on its own fresh folder. The start runs in the constructor: Mono runs a class's static
    /// initialisers when a method that reads its fields is compiled, so the registrations must come before the test method.
    /// </summary>
    public abstract class StartedTest
    {
        protected readonly string Folder = TestHost.Start();
    }
}
