/*
 * Provides a LINQ provider over DAO rows. A Query<T> is the root, each operator chained on it
 * becomes a DerivedQuery that shares the same QueryProvider, and nothing is read until the result
 * is enumerated or a scalar operator runs. At that point QueryProvider.Run asks the IRowSource for
 * rows, reading only one ID when the operator directly above the root is a Where on x.ID. It
 * copies the rows into a list, swaps the root for that list, and rewrites member reads so that a
 * null read from a row fails the condition instead of throwing. LINQ to Objects then evaluates the
 * result, so every enumeration reads the source again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Obtato.Seikyu.BizLogic.Data.DataSource.DaoImpl.Linq
{
    /// <summary>
    /// DAO の行を読むクエリ。実行するときに行を読み込み、LINQ to Objects で絞り込みます。
    /// 最初の Where が「x.ID == 値」のときは、その ID の行だけを読み込みます。
    /// データベースと同じく、行の null の値のメンバーを読む条件には合いません。
    /// </summary>
    public class Query<T> : IOrderedQueryable<T>
    {
        private readonly QueryProvider<T> _provider;
        private readonly Expression _expression;

        internal Query(QueryProvider<T> provider)
        {
            _provider = provider;
            // The root's expression is a constant holding this query; IsRoot and RootReplacer look
            // for exactly this constant to find where the rows belong.
            _expression = Expression.Constant(this);
        }

        internal Query(QueryProvider<T> provider, Expression expression)
        {
            _provider = provider;
            _expression = expression;
        }

        public Type ElementType { get { return typeof(T); } }

        public Expression Expression { get { return _expression; } }

        public IQueryProvider Provider { get { return _provider; } }

        public IEnumerator<T> GetEnumerator()
        {
            // Each enumeration calls Run, which loads the rows again; the root expression is
            // query-typed, so Run returns a query over the loaded list here.
            return ((IEnumerable<T>)_provider.Run(_expression)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// 読み込み元 (すべての行と、ID ひとつの行)
    /// </summary>
    /// <typeparam name="TSource">行の型</typeparam>
    internal interface IRowSource<TSource>
    {
        /// <summary>
        /// LoadAll is the fallback: QueryProvider.Load uses it whenever no ID filter is found or
        /// LoadById returns null.
        /// </summary>
        IEnumerable<TSource> LoadAll();

        /// <summary>ID の行。ID で読めない型なら null を返し、すべての行から絞り込みます。</summary>
        IEnumerable<TSource> LoadById(Guid id);
    }

    /// <summary>
    /// 読み込み元の行にクエリを実行するプロバイダ
    /// </summary>
    /// <typeparam name="TSource">読み込み元の行の型</typeparam>
    public class QueryProvider<TSource> : IQueryProvider
    {
        private readonly IRowSource<TSource> _source;

        internal QueryProvider(IRowSource<TSource> source)
        {
            _source = source;
        }

        /// <summary>
        /// Every chained operator, whatever its element type, becomes a DerivedQuery over this same
        /// provider, so the whole chain stays one expression rooted at the original Query when it
        /// runs.
        /// </summary>
        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new DerivedQuery<TSource, TElement>(this, expression);
        }

        public IQueryable CreateQuery(Expression expression)
        {
            // The element type comes from the expression's IEnumerable<> type (for example,
            // IQueryable<string> gives string); the binding flags let Activator find the
            // constructor whether or not it is public.
            var elementType = GetElementType(expression.Type);
            return (IQueryable)Activator.CreateInstance(typeof(DerivedQuery<,>).MakeGenericType(typeof(TSource), elementType),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public,
                null, new object[] { this, expression }, null);
        }

        /// <summary>
        /// Scalar operators such as Count or First arrive here; the cast holds when TResult matches
        /// what LINQ to Objects returns for the rewritten expression.
        /// </summary>
        public TResult Execute<TResult>(Expression expression)
        {
            return (TResult)Run(expression);
        }

        public object Execute(Expression expression)
        {
            return Run(expression);
        }

        /// <summary>
        /// 行を読み込み、式の読み込み元をその行に置き換えて実行します。
        /// </summary>
        internal object Run(Expression expression)
        {
            // ToList reads the source once per run and gives the rewritten expression a fixed
            // sequence; AsQueryable makes LINQ to Objects the provider for everything that
            // follows.
            var rows = Load(expression).ToList().AsQueryable();
            // The root is replaced first so that NullToNoMatch sees the final lambdas. Any ID
            // Where stays in the expression and is applied again to the loaded rows, so narrowing
            // the read never changes the result.
            var rewritten = new NullToNoMatch().Visit(new RootReplacer(rows).Visit(expression));
            // A query-typed expression, such as a Where or Select chain, becomes a new lazy query
            // over the rows; anything else, such as Count, First or Any, is executed now and its
            // value returned.
            if (typeof(IQueryable).IsAssignableFrom(expression.Type))
            {
                return rows.Provider.CreateQuery(rewritten);
            }
            return rows.Provider.Execute(rewritten);
        }

        private IEnumerable<TSource> Load(Expression expression)
        {
            Guid id;
            // For source.Where(x => x.ID == id).OrderBy(...) the ID is found and only LoadById(id)
            // is read; a null from LoadById means the source cannot read by ID, so all rows are
            // loaded instead.
            if (TryFindIdFilter(expression, out id))
            {
                var rows = _source.LoadById(id);
                if (rows != null)
                {
                    return rows;
                }
            }
            return _source.LoadAll();
        }

        /// <summary>
        /// 読み込み元にすぐ続く Where が x.ID == 値 (値は x を使わない式) なら、その値を返します。
        /// </summary>
        private static bool TryFindIdFilter(Expression expression, out Guid id)
        {
            // Starts at the outermost call and walks down through each operator's first argument
            // until it reaches the call applied directly to the root. Only that innermost call is
            // examined, so source.OrderBy(...).Where(x => x.ID == id) is not narrowed.
            id = Guid.Empty;
            var call = expression as MethodCallExpression;
            while (call != null)
            {
                var source = call.Arguments.Count > 0 ? call.Arguments[0] : null;
                if (IsRoot(source))
                {
                    if (call.Method.DeclaringType != typeof(Queryable) || call.Method.Name != "Where" || call.Arguments.Count != 2)
                    {
                        return false;
                    }
                    // Queryable operators pass their lambdas wrapped in Quote nodes, and these
                    // must be removed before the body can be read.
                    var lambda = StripQuotes(call.Arguments[1]) as LambdaExpression;
                    if (lambda == null || lambda.Parameters.Count != 1)
                    {
                        return false;
                    }
                    var equal = lambda.Body as BinaryExpression;
                    if (equal == null || equal.NodeType != ExpressionType.Equal)
                    {
                        return false;
                    }
                    // Either side may hold the ID, so x.ID == id and id == x.ID both match; the
                    // other side is taken as the value.
                    var value = IsIdOf(equal.Left, lambda.Parameters[0]) ? equal.Right
                        : IsIdOf(equal.Right, lambda.Parameters[0]) ? equal.Left : null;
                    // A value that uses the row itself, such as x.ID == x.OtherID, changes from
                    // row to row and cannot pick out one ID.
                    if (value == null || new ParameterFinder(lambda.Parameters[0]).Find(value))
                    {
                        return false;
                    }
                    // Compiling and invoking the value reads captured variables as they are at
                    // execution time. A Guid? that is null boxes to null, and a value of another
                    // type fails the is check; both cases fall back to a full load.
                    var evaluated = Expression.Lambda(Expression.Convert(value, typeof(object))).Compile().DynamicInvoke();
                    if (!(evaluated is Guid))
                    {
                        return false;
                    }
                    id = (Guid)evaluated;
                    return true;
                }
                // An argument that is not another operator call ends the walk with no ID filter.
                call = source as MethodCallExpression;
            }
            return false;
        }

        private static bool IsRoot(Expression expression)
        {
            var constant = expression as ConstantExpression;
            // Any constant holding a Query<TSource> counts as the root.
            return constant != null && constant.Value is Query<TSource>;
        }

        private static bool IsIdOf(Expression expression, ParameterExpression parameter)
        {
            // Convert nodes are stripped because comparing a Guid member with a Guid? value lifts
            // the member, as in Convert(x.ID) == id.
            while (expression.NodeType == ExpressionType.Convert)
            {
                expression = ((UnaryExpression)expression).Operand;
            }
            var member = expression as MemberExpression;
            // Only a member named ID read directly from the lambda's own parameter, and typed Guid
            // or Guid?, counts; x.Customer.ID does not.
            return member != null && member.Member.Name == "ID" && member.Expression == parameter
                && (member.Type == typeof(Guid) || member.Type == typeof(Guid?));
        }

        private static Expression StripQuotes(Expression expression)
        {
            while (expression.NodeType == ExpressionType.Quote)
            {
                expression = ((UnaryExpression)expression).Operand;
            }
            return expression;
        }

        private static Type GetElementType(Type sequenceType)
        {
            // Accepts the type itself when it is IEnumerable<T>, and otherwise its first
            // IEnumerable<> interface; First throws InvalidOperationException when the type has
            // none.
            var enumerable = sequenceType.IsGenericType && sequenceType.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? sequenceType
                : sequenceType.GetInterfaces().First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable.GetGenericArguments()[0];
        }

        /// <summary>
        /// 読み込み元のクエリを、読み込んだ行に置き換えます。
        /// </summary>
        private class RootReplacer : ExpressionVisitor
        {
            private readonly IQueryable<TSource> _rows;

            public RootReplacer(IQueryable<TSource> rows)
            {
                _rows = rows;
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                if (node.Value is Query<TSource>)
                {
                    // The replacement is typed as IQueryable<TSource>, the parameter type of
                    // Queryable's operators, so the enclosing calls still accept it after the
                    // swap.
                    return Expression.Constant(_rows, typeof(IQueryable<TSource>));
                }
                return base.VisitConstant(node);
            }
        }

        /// <summary>
        /// 行の値 (ラムダの引数から読む値) が null のときにそのメンバーを読むと、データベースの NULL と同じく
        /// 条件に合わないものにします (条件でないラムダではメンバーの既定値)。引数を使わない値はそのままです。
        /// </summary>
        private class NullToNoMatch : ExpressionVisitor
        {
            /// <summary>
            /// _isNull is the flag variable of the lambda being visited and is null outside any
            /// lambda; _guarded records whether any guard in that lambda used the flag.
            /// </summary>
            private ParameterExpression _isNull;
            private bool _guarded;

            protected override Expression VisitLambda<TDelegate>(Expression<TDelegate> node)
            {
                // Saving and restoring the outer state gives each nested lambda, such as i =>
                // i.Name.StartsWith("a") inside x => x.Items.Any(...), its own flag; afterwards
                // the outer lambda's guards go on with the outer flag.
                var outer = _isNull;
                var outerGuarded = _guarded;
                _isNull = Expression.Variable(typeof(bool), "isNull");
                _guarded = false;
                var body = Visit(node.Body);
                if (_guarded)
                {
                    // The flag is reset at the start of every call. For bool lambdas the result is
                    // body && !isNull, so x => !x.Memo.Contains("a") on a row with a null Memo
                    // gives false: the guarded call yields false, the negation turns it to true,
                    // and the flag turns it back to false. Other lambdas just yield the default,
                    // for example 0 for x.Memo.Length.
                    body = Expression.Block(new[] { _isNull }, Expression.Assign(_isNull, Expression.Constant(false)),
                        node.ReturnType == typeof(bool) ? Expression.AndAlso(body, Expression.Not(_isNull)) : body);
                }
                _isNull = outer;
                _guarded = outerGuarded;
                return Expression.Lambda<TDelegate>(body, node.Name, node.TailCall, node.Parameters);
            }

            protected override Expression VisitMember(MemberExpression node)
            {
                var instance = Visit(node.Expression);
                // Members of Nullable<T> other than Value, such as HasValue, work on a null
                // nullable and are left unguarded; Value and the members of every other type are
                // guarded.
                return Guard(instance, x => node.Update(x), Nullable.GetUnderlyingType(node.Member.DeclaringType) == null || node.Member.Name == "Value");
            }

            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                var instance = Visit(node.Object);
                var arguments = Visit(node.Arguments);
                // Methods declared on Nullable<T>, such as GetValueOrDefault, work on a null
                // nullable and are left unguarded; static calls have no instance and pass through
                // Guard unchanged.
                return Guard(instance, x => node.Update(x, arguments), Nullable.GetUnderlyingType(node.Method.DeclaringType) == null);
            }

            /// <summary>
            /// instance が行から読んだ値 (行そのものは null にならない) なら「null なら isNull を立てて既定値、でなければ access」にします。
            /// </summary>
            private Expression Guard(Expression instance, Func<Expression, Expression> access, bool throwsOnNull)
            {
                // Several reads are left as they are: reads outside any lambda, static members,
                // the parameter itself, and non-nullable value types, which cannot be null.
                // Instances that use no lambda parameter at all, such as a captured variable, also
                // keep plain LINQ behaviour.
                if (_isNull == null || instance == null || !throwsOnNull || instance.NodeType == ExpressionType.Parameter
                    || (instance.Type.IsValueType && Nullable.GetUnderlyingType(instance.Type) == null)
                    || !new ParameterFinder(null).Find(instance))
                {
                    return access(instance);
                }
                _guarded = true;
                // The instance is stored in a temporary so that it is evaluated only once, for
                // both the null test and the access.
                var value = Expression.Variable(instance.Type, "value");
                var read = access(value);
                // For x.Memo.Trim() this builds: value = x.Memo; if value is null, set isNull and
                // yield null, otherwise yield value.Trim().
                return Expression.Block(read.Type, new[] { value }, Expression.Assign(value, instance),
                    Expression.Condition(Expression.Equal(value, Expression.Constant(null, instance.Type)),
                        Expression.Block(Expression.Assign(_isNull, Expression.Constant(true)), Expression.Default(read.Type)),
                        read));
            }
        }

        /// <summary>
        /// Reports whether an expression uses a given parameter, or any parameter when built with
        /// null. _found is never reset, so each instance serves one Find call, and every caller
        /// here creates a new one.
        /// </summary>
        private class ParameterFinder : ExpressionVisitor
        {
            private readonly ParameterExpression _parameter;
            private bool _found;

            public ParameterFinder(ParameterExpression parameter)
            {
                _parameter = parameter;
            }

            public bool Find(Expression expression)
            {
                Visit(expression);
                return _found;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                if (node == _parameter || _parameter == null)
                {
                    _found = true;
                }
                return base.VisitParameter(node);
            }
        }
    }

    /// <summary>
    /// 読み込み元のクエリに LINQ の演算子を続けたクエリ
    /// </summary>
    internal class DerivedQuery<TSource, TElement> : IOrderedQueryable<TElement>
    {
        private readonly QueryProvider<TSource> _provider;
        private readonly Expression _expression;

        public DerivedQuery(QueryProvider<TSource> provider, Expression expression)
        {
            _provider = provider;
            _expression = expression;
        }

        public Type ElementType { get { return typeof(TElement); } }

        public Expression Expression { get { return _expression; } }

        public IQueryProvider Provider { get { return _provider; } }

        public IEnumerator<TElement> GetEnumerator()
        {
            // Enumerating runs the whole chain from the root again through the shared provider and
            // reloads the rows each time; the cast holds because Run returns a query over TElement
            // for query-typed expressions.
            return ((IEnumerable<TElement>)_provider.Run(_expression)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
