/*
 * Keeps LayoutBase objects keyed by their ID in a dictionary guarded by one lock, so concurrent
 * callers can add, replace, look up, remove and clear entries. Set and Remove take plain objects
 * and silently ignore anything that is not a LayoutBase, and TryGetValue hands back the stored
 * instance typed as object.
 */
namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Cache
{
    using System;
    using System.Collections.Generic;
    using Obtato.Seikyu.Converter.Seikyu18.Model;

    /// <summary>
    ///   LayoutTemplate を格納するキャッシュです。
    /// </summary>
    public class LayoutTemplateCache : IKeyValueDataCache
    {
        private readonly object _lockObject = new object();
        /// <summary>
        /// Entries are keyed by LayoutBase.ID, so setting a model whose ID is already present
        /// replaces the earlier instance instead of adding a second one.
        /// </summary>
        private readonly Dictionary<Guid, LayoutBase> _dic = new Dictionary<Guid, LayoutBase>();

        public void Clear()
        {
            lock (_lockObject) {
                _dic.Clear();
            }
        }

        public void Remove(object obj)
        {
            lock (_lockObject) {
                var model = obj as LayoutBase;
                if (model != null) {
                    _dic.Remove(model.ID);
                }
            }
        }

        public bool TryGetValue(Guid id, out object val)
        {
            lock (_lockObject) {
                LayoutBase buf = null;
                var b = _dic.TryGetValue(id, out buf);
                val = buf;
                return b;
            }
        }

        public void Set(object obj)
        {
            lock (_lockObject) {
                var model = obj as LayoutBase;
                if (model != null) {
                    _dic[model.ID] = model;
                }
            }
        }
    }
}
