/*
 * Shared execution logic for the DAO query providers. CreateQuery wraps each new expression in a
 * Query<T> that points back to this provider. Execute gets the subclass's source, replaces the
 * query root with the source's expression, and lets the source's own provider run it. Sequence
 * results are copied into a List before returning. Any failure other than DataAccessException may
 * show the error message and is rethrown as DataAccessException.
 */
using System;
using System.Collections;
using System.Linq;
using System.Linq.Expressions;
using Unity;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Linq
{
    /// <summary>
    /// クエリプロバイダの基底クラス。
    /// クエリの式の根 (Query&lt;T&gt;) を、データを読み込んだ IQueryable&lt;T&gt; に置き換えて実行します。
    /// 実行時の例外は DataAccessException にして投げ、SupressError でなければメッセージを表示します。
    /// </summary>
    /// <typeparam name="T">要素の型</typeparam>
    public abstract class QueryProviderBase<T> : IQueryProvider
    {
        /// <summary>
        /// エラー発生時にメッセージを表示しない場合 true
        /// </summary>
        public bool SupressError { get; set; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        [Dependency]
        public IDataAccessErrorMessage Message { get; set; }

        /// <summary>
        /// 読み込むデータを取得します。
        /// </summary>
        protected abstract IQueryable<T> GetSource();

        public IQueryable CreateQuery(Expression expression)
        {
            var elementType = GetElementType(expression.Type);
            // Used by the non-generic LINQ path; the element type comes from the expression type,
            // so IQueryable<Customer> gives a Query<Customer>.
            return (IQueryable)Activator.CreateInstance(typeof(Query<>).MakeGenericType(elementType), this, expression);
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new Query<TElement>(this, expression);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            // A scalar such as a Count() result comes back boxed and is unboxed here; for
            // sequences the List is cast to TResult.
            return (TResult)Execute(expression);
        }

        public object Execute(Expression expression)
        {
            try
            {
                // GetSource runs on every execution, so each enumeration reads the data again.
                var source = GetSource();
                var replaced = new RootReplacer(this, source).Visit(expression);
                if (IsSequence(expression.Type))
                {
                    // 結果をここで読み込むので、接続を閉じた後でも列挙できる
                    var query = source.Provider.CreateQuery(replaced);
                    var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(query.ElementType));
                    foreach (var item in query)
                    {
                        list.Add(item);
                    }
                    return list;
                }
                // Scalar operators such as First or Count run directly on the source's provider.
                return source.Provider.Execute(replaced);
            }
            catch (DataAccessException)
            {
                // Rethrown unchanged so an existing DataAccessException is not wrapped a second
                // time.
                throw;
            }
            catch (Exception ex)
            {
                // The message is shown only when errors are not suppressed and a message service
                // was injected; the exception is thrown in every case.
                if (!SupressError && Message != null)
                {
                    Message.Show();
                }
                throw new DataAccessException(ex.Message, ex);
            }
        }

        private static bool IsSequence(Type type)
        {
            // string is excluded because it implements IEnumerable<char> but is returned as a
            // single value.
            return type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type) && GetElementType(type) != null;
        }

        private static Type GetElementType(Type type)
        {
            // List<Product> is not IEnumerable<> itself, so its interfaces are searched and
            // IEnumerable<Product> yields Product; a non-generic type such as int yields null.
            var enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>));
            return enumerable == null ? null : enumerable.GetGenericArguments()[0];
        }

        /// <summary>
        /// 式の中のこのプロバイダのクエリを、読み込んだデータに置き換えます。
        /// </summary>
        private class RootReplacer : ExpressionVisitor
        {
            private readonly IQueryProvider _provider;
            private readonly IQueryable<T> _source;

            public RootReplacer(IQueryProvider provider, IQueryable<T> source)
            {
                _provider = provider;
                _source = source;
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                var query = node.Value as Query<T>;
                // Only Query<T> roots created by this same provider are replaced; constants
                // belonging to other providers are left as they are.
                if (query != null && query.Provider == _provider)
                {
                    return _source.Expression;
                }
                return base.VisitConstant(node);
            }
        }
    }
}
