using System.Collections.Generic;
using EvnoTec.ZaldeLix.DatabaseServices;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary>
    /// The property values of one extracted object, and the path of ids that leads to it: the top-level object
    /// first, then the objects inside the blocks it inserts.
    /// </summary>
    public class MidaVexExtractedData
    {
        public MidaVexExtractedData(Dictionary<string, object> nameValuePairs, List<ObjectId> idPath)
        {
            NameValuePairs = nameValuePairs;
            IdPath = new List<ObjectId>(idPath);
        }

        /// <summary>
        /// The data of an object found inside a block, seen from the insert path outside it. The nested path
        /// starts with the block's own record, which the insert at the end of outerPath stands for, so it is
        /// left out: an entity of a block inserted in model space gets the path "insert, entity".
        /// </summary>
        public MidaVexExtractedData(MidaVexExtractedData nested, List<ObjectId> outerPath)
        {
            NameValuePairs = nested.NameValuePairs;
            IdPath = new List<ObjectId>(outerPath);
            for (int i = 1; i < nested.IdPath.Count; i++)
                IdPath.Add(nested.IdPath[i]);
        }

        public Dictionary<string, object> NameValuePairs { get; }

        public List<ObjectId> IdPath { get; }
    }
}
