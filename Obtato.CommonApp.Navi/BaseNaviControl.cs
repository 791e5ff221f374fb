/*
 * Builds its own layout in code: a DockPanel holding the category menu host, a horizontal strip of
 * navigation items, and a guide link. Changes to NavigationItems are mirrored into the strip, and
 * each item gets a click handler. A click finds the item's index in the collection, records it as
 * the selected category, updates the guide link, then raises SendSelectCategoryEventHandle_Parent.
 * The guide link is shown only while a URL is set and the selected category equals the guide
 * category; clicking it applies the system proxy and then opens the URL.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Obtato.CommonApp.CCProxy;
using Obtato.CommonApp.Navi.Controls;

namespace Obtato.CommonApp.Navi
{
    /// <summary>
    /// メニュー画面のナビゲーション。NavigationItems の項目をカテゴリーとして横に並べ、クリックされた項目の番号を
    /// SendSelectCategoryEventHandle_Parent で知らせる。ガイドのカテゴリーが選ばれている間は、ガイドページ (Web ヘルプ) を開くリンクを表示する。
    /// </summary>
    [ContentProperty("NavigationItems")]
    public class BaseNaviControl : UserControl
    {
        /// <summary>
        /// カテゴリーが選ばれたことを知らせるイベントのデリゲート
        /// </summary>
        public delegate void SendSelectCategoryEventHandler(object sender, SendSelectCategoryEventArgs e);

        private readonly ObservableCollection<UserControl> _navigationItems = new ObservableCollection<UserControl>();
        private readonly StackPanel _itemsPanel;
        private readonly ContentControl _categoryMenuHost;
        private readonly TextBlock _guidePanel;
        private readonly Hyperlink _guideLink;
        private IntPtr _guideOwner;
        /// <summary>
        /// -1 keeps the guide hidden until InitGuideContents supplies a category.
        /// </summary>
        private int _guideCategoryNo = -1;
        private string _guideUrl;

        public BaseNaviControl()
        {
            _categoryMenuHost = new ContentControl();
            _itemsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            // Default caption; InitGuideContents replaces it only when given a non-empty caption.
            _guideLink = new Hyperlink(new Run("サポートページを開く"));
            _guideLink.Click += (s, e) => ShowGuide();
            _guidePanel = new TextBlock(_guideLink) { Margin = new Thickness(4), Visibility = Visibility.Collapsed };

            var root = new DockPanel();
            DockPanel.SetDock(_categoryMenuHost, Dock.Top);
            DockPanel.SetDock(_itemsPanel, Dock.Top);
            // Children dock to the top in the order added. By the DockPanel default, the last
            // child, the guide panel, fills the remaining space.
            DockPanel.SetDock(_guidePanel, Dock.Top);
            root.Children.Add(_categoryMenuHost);
            root.Children.Add(_itemsPanel);
            root.Children.Add(_guidePanel);
            Content = root;

            // Items added through the content property in XAML also pass through this handler.
            _navigationItems.CollectionChanged += NavigationItems_CollectionChanged;
        }

        /// <summary>
        /// カテゴリーが選ばれたときに発生する。引数の categoryNo は NavigationItems の中の位置。
        /// </summary>
        public event SendSelectCategoryEventHandler SendSelectCategoryEventHandle_Parent;

        /// <summary>
        /// カテゴリーとして並べるナビゲーション項目 (表示順)
        /// </summary>
        public ObservableCollection<UserControl> NavigationItems
        {
            get { return _navigationItems; }
        }

        /// <summary>
        /// Number of the selected category, -1 before any is chosen.
        /// </summary>
        private int _selectedCategoryNo = -1;

        /// <summary>
        /// カテゴリーメニューを設定する。
        /// </summary>
        /// <param name="categoryMenu">項目の上に表示する要素 (null のときは表示しない)</param>
        /// <param name="background">カテゴリーを並べる帯の背景</param>
        public void SetCatgoryMenu(UIElement categoryMenu, Brush background)
        {
            _categoryMenuHost.Content = categoryMenu;
            _itemsPanel.Background = background;
        }

        /// <summary>
        /// ガイドの内容を設定する。categoryNo のカテゴリーが選ばれている間、url のページを開くリンクを表示する。
        /// </summary>
        /// <param name="owner">エラー表示の親ウィンドウのハンドル (IntPtr.Zero のときはなし)</param>
        /// <param name="categoryNo">ガイドを表示するカテゴリーの番号</param>
        /// <param name="url">ガイドページの URL</param>
        /// <param name="caption">リンクの文字列 (空のときは既定の文字列)</param>
        public void InitGuideContents(IntPtr owner, int categoryNo, string url, string caption)
        {
            _guideOwner = owner;
            _guideCategoryNo = categoryNo;
            _guideUrl = url;
            if (!string.IsNullOrEmpty(caption))
            {
                _guideLink.Inlines.Clear();
                _guideLink.Inlines.Add(new Run(caption));
            }
            // Visibility is recalculated at once, so the link appears right away if the guide
            // category is already selected.
            UpdateGuideVisibility();
        }

        private void NavigationItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals, replacements and moves unhook and remove the old items. A Reset carries no
            // old items, so it clears and unhooks everything in the strip.
            if (e.OldItems != null)
            {
                foreach (UIElement item in e.OldItems)
                {
                    item.MouseLeftButtonUp -= Item_MouseLeftButtonUp;
                    _itemsPanel.Children.Remove(item);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (UIElement item in _itemsPanel.Children)
                    item.MouseLeftButtonUp -= Item_MouseLeftButtonUp;
                _itemsPanel.Children.Clear();
            }
            if (e.NewItems != null)
            {
                // A starting index of -1 appends; otherwise items go to consecutive positions, so
                // the strip keeps the collection's order.
                var index = e.NewStartingIndex;
                foreach (UIElement item in e.NewItems)
                {
                    item.MouseLeftButtonUp += Item_MouseLeftButtonUp;
                    _itemsPanel.Children.Insert(index < 0 ? _itemsPanel.Children.Count : index++, item);
                }
            }
        }

        private void Item_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The category number is the item's position in NavigationItems; a sender not in it is
            // ignored.
            var index = _navigationItems.IndexOf(sender as UserControl);
            if (index < 0)
                return;
            // The selection and the guide link are updated before the event, so handlers see the
            // new state.
            _selectedCategoryNo = index;
            UpdateGuideVisibility();
            SendSelectCategoryEventHandle_Parent?.Invoke(this, new SendSelectCategoryEventArgs(index));
        }

        private void UpdateGuideVisibility()
        {
            _guidePanel.Visibility = !string.IsNullOrEmpty(_guideUrl) && _selectedCategoryNo == _guideCategoryNo
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the guide page in the browser through the web help of CCProxy.
        /// </summary>
        private void ShowGuide()
        {
            // Sets the process-wide default proxy on each click. The task from Execute is not
            // awaited, so the click returns at once and the result is not looked at.
            new CCProxySetup().Setup();
            new ShowWebHelpByUrl().Execute(_guideOwner, _guideUrl);
        }
    }
}
