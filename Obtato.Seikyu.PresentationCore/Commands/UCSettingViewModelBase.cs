using Slf;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.PresentationCore.Commands
{
    /// <summary>
    /// 設定画面の各ページ（タブ）のビューモデルの基底クラス。
    /// 設定データを画面の値に写し、編集後の値を設定データに戻して返す。
    /// </summary>
    /// <typeparam name="T">ページが編集する設定データの型。</typeparam>
    public abstract class UCSettingViewModelBase<T> : ViewModelBase
    {
        /// <summary>ログ。</summary>
        public ILogger Logger { get; set; }

        /// <summary>画面の値を設定データに戻して返す。</summary>
        public abstract T GetData();

        /// <summary>ページを開いたときの初期化。</summary>
        protected abstract void InitialLoad();

        /// <summary>設定データを画面の値に写す。</summary>
        protected abstract void ConvertDataToView();

        /// <summary>画面の値を設定データに戻す。</summary>
        protected abstract void ConvertViewToData();
    }
}
