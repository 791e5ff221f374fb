/*
 * Shows the open and save file dialogs behind IFileDialogManager, using InitialDirectory and
 * FileName as both inputs and outputs. Callers set these properties and call ShowDialog or
 * ShowSaveDialog. When the result is true, they read the chosen path back from FileName.
 * ShowDialog goes through the dialog service's refer dialog with a fixed list of filters.
 * ShowSaveDialog first falls back to the user's documents folder if InitialDirectory does not
 * exist, then runs a WinForms SaveFileDialog.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using Unity;
using Obtato.Seikyu.Presentation.Properties;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// ファイルダイアログを制御します。
    /// </summary>
    public class FileDialogManager : IFileDialogManager
    {
        #region プロパティ

        /// <summary>
        /// 初期ディレクトリを取得/設定します。
        /// </summary>
        public string InitialDirectory { get; set; }

        /// <summary>
        /// ファイル名を取得/設定します。
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// フィルタ条件を取得/設定します。
        /// </summary>
        public string Filter { get; set; }

        #endregion

        /// <summary>
        /// ファイル選択ダイアログを表示
        /// </summary>
        public Nullable<bool> ShowDialog()
        {
            var dialogService = Seikyu.BizLogic.DI.UnitySingleton.Instance.Container.Resolve<Seikyu.Presentation.Dialog.IDialogService>();

            // This is a local copy because it is passed by ref. Whatever the call leaves in it
            // becomes FileName when the result is OK.
            var initialDirectory = InitialDirectory;

            // Joins nine resource filter strings with '|', the separator that file dialog filter
            // strings use. The all-extensions entry comes first.
            var filter = Resources.FileDialogFilter_ALLExtensions
                            + "|" + Resources.FileDialogFilter_SB22
                            + "|" + Resources.FileDialogFilter_SB21
                            + "|" + Resources.FileDialogFilter_SB20
                            + "|" + Resources.FileDialogFilter_SB19
                            + "|" + Resources.FileDialogFilter_SB18
                            + "|" + Resources.FileDialogFilter_SB17
                            + "|" + Resources.FileDialogFilter_SB16
                            + "|" + Resources.FileDialogFilter_SB15;

            // The default extension passed here is the enterprise data extension with its dot
            // removed.
            var result = dialogService.ShowReferDialog(
                FileName,
                Resources.FileDialogCaption_Open,
                Resources.EnterpriseDataExtension.Replace(".", ""),
                filter,
                ref initialDirectory);

            // On OK, the ref variable is taken as the selected file. On any other result, FileName
            // keeps its previous value.
            if (result == DialogResult.OK)
            {
                FileName = initialDirectory;
            }
            // Returns true only for OK; this method never returns null.
            return result == DialogResult.OK;
        }

        /// <summary>
        /// ファイル保存ダイアログを表示
        /// </summary>
        public Nullable<bool> ShowSaveDialog()
        {
            // If InitialDirectory is missing, the user is told, and the documents folder is used
            // instead so the save dialog can still open.
            if (!Directory.Exists(this.InitialDirectory))
            {
                var dialogService = Seikyu.BizLogic.DI.UnitySingleton.Instance.Container.Resolve<IDialogService>();
                dialogService.Show(Resources.Message001_M004, MessageBoxButton.OK, MessageBoxImage.Hand);

                // If FileName holds the same text as the missing directory (ignoring case), it is
                // moved to the documents folder too. This keeps the two equal for the comparison
                // further down.
                if (string.Compare(this.InitialDirectory, FileName, true) == 0)
                {
                    this.FileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }
                this.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }

            var result = DialogResult.None;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = Resources.FileDialogCaption_Close;
                // The dot is removed because SaveFileDialog.DefaultExt takes the extension without
                // it.
                dialog.DefaultExt = Resources.EnterpriseDataExtension.Replace(".", "");
                dialog.Filter = Resources.FileDialogFilter_SB22;
                dialog.InitialDirectory = InitialDirectory;
                // If FileName equals the directory, no file has been chosen yet, so the dialog
                // opens with an empty name. Otherwise only the file part of the path is offered.
                if (string.Compare(this.InitialDirectory, FileName, true) == 0)
                {
                    dialog.FileName = string.Empty;
                }
                else
                {
                    dialog.FileName = Path.GetFileName(FileName);
                }

                result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // SaveFileDialog gives back the full path, and that full path replaces
                    // FileName.
                    FileName = dialog.FileName;
                }
            }
            return result == DialogResult.OK;
        }
    }
}
