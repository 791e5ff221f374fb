/*
 * Hands out Dao objects that share the connection and transaction given at construction, so work
 * done through one factory joins that same transaction.
 */
using System;
using Unity;
using System.Data.SqlServerCe;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource
{
    public class DaoFactory:IDaoFactory
    {
        private IUnityContainer _container;
        private SqlCeConnection _con;
        private SqlCeTransaction _tran;

        public DaoFactory(IUnityContainer container,SqlCeConnection con,SqlCeTransaction tran)
        {
            _container = container;
            _con = con;
            _tran = tran;
        }

        public T GetDao<T>()
        {
            // Each call resolves through the container again.
            return _container.ResolveDao<T>(_con, _tran);
        }
    }
}
