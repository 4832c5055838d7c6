using System.IO;
using System.Windows.Forms;

namespace Velneto.RISr2.r2Common.Helpers
{
    public static class FolderHelper
    {
        public enum RISFolders { TemporaryDirectory }

        /// <summary>The RIS folder asked for, created when missing.</summary>
        public static string getRISDirectoryPath(RISFolders folder)
        {
            string path = Path.Combine(Path.GetTempPath(), "RISr2", folder.ToString());
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class MainHelper
    {
        /// <summary>Window handle of the RIS main window (the first open form), 0 when none is open.</summary>
        public static int GetMainWindowHandler()
        {
            return Application.OpenForms.Count > 0 ? Application.OpenForms[0].Handle.ToInt32() : 0;
        }
    }
}
