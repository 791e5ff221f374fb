using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obtato.CommonApp.Print.Window;

namespace Obtato.CommonApp.Print.OutputDevice.Controls
{
    /// <summary>
    /// 帳票 (印刷対象) のコントロール。印刷対象の説明と、書式ごとの印刷する項目を表示し、選択を印刷対象に伝える。
    /// 印刷設定 (PrintContext) を作り、ほかのコントロールと共有する。
    /// </summary>
    public class PrintFormControl : PrintControlBase
    {
        private readonly StackPanel _body = new StackPanel();

        /// <param name="target">印刷対象 (後から PrintSettingHandler.PrintTarget で設定するときは null)</param>
        /// <param name="settingFilePath">印刷設定 (部数、印刷位置) を保存するファイル</param>
        /// <param name="selectPrinterPath">選んだ出力先を保存するファイル</param>
        /// <param name="styleMode">コントロールの配置 (Tabbed: 見出しの下に中身を置く。コントロールはこの配置で作る)</param>
        public PrintFormControl(IPrintTarget target, string settingFilePath, string selectPrinterPath, ControlStyleMode styleMode)
            : base(new PrintControlContext(settingFilePath, selectPrinterPath))
        {
            SetBody("帳票", _body);
            SetTarget(target);
        }

        /// <summary>
        /// 印刷設定のコントロールが共有する設定
        /// </summary>
        public IPrintControlContext PrintContext
        {
            get { return Context; }
        }

        /// <summary>
        /// Shows the target: its description, then for each format the check boxes of its items and one for the
        /// copy (控え). Item check boxes are shown only when a format has more than one item to choose from.
        /// </summary>
        internal void SetTarget(IPrintTarget target)
        {
            _body.Children.Clear();
            if (target == null)
                return;
            _body.Children.Add(new TextBlock { Text = target.Description, TextWrapping = TextWrapping.Wrap });
            foreach (var format in target.ShoshikiList)
            {
                var items = format.Value.ToList();
                if (items.Count < 2)
                    continue;
                var boxes = items.Select(item => new CheckBox { Content = item.Name, IsChecked = true }).ToList();
                var shoshiki = format.Key;
                foreach (var box in boxes)
                {
                    box.Click += (s, e) => UpdateSelection(target, shoshiki, boxes);
                    _body.Children.Add(box);
                }
                var hikae = new CheckBox { Content = "控えも印刷する", Margin = new Thickness(0, 4, 0, 0) };
                hikae.Click += (s, e) =>
                {
                    var selections = target.SetHikaeInsatsu(shoshiki, hikae.IsChecked == true, boxes.Select(b => b.IsChecked == true).ToList());
                    for (var i = 0; i < boxes.Count && i < selections.Count; i++)
                        boxes[i].IsChecked = selections[i];
                    UpdateSelection(target, shoshiki, boxes);
                };
                _body.Children.Add(hikae);
            }
        }

        private void UpdateSelection(IPrintTarget target, string shoshiki, IEnumerable<CheckBox> boxes)
        {
            target.UpdateSelection(shoshiki, boxes.Select(b => b.IsChecked == true).ToList());
            Context.NotifyPreviewSettingChanged();
        }
    }
}
