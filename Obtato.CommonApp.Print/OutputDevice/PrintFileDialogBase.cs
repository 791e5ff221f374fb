using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Obtato.CommonApp.Print.OutputDevice.Controls;

namespace Obtato.CommonApp.Print.OutputDevice
{
    /// <summary>
    /// ファイルに出力するときの保存先を決めるダイアログ。ジョブごとのファイル名の付け方は派生クラスが決める。
    /// </summary>
    public abstract class PrintFileDialogBase
    {
        private string _specifiedName;
        private string _extension;

        /// <summary>
        /// printCount 番目 (1 から) に出力するファイルのパスを作る。
        /// </summary>
        /// <param name="dialogSpecifiedName">ダイアログで指定されたファイル名</param>
        /// <param name="extension">拡張子 (".pdf" など)</param>
        /// <param name="printCount">何番目の出力か (1 から)</param>
        /// <param name="jobInfo">ジョブの情報</param>
        /// <param name="document">出力する文書 (出力前の確認では null)</param>
        protected abstract string GenerateFilePath(string dialogSpecifiedName, string extension, int printCount, IPrintJobInfo jobInfo, OutputDocument document);

        /// <summary>
        /// 今回の出力で使うファイル名のうち、既に存在するものを返す。
        /// </summary>
        protected abstract IEnumerable<string> GetAlreadyExistsFileNames(string dialogSpecifiedName, string extension, IPrintJobInfo jobInfo);

        /// <summary>
        /// Asks for the file name. When files to be written exist already, asks whether to overwrite them.
        /// Returns false when the user cancels.
        /// </summary>
        internal bool ShowDialog(string extension, string filter, IPrintJobInfo jobInfo)
        {
            var dialog = new SaveFileDialog
            {
                Title = PrintControlBase.DialogTitle,
                DefaultExt = extension,
                Filter = filter,
                OverwritePrompt = false,
                AddExtension = true,
            };
            if (dialog.ShowDialog() != true)
                return false;

            var existing = GetAlreadyExistsFileNames(dialog.FileName, extension, jobInfo).ToList();
            if (existing.Count > 0)
            {
                var message = "次のファイルは既にあります。上書きしますか？\n" + string.Join("\n", existing);
                if (MessageBox.Show(message, PrintControlBase.DialogTitle ?? string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                    return false;
            }
            _specifiedName = dialog.FileName;
            _extension = extension;
            return true;
        }

        /// <summary>
        /// Path of the printCount-th file (from 1) of the output the dialog was shown for.
        /// </summary>
        internal string GetFilePath(int printCount, IPrintJobInfo jobInfo, OutputDocument document)
        {
            return GenerateFilePath(_specifiedName, _extension, printCount, jobInfo, document);
        }
    }
}
