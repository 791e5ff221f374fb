/*
 * Shows one page of a section layout and its tables. LoadLayout accepts only a SectionLayout: it
 * records the section count, then loads controls from RestPage when this is a later page and
 * RestPage is enabled, otherwise from FirstPage. In data edit mode it also registers a callback
 * with Founder that, once delayed loading is ready, makes the same page choice to load tables and
 * gives every table this page's index. The callback then syncs model data through a parent
 * FormViewModel, refreshes the tables and only then flags them as delay loaded. UpdateTables
 * repeats the index stamping and item refresh on demand.
 */
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.DataEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// フォーム項目リスト
    /// </summary>
    public class FormSectionsViewModel : PageViewModel, IFormSection, IForm
    {
        #region フィールド

        // セクション数
        private int _sectionCount;
        // プロパティー変更イベント
        private static PropertyChangedEventArgs _sectionCountChangeArgs = ObservableHelper.CreateArgs<FormSectionsViewModel>(x => x.SectionCount);
        #endregion

        #region プロパティー

        /// <summary>
        /// セクション数
        /// </summary>
        public int SectionCount
        {
            get { return _sectionCount; }
            set
            {
                // Assigning the current count again raises no PropertyChanged.
                if (_sectionCount != value)
                {
                    _sectionCount = value;
                    NotifyPropertyChanged(_sectionCountChangeArgs);
                }
            }
        }
        #endregion

        public FormSectionsViewModel()
        {
            LayoutType = LayoutType.Section;
        }
        /// <summary>
        /// Layoutをロードします。
        /// </summary>
        /// <param name="layout"></param>
        public override void LoadLayout(LayoutBase layout)
        {
            base.LoadLayout(layout);
            SectionLayout sectionLayout = layout as SectionLayout;
            // Any other layout stops after the base load: SectionCount keeps its old value and no
            // controls or tables are loaded here.
            if (sectionLayout == null)
            {
                return;
            }
            SectionCount = sectionLayout.SectionCount;

            // Example: PageIndex 0 always takes FirstPage; PageIndex 2 takes RestPage if it is
            // enabled, else it shows FirstPage's controls again.
            if (PageIndex > 0 && sectionLayout.RestPage.IsEnable)
            {
                LoadControls(sectionLayout.RestPage.Controls);
            }
            else
            {
                LoadControls(sectionLayout.FirstPage.Controls);
            }
            if (IsInDataEdit)
            {
                StartDelayLoadTables(sectionLayout);
            }
        }

        #region StartDelayLoadTables
        
        private void StartDelayLoadTables(SectionLayout sectionLayout)
        {
            // The lambda captures sectionLayout and reads PageIndex and Controls when Founder
            // invokes it, not at registration.
            Founder.RegisterReadyForDelayLoadingCallback(new Action(() =>
                {
                    if (PageIndex > 0 && sectionLayout.RestPage.IsEnable)
                    {
                        DelayLoadTables(sectionLayout.RestPage.Controls);
                    }
                    else
                    {
                        DelayLoadTables(sectionLayout.FirstPage.Controls);
                    }
                    foreach (TableViewModel item in Controls.OfType<TableViewModel>())
                    {
                        item.PageIndex = PageIndex;
                    }
                    var form = this.ParentContent as FormViewModel;
                    if (form != null)
                    {
                        form.SyncModelData(this);
                    }

                    // アイテム数表示を更新
                    this.UpdateTables();

                    // IsDelayLoaded is set last, after the sync and item refresh above.
                    foreach (TableViewModel item in Controls.OfType<TableViewModel>())
                    {
                        item.IsDelayLoaded = true;
                    }
                }));
        }
        #endregion

        /// <summary>
        /// テーブルを更新する
        /// </summary>
        public override void UpdateTables()
        {
            IEnumerable<TableViewModel> tables = Controls.Where(t => t is TableViewModel).Select(t => t as TableViewModel);

            foreach (TableViewModel table in tables)
            {
                table.PageIndex = PageIndex;
                table.UpdateFormItems();
            }
        }
    }
}
