using System.Diagnostics;
using System.IO;

namespace tests
{
    /// <summary>Creates the test database pal_test from db/ on the project's cluster (scripts/start.sh starts it).</summary>
    public class TestDatabase
    {
        public static readonly string Root = FindRoot();

        private static readonly object once = new object();
        private static bool loaded;

        /// <summary>Loads the database once for the whole run, whichever test class asks first.</summary>
        public TestDatabase()
        {
            lock (once)
            {
                if (!loaded) Load();
                loaded = true;
            }
        }

        private static void Load()
        {
            Process load = Process.Start(new ProcessStartInfo("bash", Root + "/scripts/load_db.sh pal_test") { UseShellExecute = false });
            load.WaitForExit();
            if (load.ExitCode != 0) throw new System.Exception("load_db.sh pal_test failed");
        }

        private static string FindRoot()
        {
            string dir = Directory.GetCurrentDirectory();
            while (!File.Exists(Path.Combine(dir, "scripts", "load_db.sh")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
