/*
 * Keeps the application's IEnvironmentImpl in a static field and forwards its work directory and
 * version. Initialize must run once the container holds the registration, and every property read
 * before that throws InvalidOperationException.
 */
using System;
using Unity;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 実行環境(作業ディレクトリ、バージョン)。
    /// プログラムの開始時(DI の初期化の後)に Initialize でコンテナに登録された IEnvironmentImpl を取り込む。
    /// </summary>
    public static class ElvevioEnvironment
    {
        private static IEnvironmentImpl _current;

        /// <summary>
        /// コンテナから現在の実行環境(IEnvironmentImpl)を取り出して設定します。
        /// </summary>
        /// <param name="container">IEnvironmentImpl が登録されたコンテナ</param>
        public static void Initialize(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            // Calling Initialize again replaces the environment for all later reads; if nothing is
            // registered, Resolve fails here.
            _current = container.Resolve<IEnvironmentImpl>();
        }

        /// <summary>
        /// 作業ディレクトリ(事業所データ、バックアップなどを置く)
        /// </summary>
        public static string SeikyuWorkDirectory
        {
            get { return Current.SeikyuWorkDirectory; }
        }

        /// <summary>
        /// 現在のバージョン(メジャー.マイナー、例 "22.0")
        /// </summary>
        public static string Version
        {
            get { return Current.Version; }
        }

        private static IEnvironmentImpl Current
        {
            get
            {
                // The check runs on each read, so code may reference the class before
                // initialization as long as it does not read values.
                if (_current == null)
                {
                    throw new InvalidOperationException("ElvevioEnvironment が初期化されていません。");
                }
                return _current;
            }
        }
    }
}
