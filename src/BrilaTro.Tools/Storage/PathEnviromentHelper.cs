/*
 * Appends extra folders to the PATH variable of the running process only.
 */
using System;
using System.Linq;

namespace BrilaTro.Tools.Storage
{
    public class PathEnviromentHelper
    {
        public static void AddEnvironmentPaths(string[] paths)
        {
            string pathVar = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
            // A ';' joins the old value and the new list. When PATH is unset, the result starts
            // with ';'.
            pathVar = pathVar + ";" 
            + String.Join(System.IO.Path.PathSeparator.ToString(),paths);

            Environment.SetEnvironmentVariable("PATH",pathVar);
        }
    }
}
