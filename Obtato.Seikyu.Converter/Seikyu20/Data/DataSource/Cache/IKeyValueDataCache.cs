/*
 * Declares a cache of objects looked up by Guid, plus a DummyCache that stores nothing.
 */
using System;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Cache
{
    /// <summary>
    /// ID をキーにモデルを保持するキャッシュ
    /// </summary>
    public interface IKeyValueDataCache
    {
        void Clear();

        void Remove(object obj);

        bool TryGetValue(Guid id, out object val);

        void Set(object obj);
    }

    /// <summary>
    /// 何も保持しないキャッシュ (既定)
    /// </summary>
    public class DummyCache : IKeyValueDataCache
    {
        public void Clear()
        {
        }

        public void Remove(object obj)
        {
        }

        public bool TryGetValue(Guid id, out object val)
        {
            // DummyCache always reports a miss with a null value, and Set and Remove discard their
            // input, so callers never get a cached object.
            val = null;
            return false;
        }

        public void Set(object obj)
        {
        }
    }
}
