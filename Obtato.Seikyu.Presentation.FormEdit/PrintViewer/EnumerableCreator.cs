/*
 * Wraps a factory delegate as an IEnumerable<T>. Each enumeration, generic or non-generic, calls
 * the stored delegate again, so each foreach gets a fresh enumerator only if the delegate builds a
 * new one.
 */
using System.Collections;
using System.Collections.Generic;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer
{
    internal class EnumerableCreator<T> : IEnumerable<T>
    {
        private readonly System.Func<System.Collections.Generic.IEnumerator<T>> _func;

        public EnumerableCreator(System.Func<IEnumerator<T>> func)
        {
            _func = func;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _func();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
