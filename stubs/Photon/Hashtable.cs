// Stand-in for Photon PUN's ExitGames.Client.Photon.Hashtable: a Dictionary<object, object> whose indexer gives null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set
            {
                base[key] = value;
            }
        }

        public void Merge(Hashtable other)
        {
            if (other == null)
            {
                return;
            }
            foreach (var pair in other)
            {
                base[pair.Key] = pair.Value;
            }
        }
    }
}
