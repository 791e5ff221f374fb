/*
 * Builds fixed temporary-folder paths for layout design and for the Hanbai import and export
 * exchange, all under the user's temp directory. Each method builds its path from the method one
 * level up, so renaming a folder at one level moves every path below it. Only strings are
 * returned; no folder or file is created.
 */
using System.IO;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    public static class ExchangeLayoutPathHelper
    {
        /// <summary>
        /// 帳票設計用の一時フォルダを取得します
        /// </summary>
        /// <returns></returns>
        public static string GetLayoutTempFolder()
        {
            return Path.Combine(Path.GetTempPath(), "YSeikyu13LayoutTempFolder");
        }
        /// <summary>
        /// 販奉行インポート処理用の一時フォルダを取得します
        /// </summary>
        public static string GetHanbaiImportDirectory()
        {
            return Path.Combine(GetLayoutTempFolder(), "HanbaiImportFolder");
        }

        /// <summary>
        /// 販奉行インポート処理用フォルダ内のエクスポートフォルダを取得します
        /// </summary>
        /// <returns></returns>
        public static string GetHanbaiImportDirectoryExportDirectory()
        {
            return Path.Combine(GetHanbaiImportDirectory(), "HanbaiExportFile");
        }

        /// <summary>
        /// 販奉行インポート処理用フォルダ内のエクスポート情報ファイルを取得します
        /// </summary>
        /// <returns></returns>
        public static string GetHanbaiImportDirectoryExportDirectoryExportFormsInfoFile()
        {
            return Path.Combine(GetHanbaiImportDirectoryExportDirectory(), "ExportFormsInfo.xml");
        }

        /// <summary>
        /// 販奉行インポート用のエクスポートフォルダを取得します
        /// </summary>
        /// <returns></returns>
        public static string GetHanbaiExportDirectory()
        {
            // This uses the same folder name, "HanbaiExportFile", as
            // GetHanbaiImportDirectoryExportDirectory. It sits directly under the layout temp
            // folder rather than inside HanbaiImportFolder, so the two paths never point to the
            // same place.
            return Path.Combine(GetLayoutTempFolder(), "HanbaiExportFile");
        }

        /// <summary>
        /// 販奉行インポート用のエクスポート情報ファイルを取得します
        /// </summary>
        /// <returns></returns>
        public static string GetHanbaiExportDirectoryExportFormsInfoFile()
        {
            return Path.Combine(GetHanbaiExportDirectory(), "ExportFormsInfo.xml");
        }
    }
}
