/*
 * Holds one process-wide Unity dependency-injection container, shared by every caller through the
 * single Instance. The container is created lazily on the first read of Container.
 */
#region

using Unity;

#endregion

namespace Obtato.Seikyu.BizLogic.DI
{
    /// <summary>
    ///     Unityのシングルトン機能を提供するクラスです。
    /// </summary>
    public sealed class UnitySingleton
    {
        #region prop

        /// <summary>
        /// Assigned once by the static constructor, which the runtime runs before the class is
        /// first used.
        /// </summary>
        private static readonly UnitySingleton instance;
        private static IUnityContainer unityContainer;
        private static readonly object syncLock = new object();

        #endregion

        #region construct

        static UnitySingleton()
        {
            instance = new UnitySingleton();
        }

        private UnitySingleton()
        {
        }

        /// <summary>
        ///     クラスのシングルトンインターフェースを取得します。
        /// </summary>
        public static UnitySingleton Instance
        {
            get { return instance; }
        }

        #endregion

        #region unity

        /// <summary>
        ///     Unityコンテナクラスのインスタンス取得処理です。インスタンス取得時にスレッドセーフです。
        /// </summary>
        public IUnityContainer Container
        {
            get
            {
                // Double-checked locking. The outer check skips the lock once the container
                // exists. The inner check stops a thread that waited on the lock from replacing
                // the container another thread already created.
                if (unityContainer == null)
                {
                    lock (syncLock)
                    {
                        if (unityContainer == null)
                        {
                            unityContainer = new UnityContainer();
                        }
                    }
                }

                return unityContainer;
            }
        }

        #endregion
    }
}
