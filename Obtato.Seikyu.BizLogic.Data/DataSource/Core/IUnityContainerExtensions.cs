/*
 * Extension methods that resolve the DAO manager, the DAO factory and DAOs from a Unity container,
 * replacing chosen constructor arguments by parameter name. Arguments that are not overridden keep
 * their registered defaults, which for DAOs are a null connection, a null transaction and false
 * for supressError.
 */
using System.Data.SQLite;
using Unity;
using Unity.Resolution;

namespace Obtato.Seikyu.BizLogic.Data.DataSource.Core
{
    public static class IUnityContainerExtensions
    {
        public static IDaoManager ResolveDaoManager(this IUnityContainer container, DataBaseEngine dbEngine)
        {
            // The string names the constructor parameter to override.
            return container.Resolve<IDaoManager>(new ParameterOverride("dbEngine", dbEngine));
        }

        public static IDaoFactory ResolveDaoFactory(this IUnityContainer container, SQLiteConnection connection, SQLiteTransaction transaction)
        {
            // The names "con" and "tran" must match the DaoFactory constructor's parameter names.
            return container.Resolve<IDaoFactory>(new ParameterOverride("con", connection)
                , new ParameterOverride("tran", transaction));
        }

        /// <summary>
        /// Only the connection is replaced: the transaction stays null and supressError stays
        /// false.
        /// </summary>
        public static T ResolveDao<T>(this IUnityContainer container, SQLiteConnection connection)
        {
            return container.Resolve<T>(new ParameterOverride("con", connection));
        }

        /// <summary>
        /// Sets supressError as well, so a true value keeps DataAccessErrorMessageBehavior from
        /// showing its message for this DAO.
        /// </summary>
        public static T ResolveDao<T>(this IUnityContainer container, SQLiteConnection connection, bool supressError)
        {
            return container.Resolve<T>(new ParameterOverride("con", connection)
                , new ParameterOverride("supressError", supressError));
        }

        /// <summary>
        /// Replaces the connection and the transaction but leaves supressError false.
        /// </summary>
        public static T ResolveDao<T>(this IUnityContainer container, SQLiteConnection connection, SQLiteTransaction transaction)
        {
            return container.Resolve<T>(new ParameterOverride("con", connection)
                , new ParameterOverride("tran", transaction));
        }
    }
}
