/*
 * Fills the seal, background and line sections of the layout property popup from the currently
 * selected controls. Each method first sets a flag that is true only when at least one control is
 * selected and every one implements the matching interface (and, for background and line, has that
 * feature switched on), and returns early when it is false. Otherwise each shown property takes
 * the first control's value when all selected controls agree, and null when they differ. The line
 * section then goes on to the box and table border sections.
 */
using System;
using System.Linq;

using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.ViewModels;
using System.Windows.Media;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    public partial class LayoutPropertyPopupViewModel : ChildViewModelBase
    {
        private void SetSealPanel()
        {
            // Count() != 0 is needed because All returns true on an empty sequence, which would
            // switch the panel on and make seals[0] throw.
            IsUseSeal = SelectedControls.Count() != 0 && SelectedControls.All(c => c is ISeal);

            if (!IsUseSeal) return;

            var seals = SelectedControls.OfType<ISeal>().ToList();

            // Example: seal counts 2 and 2 give SealCount 2, while 2 and 3 give null, so the popup
            // shows a mixed value.
            SealCount = int.MinValue;
            var sealCount = seals[0].SealCount;
            if (seals.All(c => c.SealCount == sealCount))
            {
                SealCount = sealCount;
            }
            else
            {
                SealCount = null;
            }

            StringOrientation = (StringOrientation)int.MinValue;
            var stringOrientation = seals.First().StringOrientation;
            if (seals.All(c => c.StringOrientation == stringOrientation))
            {
                StringOrientation = stringOrientation;
            }
            else
            {
                StringOrientation = null;
            }
        }

        private void SetBackgroundPanel()
        {
            // Every selected control must also report IsUseBackground, so a single control with
            // its background off hides the whole background section.
            IsUseBackground = SelectedControls.Count() != 0 && SelectedControls.All(c => c is IBackground) &&
                SelectedControls.OfType<IBackground>().All(c => c.IsUseBackground);
            if (!IsUseBackground) return;

            {
                var backgrounds = SelectedControls.OfType<IBackground>().ToList();

                var bg = backgrounds.First().Background;
                // Brushes are compared as SolidColorBrush through IsBrushEquals, so agreement is
                // judged on those casts rather than on the brush references.
                if (backgrounds.All(c => IsBrushEquals(c.Background as SolidColorBrush, bg as SolidColorBrush)))
                {
                    Background = bg;
                }
                else
                {
                    Background = null;
                }

                var isUseBackgroundTheme = backgrounds.First().IsUseBackgroundTheme;
                if (backgrounds.All(c => c.IsUseBackgroundTheme == isUseBackgroundTheme))
                {
                    IsUseBackgroundTheme = isUseBackgroundTheme;
                }
                else
                {
                    IsUseBackgroundTheme = null;
                }
            }

            // The stripe flag is only reached when the background section is enabled; an early
            // return above leaves IsUseBackgroundStripe and the stripe values as they were.
            IsUseBackgroundStripe = SelectedControls.Count() != 0 && SelectedControls.All(c => c is IBackgroundStripe);
            if (!IsUseBackgroundStripe) return;

            {
                var stripes = SelectedControls.OfType<IBackgroundStripe>().ToList();

                // IsStripe is a local copy of the first control's setting, used as the value that
                // the other stripes must match.
                var IsStripe = stripes.First().BackgroundStripe.IsStripe;
                if (stripes.All(c => c.BackgroundStripe.IsStripe == IsStripe))
                {
                    IsBackgroundStripe = IsStripe;
                }
                else
                {
                    IsBackgroundStripe = null;
                }

                var stripe = stripes.First().BackgroundStripe.Stripe;
                if (stripes.All(c => IsBrushEquals(c.BackgroundStripe.Stripe as SolidColorBrush, stripe as SolidColorBrush)))
                {
                    BackgroundStripe = stripe;
                }
                else
                {
                    BackgroundStripe = null;
                }
            }
        }

        private void SetLinePanel()
        {
            // As with background, any selected line control with IsUseLine off hides the line
            // section.
            IsUseLine = SelectedControls.Count() != 0
                    && SelectedControls.All(c => c is ILineStyle)
                    && SelectedControls.OfType<ILineStyle>().All(c => c.IsUseLine);
            if (!IsUseLine) return;

            var l = SelectedControls.OfType<ILineStyle>().ToList();
            var brush = l[0].LineArgs.LineBrush;
            if (l.All(c => IsBrushEquals(c.LineArgs.LineBrush as SolidColorBrush, brush as SolidColorBrush)))
            {
                LineBrush = brush;
            }
            else
            {
                LineBrush = null;
            }

            var isUseLineTheme = l[0].LineArgs.IsUseLineTheme;
            if (l.All(c => c.LineArgs.IsUseLineTheme == isUseLineTheme))
            {
                IsUseLineTheme = isUseLineTheme;
            }
            else
            {
                IsUseLineTheme = null;
            }

            LineType = (LineType)int.MinValue;
            var lineType = l.First().LineArgs.LineType;
            // Mixed line types fall back to LineType.No rather than null, so the property always
            // holds a concrete value.
            if (l.All(c => c.LineArgs.LineType == lineType))
            {
                LineType = lineType;
            }
            else
            {
                // 空白かもしれないが何かの変更で直せるようにしておく
                LineType = Model.LineType.No;
            }

            // The border sections are only refreshed when the line section is enabled, because the
            // early return above skips both calls.
            SetBoxBorder();
            SetTableBorder();
        }
    }
}
