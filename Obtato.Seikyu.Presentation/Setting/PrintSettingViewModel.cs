/*
 * Edits the print preview page count. The constructor copies it from the PrintSettingDTO, and
 * GetData writes it back into that same object and returns it. A null DTO makes GetData return a
 * new PrintSettingDTO instead.
 */
using System;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.Setting
{
    /// <summary>
    /// 設定画面「印刷の設定」のビューモデル
    /// </summary>
    public class PrintSettingViewModel : UCSettingViewModelBase<PrintSettingDTO>
    {
        private const string DISPLAY_NAME = "印刷の設定";

        private PrintSettingDTO _printSetting;

        public PrintSettingViewModel(PrintSettingDTO printSetting)
        {
            _printSetting = printSetting;
            // InitialLoad reads _printSetting, so the field is assigned first.
            InitialLoad();
        }

        /// <summary>印刷プレビューのページ数</summary>
        public PrintPreviewPageCount PrintPreviewPageCount { get; set; }

        /// <summary>選べる印刷プレビューのページ数</summary>
        public Array PrintPreviewPageCounts { get { return Enum.GetValues(typeof(PrintPreviewPageCount)); } }

        public override PrintSettingDTO GetData()
        {
            if (_printSetting == null)
            {
                return new PrintSettingDTO();
            }

            // The held DTO is changed in place, so the caller that passed it in also sees the new
            // count.
            ConvertViewToData();
            return _printSetting;
        }

        protected override void InitialLoad()
        {
            DisplayName = DISPLAY_NAME;
            ConvertDataToView();
        }

        protected override void ConvertDataToView()
        {
            if (_printSetting == null)
            {
                return;
            }

            PrintPreviewPageCount = _printSetting.PrintPreviewPageCount;
        }

        protected override void ConvertViewToData()
        {
            // GetData calls this only after checking _printSetting for null.
            _printSetting.PrintPreviewPageCount = PrintPreviewPageCount;
        }
    }
}
