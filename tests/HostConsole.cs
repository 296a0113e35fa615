using System;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

// The tests answer the host's command line and share the one open drawing and the local data folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galbenix.Tests
{
    internal static class HostConsole
    {
        /// <summary>
        /// Runs action with answers as the user's input on the host's command line and gives back
        /// what it wrote there.
        /// </summary>
        public static string Answer(string answers, Action action)
        {
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader(answers));
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            return output.ToString();
        }

        /// <summary>
        /// Puts a new object into the open drawing, as the add-in does when it draws a part.
        /// </summary>
        public static string AddObject()
        {
            return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.AddObject(new DBObject()).Handle.ToString();
        }
    }
}
