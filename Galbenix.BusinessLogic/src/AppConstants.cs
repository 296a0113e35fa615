using System;
using System.IO;
using System.Reflection;
using Welvidor.ACADUtils;

namespace Galbenix.BusinessLogic
{
    public static class AppConstants
    {
        /// <summary>
        /// Set by CANCELCMD while a command builds its window; the command clears it.
        /// </summary>
        public static bool canceled = false;

        /// <summary>
        /// The dimensioning service that the browser posts the circuit to and the result comes from.
        /// </summary>
        public const string DimensioningServiceUrl = "http://dimensioning.example/magicad.php";

        private static readonly Random random = new Random();

        public static string GetApplicationNameVersion()
        {
            return "Galbenix MagiCAD plugin " + GetPluginVersionID();
        }

        public static string GetPluginVersionID()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static string GetRandomSessionNumber()
        {
            lock (random)
            {
                return random.Next(100000000, int.MaxValue).ToString();
            }
        }

        /// <summary>
        /// The plug-in's folder under the user's local application data, made when missing.
        /// </summary>
        public static string GetApplicationLocalDataFilePath(string fileName)
        {
            return Path.Combine(GetApplicationLocalDataFolder(), fileName);
        }

        /// <summary>
        /// Empties the local data folder of the files earlier sessions left; a file still in use is
        /// left for a later start.
        /// </summary>
        public static void RemoveOldFiles()
        {
            foreach (string file in Directory.GetFiles(GetApplicationLocalDataFolder()))
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
            }
        }

        public static string GetCUIXFilePath()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "GalbenixMagi.cuix");
        }

        /// <summary>
        /// Throws when the add-in is not loaded (MagiComUtils cannot be made) or has no project open.
        /// </summary>
        public static bool IsMagiCADLoaded()
        {
            if (!MagiComUtils.GetMagiComUtilsInstance().IsMagiCADLoaded(0))
            {
                throw new Welvidor.Utils.ApplicationException("MagiCAD project is not loaded.");
            }
            return true;
        }

        private static string GetApplicationLocalDataFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GalbenixMagi")).FullName;
        }
    }
}
