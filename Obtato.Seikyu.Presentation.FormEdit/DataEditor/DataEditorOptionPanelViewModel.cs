/*
 * Manages the data editor's option tabs. The layout and format tabs are created first, and the
 * layout tab is selected. A candidate tab for a chosen control can be added on top of them. Adding
 * it remembers the selected tab, and removing candidates restores that tab if it is still listed.
 */
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    public class DataEditorOptionPanelViewModel : OptionPanelViewModel
    {
        /// <summary>
        /// The tab selected just before a candidate tab opened, restored by RemoveCandidateTabs.
        /// </summary>
        private FormEditChildViewModel _prevSelectedTab;

        public override void InitializeTab()
        {
            // レイアウトタブの初期化
            var layoutTabViewModel = new LayoutTabViewModel();
            InitializeChild(layoutTabViewModel);
            LayoutOptionTabs.Add(layoutTabViewModel);

            // 書式タブの初期化
            var formatTabViewModel = new FormatTabViewModel();
            InitializeChild(formatTabViewModel);
            LayoutOptionTabs.Add(formatTabViewModel);

            // 初期タブ
            CurrentContent = LayoutOptionTabs[0];
        }

        public void AddCandidateTab(LayoutControlViewModel viewModel)
        {
            // Allows at most one candidate tab, so a second request is ignored and keeps the first
            // tab's control.
            var hasCandidate = LayoutOptionTabs.OfType<CandidateTabViewModel>().Any();
            if (!hasCandidate)
            {
                _prevSelectedTab = CurrentContent;

                var candidate = new CandidateTabViewModel(viewModel);
                InitializeChild(candidate);
                LayoutOptionTabs.Add(candidate);
                CurrentContent = LayoutOptionTabs.Last();
            }
        }

        public void RemoveCandidateTabs()
        {
            // ToArray snapshots the matches, so removing them does not modify the collection being
            // enumerated.
            var tabs = LayoutOptionTabs.OfType<CandidateTabViewModel>().ToArray();
            foreach (var tab in tabs)
            {
                LayoutOptionTabs.Remove(tab);
            }

            // Restores the earlier selection only if that tab is still present. Otherwise
            // CurrentContent is left unchanged.
            if (LayoutOptionTabs.Where(tab => tab == _prevSelectedTab).Any())
            {
                CurrentContent = _prevSelectedTab;
            }
        }
    }
}
