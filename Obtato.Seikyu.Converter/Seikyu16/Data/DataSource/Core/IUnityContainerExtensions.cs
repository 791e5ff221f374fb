namespace Obtato.Seikyu.Converter.Seikyu16.Data.DataSource.Core
{
    using System.Data.SqlServerCe;
    using Unity;
    using Unity.Resolution;

    public static class IUnityContainerExtensions
    {
        /// <summary>
        /// The override name "dbEngine" must match the constructor parameter name of the registered
        /// IDaoManager, or the value is not passed.
        /// </summary>
        public static IDaoManager ResolveDaoManager(this IUnityContainer container, DataBaseEngine dbEngine)
        {
            return container.Resolve<IDaoManager>(new ParameterOverride("dbEngine", dbEngine));
        }

        public static IDaoFactory ResolveDaoFactory(this IUnityContainer container, SqlCeConnection connection, SqlCeTransaction transaction)
        {
            // "con" and "tran" must match the DaoFactory constructor parameter names exactly.
            return container.Resolve<IDaoFactory>(new ParameterOverride("con", connection), new ParameterOverride("tran", transaction));
        }

        public static T ResolveDao<T>(this IUnityContainer container, SqlCeConnection connection)
        {
            return container.Resolve<T>(
                new ParameterOverride("con", connection));
        }

        /// <summary>
        /// Use this overload to pass supressError; a DAO whose value is true shows no error message
        /// on database failures.
        /// </summary>
        public static T ResolveDao<T>(this IUnityContainer container, SqlCeConnection connection, bool supressError)
        {
            return container.Resolve<T>(
                new ParameterOverride("con", connection),
                new ParameterOverride("supressError", supressError));
        }

        /// <summary>
        /// Passing a non-null transaction makes TransactionManagerBehavior reuse it instead of
        /// opening its own.
        /// </summary>
        public static T ResolveDao<T>(this IUnityContainer container, SqlCeConnection connection, SqlCeTransaction transaction)
        {
            return container.Resolve<T>(
                new ParameterOverride("con", connection),
                new ParameterOverride("tran", transaction));
        }
    }
}
