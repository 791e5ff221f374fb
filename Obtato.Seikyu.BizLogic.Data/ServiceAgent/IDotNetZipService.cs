namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// zip ファイル(バックアップ、レイアウトの書き出し)を作る、展開するサービス。
    /// The unnamed registration archives one file; the one named "Directory" archives a folder.
    /// </summary>
    public interface IDotNetZipService
    {
        /// <summary> target を zipFileName に圧縮する(既存の zipFileName は置き換える) </summary>
        void Archive(string zipFileName, string target);

        /// <summary> zipFileName を extractDirectory に展開する </summary>
        void Extract(string zipFileName, string extractDirectory, bool overwrite);
    }
}
