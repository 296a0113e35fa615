using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Galbenix.ACADUtils
{
    public static class HelpManager
    {
        /// <summary>
        /// Opens the help page shipped beside the plug-in's assembly with the system's viewer.
        /// </summary>
        public static void OpenHelp()
        {
            Process.Start(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "GalbenixHelp.html"));
        }
    }
}
