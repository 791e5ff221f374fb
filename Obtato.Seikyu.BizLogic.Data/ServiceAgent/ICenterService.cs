namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 製品共通の設定画面(センター)を起動するサービス。
    /// </summary>
    public interface ICenterService
    {
        /// <summary> 設定画面を開き、閉じるまで待つ(ヘルプはヘルプファイルとトピック番号で開く) </summary>
        void LaunchPrefUI(string helpFile, int helpTopicId);
    }
}
