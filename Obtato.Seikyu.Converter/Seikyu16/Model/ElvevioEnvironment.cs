/*
 * Supplies environment values to the static ElvevioEnvironment facade. The facade starts with
 * EnvironmentImpl, so its properties answer even before Initialize is called. Initialize swaps in
 * whatever IEnvironmentImpl the container resolves, and every later read goes through that
 * instance.
 */
using System;
using Unity;

namespace Obtato.Seikyu.Converter.Seikyu16.Model
{
    /// <summary>
    /// 請求16の実行環境の値を提供します。
    /// </summary>
    public interface IEnvironmentImpl
    {
        /// <summary>製品名(レジストリのキー名)</summary>
        string Product { get; }

        /// <summary>レジストリのバージョンのキー名</summary>
        string VersionForReg { get; }

        /// <summary>販売応援/管理用のレジストリのキー名</summary>
        string ProductPathForDBS { get; }
    }

    /// <summary>
    /// 請求16の実行環境の値です。
    /// </summary>
    public class EnvironmentImpl : IEnvironmentImpl
    {
        public string Product
        {
            get { return "Seikyu"; }
        }

        /// <summary>
        /// 請求16のデータ層はコンバーターの中で動くため、レジストリ(インストール先のテンプレートのパスなど)は
        /// 実行中のプログラムのバージョンのキーを読みます。
        /// </summary>
        public string VersionForReg
        {
            // Read on each access from the running program's environment class; the value is not
            // stored here.
            get { return Obtato.Seikyu.Model.ElvevioEnvironment.Version; }
        }

        public string ProductPathForDBS
        {
            get { return "ObtatoSeikyu"; }
        }
    }

    /// <summary>
    /// 請求16の実行環境。Initialize でコンテナに登録された IEnvironmentImpl を使います。
    /// </summary>
    public static class ElvevioEnvironment
    {
        private static IEnvironmentImpl _impl = new EnvironmentImpl();

        /// <summary>
        /// コンテナ(請求16の BizLogicDataDIInitializer で初期化したもの)から実行環境を取ります。
        /// </summary>
        public static void Initialize(IUnityContainer container)
        {
            if (container == null) throw new ArgumentNullException("container");
            // _impl is replaced only once Resolve returns, so a resolution failure leaves the
            // previous implementation in place.
            _impl = container.Resolve<IEnvironmentImpl>();
        }

        public static string Product
        {
            get { return _impl.Product; }
        }

        public static string VersionForReg
        {
            get { return _impl.VersionForReg; }
        }

        public static string ProductPathForDBS
        {
            get { return _impl.ProductPathForDBS; }
        }
    }
}
