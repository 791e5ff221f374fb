/*
 * A user control for picking a colour, exposing dependency properties for the selected brush,
 * theme brush, theme usage, theme check state and auto-close. Each property callback updates the
 * child parts only once the control is loaded, then raises a bubbling routed event with the old
 * and new values. Clicking a palette or transparent button moves the four sliders. Slider changes
 * write #AARRGGBB text, and that text is parsed into SelectedBrush, whose callback marks the
 * matching palette button. The Loaded handler applies property values set before loading and wires
 * the child handlers. LostFocus closes an enclosing Popup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Obtato.Seikyu.PresentationCore.Controls
{
    public partial class ColorPicker : UserControl
    {
        #region IsAutoCloseProperty
        /// <summary>
        /// 自動で閉じるかどうかを取得・設定します。
        /// </summary>
        public bool IsAutoClose
        {
            get { return (bool)GetValue(IsAutoCloseProperty); }
            set { SetValue(IsAutoCloseProperty, value); }
        }

        /// <summary>
        /// IsAutoCloseプロパティの定義
        /// </summary>
        public static readonly DependencyProperty IsAutoCloseProperty
            = DependencyProperty.Register(
            "IsAutoClose",
            typeof(bool),
            typeof(ColorPicker),
            new FrameworkPropertyMetadata(true, OnIsAutoCloseChanged));

        /// <summary>
        /// Turns the dependency-property change into routed event arguments carrying old and new
        /// values and raises them on the instance. It runs whether or not the control is loaded.
        /// </summary>
        private static void OnIsAutoCloseChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ColorPicker c = (ColorPicker)sender;
            var e = new RoutedPropertyChangedEventArgs<bool>((bool)args.OldValue, (bool)args.NewValue, IsAutoCloseChangedEvent);
            c.OnIsAutoCloseChanged(e);
        }

        /// <summary>
        /// Bubble routing lets handlers on ancestor elements receive the change as well as handlers
        /// on the picker itself.
        /// </summary>
        public static readonly RoutedEvent IsAutoCloseChangedEvent = EventManager.RegisterRoutedEvent(
            "IsAutoCloseChanged",
            RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<bool>),
            typeof(ColorPicker));

        /// <summary>
        /// Handlers are stored through AddHandler/RemoveHandler on the routed event, not in a
        /// delegate field, so they take part in routing.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<bool> IsAutoCloseChanged
        {
            add { this.AddHandler(IsAutoCloseChangedEvent, value); }
            remove { this.RemoveHandler(IsAutoCloseChangedEvent, value); }
        }

        private void OnIsAutoCloseChanged(RoutedPropertyChangedEventArgs<bool> args)
        {
            this.RaiseEvent(args);
        }
        #endregion

        #region SelectedBrushProperty
        /// <summary>
        /// 選択された色を取得・設定します。
        /// </summary>
        public Brush SelectedBrush
        {
            get { return (Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        /// <summary>
        /// SelectedBrushプロパティの定義
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty
            = DependencyProperty.Register(
            "SelectedBrush",
            typeof(Brush),
            typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, OnSelectedBrushChanged));

        /// <summary>
        /// Before the control is loaded, only the routed event is raised. ColorPicker_Loaded reads
        /// SelectedBrush again and applies the visual state then.
        /// </summary>
        private static void OnSelectedBrushChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var control = (ColorPicker)sender;
            if (control.IsLoaded)
            {
                SolidColorBrush brush = args.NewValue as SolidColorBrush;
                if (brush != null)
                {
                    // Freezing makes the brush read-only before the same instance becomes
                    // SelectButton's background.
                    if (!brush.IsFrozen)
                    {
                        brush.Freeze();
                    }
                    control.SelectButton.Background = brush;

                    // Palette buttons are matched by comparing all four channels, not by
                    // reference. For example, a new brush #FF0000FF marks a button whose
                    // background is also #FF0000FF in red, even if it is a different brush object.
                    // Every other button gets a transparent border.
                    foreach (var item in control.ColorGrid.Children)
                    {
                        Button c = item as Button;
                        if (c != null)
                        {
                            SolidColorBrush brush2 = c.Background as SolidColorBrush;
                            if (brush.Color.A == brush2.Color.A && brush.Color.R == brush2.Color.R && brush.Color.G == brush2.Color.G && brush.Color.B == brush2.Color.B)
                            {
                                c.BorderBrush = System.Windows.Media.Brushes.Red;
                            }
                            else
                            {
                                c.BorderBrush = System.Windows.Media.Brushes.Transparent;
                            }
                            // A cleared selection set the thickness to zero; it is restored so the
                            // red border shows again.
                            c.ClearValue(Control.BorderThicknessProperty);
                        }
                    }

                    // The sliders follow the new colour only while ThemeButton is checked. These
                    // writes are not shielded like those in SetUpSliders, so any attached
                    // Slider_ValueChanged handler rewrites ColorText.
                    if (control.ThemeButton.IsChecked ?? false)
                    {
                        control.alfaSlider.Value = brush.Color.A;
                        control.redSlider.Value = brush.Color.R;
                        control.greenSlider.Value = brush.Color.G;
                        control.blueSlider.Value = brush.Color.B;
                    }
                }
                else
                {
                    // A null or non-solid brush clears SelectButton. Each palette border takes the
                    // button's own background colour at zero thickness, so no button appears
                    // selected until a solid brush restores the thickness.
                    control.SelectButton.Background = null;
                    foreach(var item in control.ColorGrid.Children)
                    {
                        Button c = item as Button;
                        if (c != null)
                        {
                            c.BorderBrush = c.Background;
                            c.BorderThickness = new Thickness(
                                0.0
                                );
                        }
                    }
                }
            }
            // Raised after any visual update, and also when the control is not yet loaded.
            var e = new RoutedPropertyChangedEventArgs<Brush>((Brush)args.OldValue, (Brush)args.NewValue, SelectedBrushChangedEvent);
            control.OnSelectedBrushChanged(e);
        }

        public static readonly RoutedEvent SelectedBrushChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedBrushChanged",
            RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Brush>),
            typeof(ColorPicker));

        public event RoutedPropertyChangedEventHandler<Brush> SelectedBrushChanged
        {
            add { this.AddHandler(SelectedBrushChangedEvent, value); }
            remove { this.RemoveHandler(SelectedBrushChangedEvent, value); }
        }

        private void OnSelectedBrushChanged(RoutedPropertyChangedEventArgs<Brush> args)
        {
            this.RaiseEvent(args);
        }

        #endregion

        #region ThemeBrushProperty
        /// <summary>
        /// テーマ色を取得・設定します。
        /// </summary>
        public Brush ThemeBrush
        {
            get { return (Brush)GetValue(ThemeBrushProperty); }
            set { SetValue(ThemeBrushProperty, value); }
        }

        /// <summary>
        /// ThemeBrushプロパティの定義
        /// </summary>
        public static readonly DependencyProperty ThemeBrushProperty
            = DependencyProperty.Register(
            "ThemeBrush",
            typeof(Brush),
            typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, OnThemeBrushChanged));

        /// <summary>
        /// Only SelectButton's background depends on ThemeBrush. A brush that is not a
        /// SolidColorBrush, such as a gradient, clears it just as null does. Unlike SelectedBrush,
        /// the brush is assigned without being frozen.
        /// </summary>
        private static void OnThemeBrushChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var control = (ColorPicker)sender;
            if (control.IsLoaded)
            {
                var brush = args.NewValue as SolidColorBrush;
                if (brush != null)
                {
                    control.SelectButton.Background = (Brush)args.NewValue;
                }
                else
                {
                    control.SelectButton.Background = null;
                }
            }

            var e = new RoutedPropertyChangedEventArgs<Brush>((Brush)args.OldValue, (Brush)args.NewValue, ThemeBrushChangedEvent);
            control.OnThemeBrushChanged(e);
        }

        public static readonly RoutedEvent ThemeBrushChangedEvent = EventManager.RegisterRoutedEvent(
            "ThemeBrushChanged",
            RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Brush>),
            typeof(ColorPicker));

        public event RoutedPropertyChangedEventHandler<Brush> ThemeBrushChanged
        {
            add { this.AddHandler(ThemeBrushChangedEvent, value); }
            remove { this.RemoveHandler(ThemeBrushChangedEvent, value); }
        }

        private void OnThemeBrushChanged(RoutedPropertyChangedEventArgs<Brush> args)
        {
            this.RaiseEvent(args);
        }
        #endregion

        #region IsUseThemeProperty
        /// <summary>
        /// テーマ色を使用するかどうかを取得・設定します。
        /// </summary>
        public bool IsUseTheme
        {
            get { return (bool)GetValue(IsUseThemeProperty); }
            set { SetValue(IsUseThemeProperty, value); }
        }

        /// <summary>
        /// IsUseThemeプロパティの定義
        /// </summary>
        public static readonly DependencyProperty IsUseThemeProperty
            = DependencyProperty.Register(
            "IsUseTheme",
            typeof(bool),
            typeof(ColorPicker),
            new FrameworkPropertyMetadata(false, OnIsUseThemeChanged));

        /// <summary>
        /// Hidden visibility still reserves layout space, so grid row 3 is also set to 0 px to
        /// collapse the theme row, or to 30 px to show it. ColorPicker_Loaded repeats this logic
        /// and must be kept in step with it.
        /// </summary>
        private static void OnIsUseThemeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var control = (ColorPicker)sender;
            if (control.IsLoaded)
            {
                if (!(bool)args.NewValue)
                {
                    control.ThemeButton.Visibility = Visibility.Hidden;
                    control.ThemeLabelButton.Visibility = Visibility.Hidden;
                    control.CustomBaseGrid.RowDefinitions[3].Height = new GridLength(0.0, GridUnitType.Pixel);
                }
                else
                {
                    control.ThemeButton.Visibility = Visibility.Visible;
                    control.ThemeLabelButton.Visibility = Visibility.Visible;
                    control.CustomBaseGrid.RowDefinitions[3].Height = new GridLength(30.0, GridUnitType.Pixel);
                }
                
            }

            var e = new RoutedPropertyChangedEventArgs<bool>((bool)args.OldValue, (bool)args.NewValue, IsUseThemeChangedEvent);
            control.OnIsUseThemeChanged(e);
        }

        public static readonly RoutedEvent IsUseThemeChangedEvent = EventManager.RegisterRoutedEvent(
            "IsUseThemeChanged",
            RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<bool>),
            typeof(ColorPicker));

        public event RoutedPropertyChangedEventHandler<bool> IsUseThemeChanged
        {
            add { this.AddHandler(IsUseThemeChangedEvent, value); }
            remove { this.RemoveHandler(IsUseThemeChangedEvent, value); }
        }

        private void OnIsUseThemeChanged(RoutedPropertyChangedEventArgs<bool> args)
        {
            this.RaiseEvent(args);
        }
        #endregion

        #region CheckThemeProperty
        /// <summary>
        /// テーマ使用のチェックの状態を取得・設定します。
        /// </summary>
        public bool? CheckTheme
        {
            get { return (bool?)GetValue(CheckThemeProperty); }
            set { SetValue(CheckThemeProperty, value); }
        }

        /// <summary>
        /// CheckThemeプロパティの定義
        /// </summary>
        public static readonly DependencyProperty CheckThemeProperty
            = DependencyProperty.Register(
            "CheckTheme",
            typeof(bool?),
            typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, OnCheckThemeChanged));

        /// <summary>
        /// The nullable value lets CheckTheme carry an indeterminate (null) state straight into
        /// ThemeButton.IsChecked.
        /// </summary>
        private static void OnCheckThemeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var control = (ColorPicker)sender;
            if (control.IsLoaded)
            {
                control.ThemeButton.IsChecked = (bool?)args.NewValue;
            }

            var e = new RoutedPropertyChangedEventArgs<bool?>((bool?)args.OldValue, (bool?)args.NewValue, CheckThemeChangedEvent);
            control.OnCheckThemeChanged(e);
        }

        public static readonly RoutedEvent CheckThemeChangedEvent = EventManager.RegisterRoutedEvent(
            "CheckThemeChanged",
            RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<bool?>),
            typeof(ColorPicker));

        public event RoutedPropertyChangedEventHandler<bool?> CheckThemeChanged
        {
            add { this.AddHandler(CheckThemeChangedEvent, value); }
            remove { this.RemoveHandler(CheckThemeChangedEvent, value); }
        }

        private void OnCheckThemeChanged(RoutedPropertyChangedEventArgs<bool?> args)
        {
            this.RaiseEvent(args);
        }
        #endregion

        /// <summary>
        /// InitializeComponent must run first so the named child parts exist before any handler
        /// touches them.
        /// </summary>
        public ColorPicker()
        {
            InitializeComponent();

            this.Loaded += ColorPicker_Loaded;
            this.LostFocus += ColorPicker_LostFocus;
        }

        /// <summary>
        /// Moving keyboard focus into CustomControl lets a later LostFocus signal that focus has
        /// left the picker. Each handler is removed before being added, so a repeated Loaded event
        /// never subscribes a handler twice.
        /// </summary>
        private void ColorPicker_Loaded(object sender, RoutedEventArgs e)
        {
            // フォーカスを内部に持たせる
            CustomControl.Focus();
            System.Windows.Input.Keyboard.Focus(CustomControl);
            CustomControl.LostFocus -= ColorPicker_LostFocus;
            CustomControl.LostFocus += ColorPicker_LostFocus;

            // The property callbacks skip child updates before loading, so CheckTheme, IsUseTheme
            // and SelectedBrush are applied here instead.
            ThemeButton.IsChecked = CheckTheme;
            if (!IsUseTheme)
            {
                ThemeButton.Visibility = Visibility.Hidden;
                ThemeLabelButton.Visibility = Visibility.Hidden;
                CustomBaseGrid.RowDefinitions[3].Height = new GridLength(0.0, GridUnitType.Pixel);
            }
            else
            {
                ThemeButton.Visibility = Visibility.Visible;
                ThemeLabelButton.Visibility = Visibility.Visible;
                CustomBaseGrid.RowDefinitions[3].Height = new GridLength(30.0, GridUnitType.Pixel);
            }

            // If SelectedBrush is null or not solid, the sliders keep their values and every
            // palette border becomes transparent without its thickness being reset.
            SolidColorBrush brush = this.SelectedBrush as SolidColorBrush;
            SetUpSliders(brush);
            foreach(var item in ColorGrid.Children)
            {
                Button c = item as Button;

                if (c != null)
                {
                    SolidColorBrush brush2 = c.Background as SolidColorBrush;
                    if (brush != null)
                    {
                        if (brush.Color.A == brush2.Color.A && brush.Color.R == brush2.Color.R && brush.Color.G == brush2.Color.G && brush.Color.B == brush2.Color.B)
                        {
                            c.BorderBrush = System.Windows.Media.Brushes.Red;
                        }
                        else
                        {
                            c.BorderBrush = System.Windows.Media.Brushes.Transparent;
                        }
                        c.ClearValue(Control.BorderThicknessProperty);
                    }
                    else
                    {
                        c.BorderBrush = System.Windows.Media.Brushes.Transparent;
                    }

                    // Removing before adding keeps exactly one Button_Click subscription per
                    // palette button across repeated loads.
                    c.Click -= Button_Click;
                    c.Click += Button_Click;
                }
            }

            // Same remove-then-add pattern for the text box, the theme buttons and the transparent
            // buttons.
            this.ColorText.TextChanged -= ColorText_TextChanged;
            this.ThemeButton.Click -= ThemeButton_Click;
            this.ThemeLabelButton.Click -= ThemeLabelButton_Click;
            this.TransparentButton.Click -= Button_Click;
            this.TransparentLabelButton.Click -= Button_Click;
            this.ColorText.TextChanged += ColorText_TextChanged;
            this.ThemeButton.Click += ThemeButton_Click;
            this.ThemeLabelButton.Click += ThemeLabelButton_Click;
            this.TransparentButton.Click += Button_Click;
            this.TransparentLabelButton.Click += Button_Click;
        }

        /// <summary>
        /// The text and slider handlers are detached while the four values are written. This stops
        /// each write from rebuilding ColorText and re-setting SelectedBrush with a half-updated
        /// colour, and the handlers are attached again afterwards. For a null brush, nothing
        /// changes and no handler is attached or detached.
        /// </summary>
        private void SetUpSliders(SolidColorBrush sBrush)
        {
            if (sBrush != null)
            {
                ColorText.TextChanged -= ColorText_TextChanged;
                this.alfaSlider.ValueChanged -= this.Slider_ValueChanged;
                this.redSlider.ValueChanged -= this.Slider_ValueChanged;
                this.greenSlider.ValueChanged -= this.Slider_ValueChanged;
                this.blueSlider.ValueChanged -= this.Slider_ValueChanged;

                this.alfaSlider.Value = sBrush.Color.A;
                this.redSlider.Value = sBrush.Color.R;
                this.greenSlider.Value = sBrush.Color.G;
                this.blueSlider.Value = sBrush.Color.B;

                ColorText.TextChanged += ColorText_TextChanged;
                this.alfaSlider.ValueChanged += this.Slider_ValueChanged;
                this.redSlider.ValueChanged += this.Slider_ValueChanged;
                this.greenSlider.ValueChanged += this.Slider_ValueChanged;
                this.blueSlider.ValueChanged += this.Slider_ValueChanged;
            }
        }

        /// <summary>
        /// Toggles CheckTheme through the lifted ! operator: true becomes false and false becomes
        /// true. A null state stays null, so a label click does nothing while the state is
        /// indeterminate.
        /// </summary>
        private void ThemeLabelButton_Click(object sender, RoutedEventArgs e)
        {
            CheckTheme = CheckTheme != null ? !CheckTheme : null;
        }

        /// <summary>
        /// Copies the checkbox state into CheckTheme. The property callback then writes the same
        /// value back to ThemeButton.
        /// </summary>
        private void ThemeButton_Click(object sender, RoutedEventArgs e)
        {
            CheckTheme = ((CheckBox)sender).IsChecked;
        }

        /// <summary>
        /// Attached both to the picker and to CustomControl. The popup closes only when IsAutoClose
        /// is set and both keyboard focus and the mouse are outside the picker, so clicking inside
        /// it keeps the popup open.
        /// </summary>
        private void ColorPicker_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsAutoClose && !this.IsKeyboardFocusWithin && !this.IsMouseOver)
            {
                Popup p = GetParentPopup(this);
                if (p != null)
                {
                    p.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Sets the sliders from the clicked button's background. Each slider whose value actually
        /// changes raises ValueChanged, so ColorText may be rewritten up to four times, passing
        /// through intermediate colours. A slider already at the target value raises nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            SolidColorBrush sBrush = b.Background as SolidColorBrush;
            alfaSlider.Value = sBrush.Color.A;
            redSlider.Value = sBrush.Color.R;
            greenSlider.Value = sBrush.Color.G;
            blueSlider.Value = sBrush.Color.B;
        }

        /// <summary>
        /// The byte casts truncate fractional slider positions, so 127.8 becomes 127.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Color c = new Color();
            c.A = (byte)alfaSlider.Value;
            c.R = (byte)redSlider.Value;
            c.G = (byte)greenSlider.Value;
            c.B = (byte)blueSlider.Value;
            ColorText.Text = c.ToString();
        }

        /// <summary>
        /// Empty text clears SelectedBrush. Non-empty text is parsed with ColorConverter, which
        /// accepts named colours and hex forms as well as the #AARRGGBB form the sliders produce.
        /// </summary>
        private void ColorText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ColorText.Text))
            {
                // Slider changes write the text in #AARRGGBB form, so sliders at 255, 255, 0, 0
                // give "#FFFF0000" and an opaque red brush. Typed text that is not yet a colour
                // leaves the selection as it is.
                try
                {
                    this.SelectedBrush = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString(ColorText.Text));
                }
                catch (System.FormatException)
                {
                }
            }
            else
            {
                this.SelectedBrush = null;
            }
        }

        /// <summary>
        /// Walks the logical Parent chain recursively and returns the first Popup found. It returns
        /// null when the chain ends without reaching one.
        /// </summary>
        private Popup GetParentPopup(FrameworkElement element)
        {
            if (element.Parent == null)
            {
                return null;
            }
            Popup res = element.Parent as Popup;
            if (res != null)
            {
                return res;
            }
            return GetParentPopup(element.Parent as FrameworkElement);
        }
    }
}
