/*
 * Wraps Unity resolution of the data-access objects, so callers pass the engine, connection,
 * transaction or error flag directly instead of building ParameterOverride objects. Each override
 * targets a constructor parameter by its name ("dbEngine", "con", "tran", "supressError"), so
 * these strings must match the parameter names of the registered implementations.
 */
using Unity;
using Unity.Resolution;
using System.Data.SqlServerCe;
using System;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core
{
    public static class IUnityContainerExtensions
    {
        public static IDaoManager ResolveDaoManager(this IUnityContainer container, DataBaseEngine dbEngine)
        {
            return container.Resolve<IDaoManager>(new ParameterOverride("dbEngine",dbEngine));
        }

        public static IDaoFactory ResolveDaoFactory(this IUnityContainer container, SqlCeConnection connection, SqlCeTransaction transaction)
        {
            return container.Resolve<IDaoFactory>(new ParameterOverride("con", connection)
                , new ParameterOverride("tran", transaction));
        }

        public static T ResolveDao<T>(this IUnityContainer container, SqlCeConnection connection)
        {
            // Only "con" is overridden here; any other constructor parameters are left to Unity's
            // own resolution.
            return container.Resolve<T>(new ParameterOverride("con", connection));
        }

        public static T ResolveDao<T>(this IUnityContainer container, SqlCeConnection connection, bool supressError)
        {
            return container.Resolve<T>(new ParameterOverride("con", connection)
                , new ParameterOverride("supressError", supressError));
        }

        public static T ResolveDao<T>(this IUnityContainer container, SqlCeConnection connection, SqlCeTransaction transaction)
        {
            // DaoFactory.GetDao goes through this overload, so "supressError" is not overridden on
            // that path.
            return container.Resolve<T>(new ParameterOverride("con", connection)
                , new ParameterOverride("tran", transaction));
        }
    }
}
