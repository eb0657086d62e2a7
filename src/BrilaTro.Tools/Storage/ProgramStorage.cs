/*
 * Collects named sub storages and a folder under the common application data directory named after
 * the storage. DumpSubStorages copies the sub storages' files into that folder, Find searches both
 * sources with one regular expression, and GetPath builds paths inside the folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace BrilaTro.Tools.Storage
{
    public class ProgramStorage
    {
        List<AbstractSubStorage> subStorages;

        public ProgramStorage(string name)
        {
            this.Name = name;
            this.subStorages = new List<AbstractSubStorage>();
        }

        /// <summary>
        /// Files from all sub storages, in the order they were added; names are not merged, so
        /// duplicates stay.
        /// </summary>
        public string[] Files
        {
            get
            {
                List<string> files = new List<string>();
                foreach (AbstractSubStorage subStorage in this.subStorages)
                {
                    files.AddRange(subStorage.Files);
                }
                return files.ToArray();
            }
        }

        public string Name {
            get;
            private set;
        }

        /// <summary>
        /// Each read calls CheckStorageDir, which can create the folder on disk; it is null only
        /// when the folder could not be shown to exist.
        /// </summary>
        public string StorageDir
        {
            get
            {
                DirectoryInfo info = this.CheckStorageDir();
                if (info == null)
                {
                    return null;
                }
                return info.FullName;
            }
        }


        public void AddSubStorage(AbstractSubStorage subStorage)
        {
            this.subStorages.Add(subStorage);
        }

        /// <summary>
        /// Copies every sub storage file into StorageDir under its relative name. An existing file
        /// is left alone unless force is true, but its source stream is still opened and closed.
        /// </summary>
        public void DumpSubStorages(bool force = false)
        {
            foreach (AbstractSubStorage subStorage in this.subStorages)
            { 
                string[] files = subStorage.Files;
                foreach (string file in files) 
                {
                    using (Stream fileStream = subStorage.GetFileAsStream(file))
                    {
                        // Path.Combine throws if StorageDir is null.
                        string outFilename = Path.Combine(this.StorageDir, file);
                        FileInfo outFileData = new FileInfo(outFilename);
                        if(!outFileData.Exists || force)
                        {
                            // The file name may contain subfolders, so the folder is created
                            // before the file.
                            Directory.CreateDirectory(outFileData.DirectoryName);
                            using (Stream outFile = File.Create(outFilename))
                            {
                                CopyStream(fileStream, outFile);
                            }
                        }
                    }
                }
            }
        }

        public string[] Find(string pattern)
        {
            // The same pattern is applied to sub storage names and to relative paths on disk. An
            // invalid pattern throws ArgumentException here.
            Regex myRegex = new Regex(pattern);
            string[] subStorageFiles = (from s in Files where myRegex.IsMatch(s) select s).ToArray();

            Regex regEx = new Regex(pattern,RegexOptions.Compiled);
            var allSystemFiles = (
                from f in new DirectoryInfo(this.StorageDir).EnumerateFiles("*.*",SearchOption.AllDirectories)
                select f.FullName.Replace(this.StorageDir + "\\","")
             );
            string[] systemFilesMatching = (from s in allSystemFiles where regEx.IsMatch(s)
             select s).ToArray();

           
            var files = new List<string>();
            files.AddRange(subStorageFiles);
            files.AddRange(systemFilesMatching);

            // Distinct drops a file found in both places; the sub storage entry comes first.
            return files.Distinct().ToArray();
        }

        public string GetPath(params string[] parts)
        {
            // Joins the parts with backslashes, so GetPath("cfg", "a.xml") gives StorageDir +
            // "\cfg\a.xml".
            string relPath = string.Join("\\",parts);
            
            string path = Path.Combine(this.StorageDir,relPath);
            return path;
        }

        /// <summary>
        /// Returns the folder &lt;CommonApplicationData&gt;\&lt;Name&gt;, creating it if needed;
        /// returns null only if the new folder does not report as existing.
        /// </summary>
        protected DirectoryInfo CheckStorageDir()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string storagePath = Path.Combine(appData, this.Name);
            var dir = new DirectoryInfo(storagePath); 
            if(dir.Exists)
            {
                return dir;
            }
            dir = Directory.CreateDirectory(storagePath);
            if (dir.Exists)
            {
                return dir;
            }
            return null;
        }

        private void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[8 * 1024];
            int len;
            // Read returns 0 only at the end of the stream; between 1 and 8192 bytes are copied on
            // each pass.
            while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, len);
            }
        }
    }
}
