/*
 * A scale picker made of a combo box of preset values with two boxes laid over it: a text box that
 * shows the scale as a percentage and a number box for typing one. ScaleValue holds the scale as a
 * fraction, so 1.0 is shown as 100%. Changing ScaleValue rewrites both boxes, selects the matching
 * preset and raises the bubbling ScaleValueChanged event. Focus on the combo box or the text box
 * brings the number box to the front. When the number box loses focus, the typed percent is
 * clamped to 10–400 and written to ScaleValue, and the text box returns to the top.
 */
using System.Windows;
using Keyboard = System.Windows.Input.Keyboard;
using TraversalRequest = System.Windows.Input.TraversalRequest;
using System.Windows.Controls;
using Obtato.CommonApp.WPF.Control.Misc;
using System.Windows.Input;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents
{
    /// <summary>
    /// ScaleComboBox.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class ScaleComboBox
    {
        #region Constructor

        public ScaleComboBox()
        {
            InitializeComponent();
            // Removing each handler before adding it keeps exactly one subscription.
            Loaded -= this.ScaleComboBox_Loaded;
            Unloaded -= this.ScaleComboBox_Unloaded;
            Loaded += ScaleComboBox_Loaded;
            Unloaded += ScaleComboBox_Unloaded;
        }

        #endregion Constructor

        #region Public Properties
        public double ScaleValue
        {
            get => (double)GetValue(ScaleValueProperty);
            set => SetValue(ScaleValueProperty, value);
        }
        #endregion Public Properties

        #region Private Methods
        private void ScaleComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Both overlay boxes are made 17 narrower than the control when it is wider than 17;
            // otherwise they are as wide as the control.
            this.CustomNumBox.Width = this.ActualWidth > 17 ? this.ActualWidth - 17 : this.ActualWidth;
            this.CustomTextBox.Width = this.ActualWidth > 17 ? this.ActualWidth - 17 : this.ActualWidth;
        }

        private void ScaleComboBox_Unloaded(object sender, RoutedEventArgs e)
        {
            this.CustomNumBox.LostFocus -= this.CustomNumBox_LostFocus;
            Obtato.Seikyu.PresentationCore.Controls.WindowResouceHelper.RemoveChildsBindings(this);
            Obtato.Seikyu.PresentationCore.Controls.WindowResouceHelper.RemoveChildren(this);
            DataContext = null;
        }

        private static void OnScaleValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is ScaleComboBox uc))
            {
                return;
            }

            // Where the culture writes a decimal point and a trailing %, P1 turns 1.25 into 125.0%
            // and the replace trims it to 125%, while 1.255 stays 125.5%.
            uc.CustomTextBox.Text = string.Format("{0:P1}", args.NewValue);
            uc.CustomTextBox.Text = uc.CustomTextBox.Text.Replace(".0%", "%");
            if (decimal.TryParse(args.NewValue.ToString(), out decimal cha))
            {
                // isSetting is true during this programmatic selection, so
                // CustomComboBox_SelectionChanged returns without writing the value back.
                uc.isSetting = true;
                uc.CustomComboBox.SelectedValue = double.Parse(cha.ToString());
                uc.isSetting = false;
                uc.CustomNumBox.Value = cha * 100;
                if (uc.CustomNumBox.Value == 100 && uc.CustomNumBox.Value != null)
                {
                    uc.CustomNumBox.Value = 100.0m;
                }

                // Whole values are shown with one decimal: 1.25 gives 125.00, which becomes 125
                // and then 125.0. Values with a fractional part keep their full decimal text.
                string value = uc.CustomNumBox.Value % 1 == 0
                    ? uc.CustomNumBox.Value.ToString().Replace(".00", "").Replace(".0", "") + ".0"
                    : uc.CustomNumBox.Value.ToString();
                uc.CustomNumBox.Text = value;
                uc.CustomNumBox.BackupText = value;
            }

            // The routed event carries the old and new fractions and bubbles up from this control.
            var e = new RoutedPropertyChangedEventArgs<double>((double)args.OldValue, (double)args.NewValue, ScaleValueChangedEvent);

            uc.OnScaleValueChanged(e);
        }

        public event RoutedPropertyChangedEventHandler<double> ScaleValueChanged
        {
            add => AddHandler(ScaleValueChangedEvent, value);
            remove => RemoveHandler(ScaleValueChangedEvent, value);
        }

        protected virtual void OnScaleValueChanged(RoutedPropertyChangedEventArgs<double> args)
        {
            RaiseEvent(args);
        }
        #endregion Private Methods

        #region Private Members

        private bool isSetting;

        #endregion Private Members

        #region Private Events
        /// <summary>
        /// The default scale is 0.0, and every change goes through OnScaleValueChanged.
        /// </summary>
        public static readonly DependencyProperty ScaleValueProperty =
            DependencyProperty.Register("ScaleValue", typeof(double),
                typeof(ScaleComboBox), new FrameworkPropertyMetadata(0.0, OnScaleValueChanged));

        // Using a RoutedEvent
        public static readonly RoutedEvent ScaleValueChangedEvent =
        EventManager.RegisterRoutedEvent("ScaleValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>),
            typeof(ScaleComboBox));

        #endregion Private Events

        #region Private Event Methods
        private void CustomComboBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // When focus comes from an element whose exact type is NumBoxBase, it moves on to the
            // previous element instead of opening the editor.
            if (e.OldFocus != null && e.OldFocus.GetType() == typeof(NumBoxBase))
            {
                FocusNavigationDirection focusDirection = FocusNavigationDirection.Previous;

                this.CustomComboBox.MoveFocus(new TraversalRequest(focusDirection));
            }
            else
            {
                // An opacity of 1 means the number box is already in front for editing, so nothing
                // changes.
                if (CustomNumBox.Opacity == 1)
                {
                    return;
                }

                Panel.SetZIndex(CustomTextBox, 20);
                Panel.SetZIndex(CustomNumBox, 30);
                CustomTextBox.Visibility = Visibility.Hidden;
                CustomNumBox.Opacity = 1;
                CustomNumBox.Focus();
                Keyboard.Focus(CustomNumBox);
                CustomNumBox.LostFocus -= this.CustomNumBox_LostFocus;
                CustomNumBox.LostFocus += this.CustomNumBox_LostFocus;
            }
        }

        private void CustomTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            Panel.SetZIndex(CustomTextBox, 20);
            Panel.SetZIndex(CustomNumBox, 30);
            CustomTextBox.Visibility = Visibility.Hidden;
            CustomNumBox.Opacity = 1;
            CustomNumBox.Focus();
            Keyboard.Focus(CustomNumBox);
            CustomNumBox.LostFocus -= this.CustomNumBox_LostFocus;
            CustomNumBox.LostFocus += this.CustomNumBox_LostFocus;
        }

        private void CustomNumBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
            {
                return;
            }

            if (CustomNumBox.Value != null)
            {
                // Typed percentages are clamped: 500 becomes 400, which sets ScaleValue to 4.0.
                // Setting ScaleValue runs OnScaleValueChanged, which rewrites both boxes.
                if (CustomNumBox.Value > 400)
                {
                    CustomNumBox.Value = 400;
                }
                else if (CustomNumBox.Value < 10)
                {
                    CustomNumBox.Value = 10;
                }

                double value = 1.0;
                if (double.TryParse(CustomNumBox.Value.ToString(), out value))
                {
                    ScaleValue = value / 100.0;
                }
            }
            else
            {
                // An empty number box is refilled from the current ScaleValue, and ScaleValue
                // itself is left unchanged.
                if (decimal.TryParse(ScaleValue.ToString(), out decimal cha))
                {
                    CustomNumBox.Value = cha * 100;
                }
            }

            // Returns to display mode: the text box is visible and on top, the number box is
            // transparent, and the handler stays detached until the next edit starts.
            Panel.SetZIndex(CustomTextBox, 30);
            Panel.SetZIndex(CustomNumBox, 20);
            CustomTextBox.Visibility = Visibility.Visible;
            CustomNumBox.Opacity = 0;
            CustomNumBox.LostFocus -= this.CustomNumBox_LostFocus;
        }

        private void CustomComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsLoaded)
            {
                return;
            }

            // A selection made while isSetting is true comes from OnScaleValueChanged and is not
            // written back.
            if (CustomComboBox.SelectedValue == null || isSetting)
            {
                return;
            }

            // A preset picked by the user sets ScaleValue and puts the control back in display
            // mode, the same as when editing ends.
            ScaleValue = (double)CustomComboBox.SelectedValue;
            CustomNumBox.Focus();
            Keyboard.Focus(CustomNumBox);
            Panel.SetZIndex(CustomTextBox, 30);
            Panel.SetZIndex(CustomNumBox, 20);
            CustomTextBox.Visibility = Visibility.Visible;
            CustomNumBox.Opacity = 0;
            CustomNumBox.LostFocus -= this.CustomNumBox_LostFocus;
        }
        #endregion Private Event Methods
    }
}
