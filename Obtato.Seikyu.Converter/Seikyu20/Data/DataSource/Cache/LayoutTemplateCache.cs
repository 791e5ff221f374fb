/*
 * Keeps LayoutBase objects in memory keyed by their ID behind the IKeyValueDataCache interface.
 * Clear, Remove, TryGetValue and Set all take the same lock, so they can be called from several
 * threads.
 */
using System;
using System.Collections.Generic;
using Obtato.Seikyu.Converter.Seikyu20.Model;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Cache
{
    public class LayoutTemplateCache:IKeyValueDataCache
    {
        private readonly Object _lockObject = new Object();

        private readonly Dictionary<Guid, LayoutBase> _dic = new Dictionary<Guid, LayoutBase>();

        public void Clear()
        {
            lock (_lockObject)
            {
                _dic.Clear();
            }
        }
        
        public void Remove(object obj)
        {
            lock (_lockObject)
            {
                // An object that is not a LayoutBase, or is null, is ignored rather than rejected.
                LayoutBase val = obj as LayoutBase;
                if (null != val)
                {
                    _dic.Remove(val.ID);
                }
            }
        }

        public bool TryGetValue(Guid id,out object val)
        {
            lock (_lockObject)
            {
                LayoutBase result = null;
                // On a miss, val comes back null and the method returns false.
                bool b = _dic.TryGetValue(id, out result);
                val = result;
                return b;
            }
        }

        public void Set(object obj)
        {
            lock (_lockObject)
            {
                LayoutBase val = obj as LayoutBase;
                if (null != val)
                {
                    // Indexer assignment replaces an entry with the same ID instead of throwing,
                    // as Add would.
                    _dic[val.ID] = val;
                }
            }
        }
    }
}
