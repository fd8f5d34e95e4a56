/*
 * Hands out one shared Storage per device ID, creating it on the first request and caching it in a
 * static list for later calls.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Galrovo.ParaStorage
{
    public class StorageFactory
    {
        static List<Storage> storages = new List<Storage>(  );

        public static Storage getStorage(int devID)
        {
            // Linear search by ID; a new Storage is created and added only when no cached entry
            // matches.
            foreach(Storage storage in storages)
            {
                if(storage._devID == devID)
                {
                    return storage;
                }
            }

            Storage newSt = new Storage(devID);

            storages.Add(newSt);

            return newSt;
        }
    }
}
