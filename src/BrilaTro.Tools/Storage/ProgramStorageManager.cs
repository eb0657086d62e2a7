/*
 * Hands out one ProgramStorage per name, so every caller asking for the same name shares its sub
 * storages.
 */
using System.Collections.Generic;

namespace BrilaTro.Tools.Storage
{
    public class ProgramStorageManager
    {
        static ProgramStorageManager defaultInstance;

        Dictionary<string,ProgramStorage> storages;

        public ProgramStorageManager()
        {
            this.storages = new Dictionary<string,ProgramStorage>();
        }

        /// <summary>
        /// Lazily creates the shared instance on first access; there is no locking around the
        /// check.
        /// </summary>
        public static ProgramStorageManager Default
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new ProgramStorageManager();
                }
                return defaultInstance;
            }
        }

        /// <summary>
        /// The first request for a name creates and stores a new storage, and later requests return
        /// that same object. Names use the dictionary's default comparer, so "App" and "app" are
        /// separate storages, and a null name throws.
        /// </summary>
        public ProgramStorage GetStorage(string name)
        {
            if (storages.ContainsKey(name))
            {
                return storages[name];
            }
            else 
            {
                ProgramStorage newStorage = new ProgramStorage(name);
                storages.Add(name,newStorage);
                return newStorage;
            }
        }
    }
}
