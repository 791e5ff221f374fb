/*
 * Keeps LayoutBase objects keyed by their ID in a dictionary. Every read and write is taken under
 * one lock, so concurrent callers never touch the dictionary at the same time.
 */
using System;
using System.Collections.Generic;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.DataSource.Cache
{
    /// <summary>
    /// レイアウトテンプレートのキャッシュ
    /// </summary>
    public class LayoutTemplateCache : IKeyValueDataCache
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
                LayoutBase val = obj as LayoutBase;
                // Null, and objects that are not LayoutBase, are ignored without an exception.
                if (null != val)
                {
                    _dic.Remove(val.ID);
                }
            }
        }

        public bool TryGetValue(Guid id, out object val)
        {
            lock (_lockObject)
            {
                LayoutBase result = null;
                // On a miss, val is set to null and false is returned.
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
                    // Indexer assignment replaces an entry with the same ID, where Add would
                    // throw, so setting an updated layout overwrites the old one.
                    _dic[val.ID] = val;
                }
            }
        }
    }
}
