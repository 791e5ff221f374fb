/*
 * Gives DAOs a LINQ surface over data that is read in full and then filtered in memory. A Query<T>
 * only carries its provider and an expression tree. LINQ operators wrap it in further Query
 * objects through CreateQuery, and nothing runs until enumeration calls Execute. Execute swaps
 * every provider-backed query constant in the tree for an in-memory list, then compiles and
 * invokes the tree, so each enumeration loads the source data again. Failures are shown once
 * through Message and rethrown as DataAccessException.
 */
namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.DaoImpl.Linq
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    /// <summary>
    /// Dao の GetQuery が返すクエリです。実行はクエリプロバイダが行います。
    /// </summary>
    public class Query<T> : IOrderedQueryable<T>
    {
        /// <summary>
        /// Both fields are fixed at construction, so a Query never changes; applying an operator
        /// yields a new instance instead.
        /// </summary>
        private readonly IQueryProvider _provider;
        private readonly Expression _expression;

        public Query(IQueryProvider provider)
        {
            if (provider == null) throw new ArgumentNullException("provider");
            _provider = provider;
            // A root query is a constant holding itself; SourceReplacer recognises exactly this
            // kind of constant and replaces it with the loaded data.
            _expression = Expression.Constant(this);
        }

        /// <summary>
        /// Used by CreateQuery when an operator such as Where is applied; expression is then the
        /// operator call, whose innermost argument is the root constant.
        /// </summary>
        public Query(IQueryProvider provider, Expression expression)
        {
            if (provider == null) throw new ArgumentNullException("provider");
            if (expression == null) throw new ArgumentNullException("expression");
            _provider = provider;
            _expression = expression;
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression
        {
            get { return _expression; }
        }

        public IQueryProvider Provider
        {
            get { return _provider; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Each enumeration runs the whole expression again, including a fresh Load, so
            // enumerating the same query twice reads the data twice.
            return _provider.Execute<IEnumerable<T>>(_expression).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// クエリプロバイダの基底クラスです。元のデータを読み込み、クエリはメモリ上で実行します。
    /// 式の中にある他のプロバイダのクエリ(結合の相手など)も、そのプロバイダで読み込んでから使います。
    /// </summary>
    public abstract class QueryProviderBase<T> : IQueryProvider
    {
        /// <summary>データアクセス例外でメッセージを表示しない場合は true。</summary>
        public bool SupressError { get; set; }

        /// <summary>エラーメッセージ</summary>
        [Unity.Dependency]
        public Core.IDataAccessErrorMessage Message { get; set; }

        /// <summary>
        /// 元のデータをすべて読み込みます。
        /// </summary>
        protected abstract IEnumerable<T> Load();

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new Query<TElement>(this, expression);
        }

        public IQueryable CreateQuery(Expression expression)
        {
            var elementType = GetElementType(expression.Type);
            // The element type is read from the expression's type, e.g. IQueryable<Customer> gives
            // Customer, and Query<Customer> is then built through its (provider, expression)
            // constructor.
            return (IQueryable)Activator.CreateInstance(typeof(Query<>).MakeGenericType(elementType), this, expression);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            try
            {
                // After this step the tree only refers to EnumerableQuery sources, so compiling
                // and invoking the parameterless lambda runs the LINQ operators as LINQ to
                // Objects.
                var body = new SourceReplacer(this).Visit(expression);
                return Expression.Lambda<Func<TResult>>(body).Compile()();
            }
            catch (DataAccessException)
            {
                // Raised by the provider of another query in this expression, which has already
                // handled it.
                throw;
            }
            catch (Exception ex)
            {
                // Message is set by property injection; an instance not built by the container has
                // it null, and then only the wrap-and-throw happens.
                if (!SupressError && Message != null)
                {
                    Message.Show();
                }
                throw new DataAccessException(ex.Message, ex);
            }
        }

        public object Execute(Expression expression)
        {
            // The Convert node boxes value-typed results such as Count(), because Func<object>
            // needs a body of type object.
            return Execute<object>(Expression.Convert(expression, typeof(object)));
        }

        private static Type GetElementType(Type sequenceType)
        {
            // When the type is IEnumerable<X> itself, its argument X is used; otherwise the first
            // IEnumerable<> interface found is used, and First throws if there is none.
            var enumerable = sequenceType.IsGenericType && sequenceType.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? sequenceType
                : sequenceType.GetInterfaces().First(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable.GetGenericArguments()[0];
        }

        /// <summary>
        /// 式の中のクエリ(Query)を、読み込んだデータのメモリ上のクエリに置き換えます。
        /// </summary>
        private class SourceReplacer : ExpressionVisitor
        {
            private readonly QueryProviderBase<T> _owner;

            public SourceReplacer(QueryProviderBase<T> owner)
            {
                _owner = owner;
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                var query = node.Value as IQueryable;
                // Constants that are not queries, and EnumerableQuery sources already in memory,
                // are left as they are.
                if (query == null || query is EnumerableQuery)
                {
                    return base.VisitConstant(node);
                }

                // A List of the exact element type is needed so that AsQueryable yields
                // IQueryable<ElementType> rather than IQueryable<object>.
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(query.ElementType));
                // Queries of this provider are served by Load(); a query of another provider is
                // enumerated, which runs that provider's own Execute and error handling.
                var source = ReferenceEquals(query.Provider, _owner) ? (IEnumerable)_owner.Load() : query;
                foreach (var item in source)
                {
                    list.Add(item);
                }
                // Typing the constant as IQueryable<ElementType> keeps it a valid argument for the
                // Queryable method call that the visitor rebuilds around it.
                return Expression.Constant(list.AsQueryable(), typeof(IQueryable<>).MakeGenericType(query.ElementType));
            }
        }
    }
}
