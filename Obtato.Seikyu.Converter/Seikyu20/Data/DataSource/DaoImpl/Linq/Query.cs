/*
 * A queryable whose expression tree grows as LINQ operators are applied, and which hands the tree
 * to its provider only when enumerated; nothing is read when it is constructed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Linq
{
    /// <summary>
    /// DAO が返すクエリ。実行はクエリプロバイダに任せます。
    /// </summary>
    /// <typeparam name="T">要素の型</typeparam>
    public class Query<T> : IOrderedQueryable<T>
    {
        public Query(IQueryProvider provider)
        {
            Provider = provider;
            // The root is a constant holding this query; QueryProviderBase's RootReplacer finds it
            // and swaps in the loaded source.
            Expression = Expression.Constant(this);
        }

        public Query(IQueryProvider provider, Expression expression)
        {
            Provider = provider;
            Expression = expression;
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression { get; private set; }

        public IQueryProvider Provider { get; private set; }

        public IEnumerator<T> GetEnumerator()
        {
            // Execute receives the whole expression; QueryProviderBase returns a filled List for
            // sequence types, so this cast to IEnumerable<T> holds.
            return ((IEnumerable<T>)Provider.Execute(Expression)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
