/*
 * Keeps a list of registered sub-file names and opens embedded resources from the assembly of the
 * concrete derived type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace BrilaTro.Tools.Storage
{
    public abstract class AbstractSubStorage
    {
        private List<string> files;

        protected AbstractSubStorage()
        {
            this.files = new List<string>();
        }

        public void registerFile(string subFile)
        {
            this.files.Add(subFile);
        }

        public string[] Files {
            get 
            {
                return this.files.ToArray();
            }
        }


        public Stream GetFileAsStream(string subFile)
        {
            Assembly assembly = GetType().Assembly;
            // Uses the runtime type's namespace, so for namespace A.B the sub-file Data\x.txt maps
            // to the resource A.B.Data.x.txt; a missing resource gives null.
            string fileName = GetType().Namespace + '.' + subFile.Replace('\\', '.');
            return assembly.GetManifestResourceStream(fileName);
        }
    }
}
