/*
 * Registers ConvertManager as the implementation of IConvertManager in the shared UnitySingleton
 * container, so any later resolution of IConvertManager is built by the container as a
 * ConvertManager.
 */
using Unity;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter
{
    /// <summary>
    /// コンバーターの DI 初期化クラスです(DIInitializer から名前で読み込まれます)。
    /// </summary>
    public class UnityInitializer : IDIInitializer
    {
        /// <summary>
        /// コンバーターのクラスをアプリケーションのコンテナに登録します。
        /// </summary>
        public void Initialize()
        {
            var container = UnitySingleton.Instance.Container;

            container.RegisterType<IConvertManager, ConvertManager>();
        }
    }
}
