/*
 * Holds the popup's border, text, position, size, page, image and form settings as properties a
 * view can bind to, each backed by a field declared elsewhere in this partial class. Every setter
 * except IsUseFontTheme's first compares the incoming value with its field and returns quietly
 * when they are equal, so a binding that writes back an unchanged value raises nothing. Changed
 * hooks run after the field is stored, Changing hooks run before it with the old and new values,
 * and the property-changed notification is always raised last. SystemFontFamilies builds a
 * filtered font list once and caches it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// 罫線、画像などのレイアウトを指定するポップアップのViewModel
    /// </summary>
    public partial class LayoutPropertyPopupViewModel : ChildViewModelBase
    {
        #region TopLineType

        /// <summary>
        /// A null LineType? counts as a value of its own. Going from null to any line type, or from
        /// any line type back to null, passes the inequality check and notifies, while assigning
        /// null twice notifies only once.
        /// </summary>
        public LineType? TopLineType
        {
            get { return _topLineType; }
            set
            {
                if (_topLineType != value)
                {
                    _topLineType = value;
                    // Raised after the field is written, so a handler that reads TopLineType sees
                    // the new value. The event-args object is passed from a field rather than
                    // created on each change.
                    NotifyPropertyChanged(_topLineTypeChangeArgs);
                }
            }
        }

        #endregion

        #region IsSetRightLine

        /// <summary>
        /// Toggling this flag runs OnIsSetRightLineChanged before listeners hear about it. If the
        /// hook assigns other properties through their setters, their notifications are raised
        /// ahead of this one.
        /// </summary>
        public bool IsSetRightLine
        {
            get { return _isSetRightLine; }
            set
            {
                if (_isSetRightLine != value)
                {
                    _isSetRightLine = value;
                    // The field already holds the new value here, so the hook can read
                    // IsSetRightLine instead of taking it as a parameter.
                    OnIsSetRightLineChanged();
                    NotifyPropertyChanged(_isSetRightLineChangeArgs);
                }
            }
        }

        #endregion

        #region RightLineBrush

        /// <summary>
        /// Brush does not overload the equality operators, so this check compares references.
        /// Assigning a different Brush instance with the same color still counts as a change and
        /// notifies; reassigning the same instance does not.
        /// </summary>
        public Brush RightLineBrush
        {
            get { return _rightLineBrush; }
            set
            {
                if (_rightLineBrush != value)
                {
                    _rightLineBrush = value;
                    NotifyPropertyChanged(_rightLineBrushChangeArgs);
                }
            }
        }

        #endregion

        #region RightLineType

        /// <summary>
        /// Same nullable rule as TopLineType: moving between null and a line type notifies, and
        /// repeating the current value does nothing.
        /// </summary>
        public LineType? RightLineType
        {
            get { return _rightLineType; }
            set
            {
                if (_rightLineType != value)
                {
                    _rightLineType = value;
                    NotifyPropertyChanged(_rightLineTypeChangeArgs);
                }
            }
        }

        #endregion

        #region IsSetBottomLine

        /// <summary>
        /// Follows the same order as IsSetRightLine: field, then OnIsSetBottomLineChanged, then
        /// notification. A binding refreshed by the notification therefore already sees whatever
        /// the hook changed.
        /// </summary>
        public bool IsSetBottomLine
        {
            get { return _isSetBottomLine; }
            set
            {
                if (_isSetBottomLine != value)
                {
                    _isSetBottomLine = value;
                    OnIsSetBottomLineChanged();
                    NotifyPropertyChanged(_isSetBottomLineChangeArgs);
                }
            }
        }

        #endregion

        #region BottomLineBrush

        /// <summary>
        /// Compared by reference like the other line brushes, so only a different instance triggers
        /// the notification.
        /// </summary>
        public Brush BottomLineBrush
        {
            get { return _bottomLineBrush; }
            set
            {
                if (_bottomLineBrush != value)
                {
                    _bottomLineBrush = value;
                    NotifyPropertyChanged(_bottomLineBrushChangeArgs);
                }
            }
        }

        #endregion

        #region BottomLineType

        /// <summary>
        /// A line type of null is stored and reported like any other value; no hook runs for line
        /// type changes.
        /// </summary>
        public LineType? BottomLineType
        {
            get { return _bottomLineType; }
            set
            {
                if (_bottomLineType != value)
                {
                    _bottomLineType = value;
                    NotifyPropertyChanged(_bottomLineTypeChangeArgs);
                }
            }
        }

        #endregion

        #region IsSetTopLeftCornerLine

        /// <summary>
        /// The four corner lines each keep a flag, a brush and a line type, and each flag has its
        /// own Changed hook. The hook runs before the flag's notification, in the same order as the
        /// edge lines.
        /// </summary>
        public bool IsSetTopLeftCornerLine
        {
            get { return _isSetTopLeftCornerLine; }
            set
            {
                if (_isSetTopLeftCornerLine != value)
                {
                    _isSetTopLeftCornerLine = value;
                    // Runs only on a real change, so setting the same flag twice calls the hook
                    // once.
                    OnIsSetTopLeftCornerLineChanged();
                    NotifyPropertyChanged(_isSetTopLeftCornerLineChangeArgs);
                }
            }
        }

        #endregion

        #region TopLeftCornerLineBrush

        /// <summary>
        /// A new Brush instance notifies even when it paints the same color as the old one.
        /// </summary>
        public Brush TopLeftCornerLineBrush
        {
            get { return _topLeftCornerLineBrush; }
            set
            {
                if (_topLeftCornerLineBrush != value)
                {
                    _topLeftCornerLineBrush = value;
                    NotifyPropertyChanged(_topLeftCornerLineBrushChangeArgs);
                }
            }
        }

        #endregion

        #region TopLeftCornerLineType

        /// <summary>
        /// Moving between null and a line type notifies; no hook runs for line type changes.
        /// </summary>
        public LineType? TopLeftCornerLineType
        {
            get { return _topLeftCornerLineType; }
            set
            {
                if (_topLeftCornerLineType != value)
                {
                    _topLeftCornerLineType = value;
                    NotifyPropertyChanged(_topLeftCornerLineTypeChangeArgs);
                }
            }
        }

        #endregion

        #region IsSetTopRightCornerLine

        /// <summary>
        /// Same flag, hook, notification order as the other corners. The hook sees the new value
        /// through the property.
        /// </summary>
        public bool IsSetTopRightCornerLine
        {
            get { return _isSetTopRightCornerLine; }
            set
            {
                if (_isSetTopRightCornerLine != value)
                {
                    _isSetTopRightCornerLine = value;
                    OnIsSetTopRightCornerLineChanged();
                    NotifyPropertyChanged(_isSetTopRightCornerLineChangeArgs);
                }
            }
        }

        #endregion

        #region TopRightCornerLineBrush

        /// <summary>
        /// Reference comparison, as for the other corner brushes.
        /// </summary>
        public Brush TopRightCornerLineBrush
        {
            get { return _topRightCornerLineBrush; }
            set
            {
                if (_topRightCornerLineBrush != value)
                {
                    _topRightCornerLineBrush = value;
                    NotifyPropertyChanged(_topRightCornerLineBrushChangeArgs);
                }
            }
        }

        #endregion

        #region TopRightCornerLineType

        /// <summary>
        /// Nullable comparison: null to a type, or a type to null, notifies.
        /// </summary>
        public LineType? TopRightCornerLineType
        {
            get { return _topRightCornerLineType; }
            set
            {
                if (_topRightCornerLineType != value)
                {
                    _topRightCornerLineType = value;
                    NotifyPropertyChanged(_topRightCornerLineTypeChangeArgs);
                }
            }
        }

        #endregion

        #region IsSetBottomRightCornerLine

        /// <summary>
        /// Only a true/false flip reaches OnIsSetBottomRightCornerLineChanged; equal assignments
        /// stop at the guard.
        /// </summary>
        public bool IsSetBottomRightCornerLine
        {
            get { return _isSetBottomRightCornerLine; }
            set
            {
                if (_isSetBottomRightCornerLine != value)
                {
                    _isSetBottomRightCornerLine = value;
                    OnIsSetBottomRightCornerLineChanged();
                    NotifyPropertyChanged(_isSetBottomRightCornerLineChangeArgs);
                }
            }
        }

        #endregion

        #region BottomRightCornerLineBrush

        /// <summary>
        /// Reference comparison, as for the other corner brushes.
        /// </summary>
        public Brush BottomRightCornerLineBrush
        {
            get { return _bottomRightCornerLineBrush; }
            set
            {
                if (_bottomRightCornerLineBrush != value)
                {
                    _bottomRightCornerLineBrush = value;
                    NotifyPropertyChanged(_bottomRightCornerLineBrushChangeArgs);
                }
            }
        }

        #endregion

        #region BottomRightCornerLineType

        /// <summary>
        /// Nullable comparison, as for the other corner line types.
        /// </summary>
        public LineType? BottomRightCornerLineType
        {
            get { return _bottomRightCornerLineType; }
            set
            {
                if (_bottomRightCornerLineType != value)
                {
                    _bottomRightCornerLineType = value;
                    NotifyPropertyChanged(_bottomRightCornerLineTypeChangeArgs);
                }
            }
        }

        #endregion

        #region IsSetBottomLeftCornerLine

        /// <summary>
        /// Last of the four corner flags. It keeps the same order: store, hook, notify.
        /// </summary>
        public bool IsSetBottomLeftCornerLine
        {
            get { return _isSetBottomLeftCornerLine; }
            set
            {
                if (_isSetBottomLeftCornerLine != value)
                {
                    _isSetBottomLeftCornerLine = value;
                    OnIsSetBottomLeftCornerLineChanged();
                    NotifyPropertyChanged(_isSetBottomLeftCornerLineChangeArgs);
                }
            }
        }

        #endregion

        #region BottomLeftCornerLineBrush

        /// <summary>
        /// Reference comparison, as for the other corner brushes.
        /// </summary>
        public Brush BottomLeftCornerLineBrush
        {
            get { return _bottomLeftCornerLineBrush; }
            set
            {
                if (_bottomLeftCornerLineBrush != value)
                {
                    _bottomLeftCornerLineBrush = value;
                    NotifyPropertyChanged(_bottomLeftCornerLineBrushChangeArgs);
                }
            }
        }

        #endregion

        #region BottomLeftCornerLineType

        /// <summary>
        /// Nullable comparison, as for the other corner line types.
        /// </summary>
        public LineType? BottomLeftCornerLineType
        {
            get { return _bottomLeftCornerLineType; }
            set
            {
                if (_bottomLeftCornerLineType != value)
                {
                    _bottomLeftCornerLineType = value;
                    NotifyPropertyChanged(_bottomLeftCornerLineTypeChangeArgs);
                }
            }
        }

        #endregion

        #region IsSetVerticalLine

        /// <summary>
        /// This flag has a Changed hook, unlike IsUseVerticalLine just below. Only this one
        /// triggers extra work when it flips.
        /// </summary>
        public bool IsSetVerticalLine
        {
            get { return _isSetVerticalLine; }
            set
            {
                if (_isSetVerticalLine != value)
                {
                    _isSetVerticalLine = value;
                    OnIsSetVerticalLineChanged();
                    NotifyPropertyChanged(_isSetVerticalLineChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseVerticalLine

        /// <summary>
        /// Changing this flag runs no hook; the only effect here is the notification.
        /// </summary>
        public bool IsUseVerticalLine
        {
            get { return _isUseVerticalLine; }
            set
            {
                if (_isUseVerticalLine != value)
                {
                    _isUseVerticalLine = value;
                    NotifyPropertyChanged(_isUseVerticalLineChangeArgs);
                }
            }
        }

        #endregion

        #region VerticalLineBrush

        /// <summary>
        /// A distinct Brush instance counts as a change even with equal color.
        /// </summary>
        public Brush VerticalLineBrush
        {
            get { return _verticalLineBrush; }
            set
            {
                if (_verticalLineBrush != value)
                {
                    _verticalLineBrush = value;
                    NotifyPropertyChanged(_verticalLineBrushChangeArgs);
                }
            }
        }

        #endregion

        #region VerticalLineType

        /// <summary>
        /// Null and each line type are distinct values for the guard.
        /// </summary>
        public LineType? VerticalLineType
        {
            get { return _verticalLineType; }
            set
            {
                if (_verticalLineType != value)
                {
                    _verticalLineType = value;
                    NotifyPropertyChanged(_verticalLineTypeChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseTableBorder

        /// <summary>
        /// A plain bool with no hook: the setter only stores the value and notifies.
        /// </summary>
        public bool IsUseTableBorder
        {
            get { return _isUseTableBorder; }
            set
            {
                if (_isUseTableBorder != value)
                {
                    _isUseTableBorder = value;
                    NotifyPropertyChanged(_isUseTableBorderChangeArgs);
                }
            }
        }

        #endregion

        #region IsSetHeaderBottomLine

        /// <summary>
        /// The header, item and footer lines reuse the edge-line scheme: a flag with a Changed
        /// hook, plus a brush and a nullable line type without hooks.
        /// </summary>
        public bool IsSetHeaderBottomLine
        {
            get { return _isSetHeaderBottomLine; }
            set
            {
                if (_isSetHeaderBottomLine != value)
                {
                    _isSetHeaderBottomLine = value;
                    OnIsSetHeaderBottomLineChanged();
                    NotifyPropertyChanged(_isSetHeaderBottomLineChangeArgs);
                }
            }
        }

        #endregion

        #region HeaderBottomLineBrush

        /// <summary>
        /// Reference comparison, so reassigning the same brush object is ignored.
        /// </summary>
        public Brush HeaderBottomLineBrush
        {
            get { return _headerBottomLineBrush; }
            set
            {
                if (_headerBottomLineBrush != value)
                {
                    _headerBottomLineBrush = value;
                    NotifyPropertyChanged(_headerBottomLineBrushChangeArgs);
                }
            }
        }

        #endregion

        #region HeaderBottomLineType

        /// <summary>
        /// Nullable comparison: setting null over null does nothing.
        /// </summary>
        public LineType? HeaderBottomLineType
        {
            get { return _headerBottomLineType; }
            set
            {
                if (_headerBottomLineType != value)
                {
                    _headerBottomLineType = value;
                    NotifyPropertyChanged(_headerBottomLineTypeChangeArgs);
                }
            }
        }

        #endregion

        #region IsSetItemHorizontalLine

        /// <summary>
        /// OnIsSetItemHorizontalLineChanged runs only when the flag actually flips, before the
        /// notification.
        /// </summary>
        public bool IsSetItemHorizontalLine
        {
            get { return _isSetItemHorizontalLine; }
            set
            {
                if (_isSetItemHorizontalLine != value)
                {
                    _isSetItemHorizontalLine = value;
                    OnIsSetItemHorizontalLineChanged();
                    NotifyPropertyChanged(_isSetItemHorizontalLineChangeArgs);
                }
            }
        }

        #endregion

        #region ItemHorizontalLineBrush

        /// <summary>
        /// Reference comparison, as for the other line brushes.
        /// </summary>
        public Brush ItemHorizontalLineBrush
        {
            get { return _itemHorizontalLineBrush; }
            set
            {
                if (_itemHorizontalLineBrush != value)
                {
                    _itemHorizontalLineBrush = value;
                    NotifyPropertyChanged(_itemHorizontalLineBrushChangeArgs);
                }
            }
        }

        #endregion

        #region ItemHorizontalLineType

        /// <summary>
        /// Nullable comparison, as for the other line types.
        /// </summary>
        public LineType? ItemHorizontalLineType
        {
            get { return _itemHorizontalLineType; }
            set
            {
                if (_itemHorizontalLineType != value)
                {
                    _itemHorizontalLineType = value;
                    NotifyPropertyChanged(_itemHorizontalLineTypeChangeArgs);
                }
            }
        }

        #endregion

        #region IsSetFooterTopLine

        /// <summary>
        /// Same store, hook, notify order as the other IsSet flags.
        /// </summary>
        public bool IsSetFooterTopLine
        {
            get { return _isSetFooterTopLine; }
            set
            {
                if (_isSetFooterTopLine != value)
                {
                    _isSetFooterTopLine = value;
                    OnIsSetFooterTopLineChanged();
                    NotifyPropertyChanged(_isSetFooterTopLineChangeArgs);
                }
            }
        }

        #endregion

        #region FooterTopLineBrush

        /// <summary>
        /// Reference comparison, as for the other line brushes.
        /// </summary>
        public Brush FooterTopLineBrush
        {
            get { return _footerTopLineBrush; }
            set
            {
                if (_footerTopLineBrush != value)
                {
                    _footerTopLineBrush = value;
                    NotifyPropertyChanged(_footerTopLineBrushChangeArgs);
                }
            }
        }

        #endregion

        #region FooterTopLineType

        /// <summary>
        /// Nullable comparison, as for the other line types.
        /// </summary>
        public LineType? FooterTopLineType
        {
            get { return _footerTopLineType; }
            set
            {
                if (_footerTopLineType != value)
                {
                    _footerTopLineType = value;
                    NotifyPropertyChanged(_footerTopLineTypeChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseLeftLineTheme

        /// <summary>
        /// Three-state flag: true, false and null are distinct, so moving between false and null
        /// notifies just as moving between true and false does. None of the line theme flags has a
        /// hook.
        /// </summary>
        public bool? IsUseLeftLineTheme
        {
            get { return _isUseLeftLineTheme; }
            set
            {
                if (_isUseLeftLineTheme != value)
                {
                    _isUseLeftLineTheme = value;
                    NotifyPropertyChanged(_isUseLeftLineThemeChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseTopLineTheme

        /// <summary>
        /// Three-state like the other line theme flags; only the notification follows a change.
        /// </summary>
        public bool? IsUseTopLineTheme
        {
            get { return _isUseTopLineTheme; }
            set
            {
                if (_isUseTopLineTheme != value)
                {
                    _isUseTopLineTheme = value;
                    NotifyPropertyChanged(_isUseTopLineThemeChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseRightLineTheme

        /// <summary>
        /// Three-state; assigning the current value, null included, raises nothing.
        /// </summary>
        public bool? IsUseRightLineTheme
        {
            get { return _isUseRightLineTheme; }
            set
            {
                if (_isUseRightLineTheme != value)
                {
                    _isUseRightLineTheme = value;
                    NotifyPropertyChanged(_isUseRightLineThemeChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseBottomLineTheme

        /// <summary>
        /// Three-state; a change only notifies.
        /// </summary>
        public bool? IsUseBottomLineTheme
        {
            get { return _isUseBottomLineTheme; }
            set
            {
                if (_isUseBottomLineTheme != value)
                {
                    _isUseBottomLineTheme = value;
                    NotifyPropertyChanged(_isUseBottomLineThemeChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseTopLeftCornerLineTheme

        /// <summary>
        /// Three-state; the corner theme flags behave like the edge ones.
        /// </summary>
        public bool? IsUseTopLeftCornerLineTheme
        {
            get { return _isUseTopLeftCornerLineTheme; }
            set
            {
                if (_isUseTopLeftCornerLineTheme != value)
                {
                    _isUseTopLeftCornerLineTheme = value;
                    NotifyPropertyChanged(_isUseTopLeftCornerLineThemeChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseTopRightCornerLineTheme

        /// <summary>
        /// Three-state; a change only notifies.
        /// </summary>
        public bool? IsUseTopRightCornerLineTheme
        {
            get { return _isUseTopRightCornerLineTheme; }
            set
            {
                if (_isUseTopRightCornerLineTheme != value)
                {
                    _isUseTopRightCornerLineTheme = value;
                    NotifyPropertyChanged(_isUseTopRightCornerLineThemeChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseBottomRightCornerLineTheme

        /// <summary>
        /// Three-state; a change only notifies.
        /// </summary>
        public bool? IsUseBottomRightCornerLineTheme
        {
            get { return _isUseBottomRightCornerLineTheme; }
            set
            {
                if (_isUseBottomRightCornerLineTheme != value)
                {
                    _isUseBottomRightCornerLineTheme = value;
                    NotifyPropertyChanged(_isUseBottomRightCornerLineThemeChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseBottomLeftCornerLineTheme

        /// <summary>
        /// Three-state; a change only notifies.
        /// </summary>
        public bool? IsUseBottomLeftCornerLineTheme
        {
            get { return _isUseBottomLeftCornerLineTheme; }
            set
            {
                if (_isUseBottomLeftCornerLineTheme != value)
                {
                    _isUseBottomLeftCornerLineTheme = value;
                    NotifyPropertyChanged(_isUseBottomLeftCornerLineThemeChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseVerticalLineTheme

        /// <summary>
        /// Three-state; a change only notifies.
        /// </summary>
        public bool? IsUseVerticalLineTheme
        {
            get { return _isUseVerticalLineTheme; }
            set
            {
                if (_isUseVerticalLineTheme != value)
                {
                    _isUseVerticalLineTheme = value;
                    NotifyPropertyChanged(_isUseVerticalLineThemeChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseHeaderBottomLineTheme

        /// <summary>
        /// Three-state; a change only notifies.
        /// </summary>
        public bool? IsUseHeaderBottomLineTheme
        {
            get { return _isUseHeaderBottomLineTheme; }
            set
            {
                if (_isUseHeaderBottomLineTheme != value)
                {
                    _isUseHeaderBottomLineTheme = value;
                    NotifyPropertyChanged(_isUseHeaderBottomLineThemeChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseItemHorizontalLineTheme

        /// <summary>
        /// Three-state; a change only notifies.
        /// </summary>
        public bool? IsUseItemHorizontalLineTheme
        {
            get { return _isUseItemHorizontalLineTheme; }
            set
            {
                if (_isUseItemHorizontalLineTheme != value)
                {
                    _isUseItemHorizontalLineTheme = value;
                    NotifyPropertyChanged(_isUseItemHorizontalLineThemeChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseFooterTopLineTheme

        /// <summary>
        /// Last of the line theme flags, with the same three-state guard and no hook.
        /// </summary>
        public bool? IsUseFooterTopLineTheme
        {
            get { return _isUseFooterTopLineTheme; }
            set
            {
                if (_isUseFooterTopLineTheme != value)
                {
                    _isUseFooterTopLineTheme = value;
                    NotifyPropertyChanged(_isUseFooterTopLineThemeChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseTextStyle

        /// <summary>
        /// A plain bool with no hook. It is separate from the nullable font flags below, which each
        /// have hooks.
        /// </summary>
        public bool IsUseTextStyle
        {
            get { return _isUseTextStyle; }
            set
            {
                if (_isUseTextStyle != value)
                {
                    _isUseTextStyle = value;
                    NotifyPropertyChanged(_isUseTextStyleChangeArgs);
                }
            }
        }

        #endregion

        #region SystemFontFamilies

        /// <summary>
        /// システムフォントファミリー
        /// </summary>
        public IEnumerable<FontFamily> SystemFontFamilies
        {
            // Builds the list on the first read and returns the cached list afterwards. Because
            // the cache test also checks for zero items, a read that produced an empty list is
            // redone on the next read instead of being cached.
            get
            {
                // Composite family names that are kept even when no glyph typeface can be obtained
                // for them. The array is built on every read, including reads answered from the
                // cache.
                ReadOnlyCollection<string> isInstalled = Array.AsReadOnly(new string[]
                {
                    "Global Monospace",
                    "Global Sans Serif",
                    "Global Serif",
                    "Global User Interface"
                });

                // Once the cache holds at least one family, the same list instance is returned, so
                // fonts installed or removed after that first successful read are not reflected.
                if (_systemFontFamilies == null || _systemFontFamilies.Count() == 0)
                {
                    // Filled locally and assigned to the cache only after the loop ends. The field
                    // never points at a partly built list.
                    List<FontFamily> systemFontFamilies = new List<FontFamily>();

                    // Keeps the enumeration order of Fonts.SystemFontFamilies; families that fail
                    // both tests are simply left out.
                    foreach (FontFamily fontFamily in Fonts.SystemFontFamilies)
                    {
                        try
                        {
                            // Only the normal style, weight and stretch face is probed, so whether
                            // a family qualifies depends on that one face.
                            Typeface typeface = new Typeface(fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
                            GlyphTypeface glyphTypeface;

                            // TryGetGlyphTypeface reports failure through its return value.
                            // Families it rejects fall through to the name test below rather than
                            // being dropped at once.
                            if (typeface.TryGetGlyphTypeface(out glyphTypeface))
                            {
                                systemFontFamilies.Add(fontFamily);
                                continue;
                            }
                            else if (isInstalled.Contains(fontFamily.FamilyNames.Values.ElementAt(0)))
                            {
                                // Reached only after the glyph test failed. The first entry of
                                // FamilyNames.Values must match one of the four names exactly,
                                // including case, because ReadOnlyCollection<string>.Contains uses
                                // default string equality; otherwise the family is dropped.
                                systemFontFamilies.Add(fontFamily);
                                continue;
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception while probing, including ElementAt(0) on a family with
                            // no names, skips that family instead of ending the whole scan.
                            continue;
                        }
                    }
                    // Stored only here, after every family has been tried. If nothing qualified,
                    // the empty list causes a full rescan on the next read.
                    _systemFontFamilies = systemFontFamilies;
                }

                // Returns the cached list itself rather than a copy, so callers share one instance
                // across reads.
                return _systemFontFamilies;
            }
        }

        #endregion

        #region FontFamily

        /// <summary>
        /// OnFontFamilyChanged runs before the notification, once per real change; setting the same
        /// family again stops at the guard.
        /// </summary>
        public FontFamily FontFamily
        {
            get { return _fontFamily; }
            set
            {
                if (_fontFamily != value)
                {
                    _fontFamily = value;
                    OnFontFamilyChanged();
                    NotifyPropertyChanged(_fontFamilyChangeArgs);
                }
            }
        }

        #endregion

        #region FontSizes

        /// <summary>
        /// フォントサイズ一覧
        /// </summary>
        public ObservableCollection<double> FontSizes
        {
            // Has no setter, so the collection instance exposed here never changes through this
            // property and no property notification is raised for it. Bound views follow the
            // ObservableCollection's own item notifications instead.
            get { return _fontSizes; }
        }

        #endregion

        #region FontSize

        /// <summary>
        /// Uses a Changing hook rather than a Changed one, so the hook can compare both sizes
        /// before the new one is stored.
        /// </summary>
        public double? FontSize
        {
            get { return _fontSize; }
            set
            {
                if (_fontSize != value)
                {
                    // Called while the field still holds the old value, so inside the hook
                    // FontSize returns the old size. For example, changing from 10.5 to 12 calls
                    // the hook with 10.5 and 12 and only then stores 12; changing from null to 12
                    // passes null and 12.
                    OnFontSizeChanging(_fontSize, value);
                    _fontSize = value;
                    NotifyPropertyChanged(_fontSizeChangeArgs);
                }
            }
        }

        #endregion

        #region IsBold

        /// <summary>
        /// Nullable bool: null is a state of its own, so going from null to false runs
        /// OnIsBoldChanged and notifies.
        /// </summary>
        public bool? IsBold
        {
            get { return _isBold; }
            set
            {
                if (_isBold != value)
                {
                    _isBold = value;
                    OnIsBoldChanged();
                    NotifyPropertyChanged(_isBoldChangeArgs);
                }
            }
        }

        #endregion

        #region IsItalic

        /// <summary>
        /// Same three-state guard and hook order as IsBold.
        /// </summary>
        public bool? IsItalic
        {
            get { return _isItalic; }
            set
            {
                if (_isItalic != value)
                {
                    _isItalic = value;
                    OnIsItalicChanged();
                    NotifyPropertyChanged(_isItalicChangeArgs);
                }
            }
        }

        #endregion

        #region IsUnderline

        /// <summary>
        /// Same three-state guard and hook order as IsBold.
        /// </summary>
        public bool? IsUnderline
        {
            get { return _isUnderline; }
            set
            {
                if (_isUnderline != value)
                {
                    _isUnderline = value;
                    OnIsUnderlineChanged();
                    NotifyPropertyChanged(_isUnderlineChangeArgs);
                }
            }
        }

        #endregion

        #region HorizontalAlignment

        /// <summary>
        /// Qualified with the model namespace because System.Windows, also imported, defines a
        /// HorizontalAlignment of its own. The nullable value lets null count as a change, and the
        /// hook runs before the notification.
        /// </summary>
        public Obtato.Seikyu.Model.HorizontalAlignment? HorizontalAlignment
        {
            get { return _horizontalAlignment; }
            set
            {
                if (_horizontalAlignment != value)
                {
                    _horizontalAlignment = value;
                    OnHorizontalAlignmentChanged();
                    NotifyPropertyChanged(_horizontalAlignmentChangeArgs);
                }
            }
        }

        #endregion

        #region VerticalAlignment

        /// <summary>
        /// Qualified for the same reason as HorizontalAlignment; null counts as a distinct value,
        /// and the hook runs before the notification.
        /// </summary>
        public Obtato.Seikyu.Model.VerticalAlignment? VerticalAlignment
        {
            get { return _verticalAlignment; }
            set
            {
                if (_verticalAlignment != value)
                {
                    _verticalAlignment = value;
                    OnVerticalAlignmentChanged();
                    NotifyPropertyChanged(_verticalAlignmentChangeArgs);
                }
            }
        }

        #endregion

        #region Foreground

        /// <summary>
        /// Compared by reference, so a new Brush instance of the same color still runs
        /// OnForegroundChanged and notifies.
        /// </summary>
        public Brush Foreground
        {
            get { return _foreground; }
            set
            {
                if (_foreground != value)
                {
                    _foreground = value;
                    OnForegroundChanged();
                    NotifyPropertyChanged(_foregroundChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseFontTheme

        /// <summary>
        /// The only setter in this class without an equality guard.
        /// </summary>
        public bool? IsUseFontTheme
        {
            get { return _isUseFontTheme; }
            set
            {
                // Because nothing is compared first, assigning the current value again, for
                // example true over true, still runs OnIsUseFontThemeChanged and raises the
                // notification. Code that sets this repeatedly triggers the hook each time.
                _isUseFontTheme = value;
                OnIsUseFontThemeChanged();
                NotifyPropertyChanged(_isUseFontThemeChangeArgs);
            }
        }

        #endregion

        #region IsUseLayout

        /// <summary>
        /// A plain bool without a hook; a change only notifies.
        /// </summary>
        public bool IsUseLayout
        {
            get { return _isUseLayout; }
            set
            {
                if (_isUseLayout != value)
                {
                    _isUseLayout = value;
                    NotifyPropertyChanged(_isUseLayoutChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseCoordinate

        /// <summary>
        /// A plain bool without a hook; a change only notifies.
        /// </summary>
        public bool IsUseCoordinate
        {
            get { return _isUseCoordinate; }
            set
            {
                if (_isUseCoordinate != value)
                {
                    _isUseCoordinate = value;
                    NotifyPropertyChanged(_isUseCoordinateChangeArgs);
                }
            }
        }

        #endregion

        #region X

        /// <summary>
        /// A nullable coordinate with a Changing hook, following the same pattern as FontSize.
        /// </summary>
        public double? X
        {
            get { return _x; }
            set
            {
                if (_x != value)
                {
                    // Receives the old and new X before the field is overwritten. Going from 20 to
                    // 35 calls the hook with 20 and 35; clearing to null passes 20 and null.
                    OnXChanging(_x, value);
                    _x = value;
                    NotifyPropertyChanged(_xChangeArgs);
                }
            }
        }

        #endregion

        #region Y

        /// <summary>
        /// Same Changing pattern as X; the hook sees the old Y through the property.
        /// </summary>
        public double? Y
        {
            get { return _y; }
            set
            {
                if (_y != value)
                {
                    // The hook receives the old and new values; setting the same value again never
                    // reaches it.
                    OnYChanging(_y, value);
                    _y = value;
                    NotifyPropertyChanged(_yChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseHeight

        /// <summary>
        /// A plain bool without a hook; a change only notifies.
        /// </summary>
        public bool IsUseHeight
        {
            get { return _isUseHeight; }
            set
            {
                if (_isUseHeight != value)
                {
                    _isUseHeight = value;
                    NotifyPropertyChanged(_isUseHeightChangeArgs);
                }
            }
        }

        #endregion

        #region Height

        /// <summary>
        /// Same Changing pattern as X and Y.
        /// </summary>
        public double? Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    // Runs before the store, so the hook still sees the old Height through the
                    // property.
                    OnHeightChanging(_height, value);
                    _height = value;
                    NotifyPropertyChanged(_heightChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseWidth

        /// <summary>
        /// A plain bool without a hook; a change only notifies.
        /// </summary>
        public bool IsUseWidth
        {
            get { return _isUseWidth; }
            set
            {
                if (_isUseWidth != value)
                {
                    _isUseWidth = value;
                    NotifyPropertyChanged(_isUseWidthChangeArgs);
                }
            }
        }

        #endregion

        #region Width

        /// <summary>
        /// Same Changing pattern as Height.
        /// </summary>
        public double? Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    // Called with the old and new widths, for example 100 and 80, and only then is
                    // 80 stored and announced.
                    OnWidthChanging(_width, value);
                    _width = value;
                    NotifyPropertyChanged(_widthChangeArgs);
                }
            }
        }

        #endregion

        #region IsUsePageOnly

        /// <summary>
        /// A plain bool without a hook, separate from the two nullable page flags below.
        /// </summary>
        public bool IsUsePageOnly
        {
            get { return _isUsePageOnly; }
            set
            {
                if (_isUsePageOnly != value)
                {
                    _isUsePageOnly = value;
                    NotifyPropertyChanged(_isUsePageOnlyChangeArgs);
                }
            }
        }

        #endregion

        #region IsFirstPageOnly

        /// <summary>
        /// Three-state with a Changed hook: null, true and false are all distinct, and
        /// OnIsFirstPageOnlyChanged runs before the notification.
        /// </summary>
        public bool? IsFirstPageOnly
        {
            get { return _isFirstPageOnly; }
            set
            {
                if (_isFirstPageOnly != value)
                {
                    _isFirstPageOnly = value;
                    OnIsFirstPageOnlyChanged();
                    NotifyPropertyChanged(_isFirstPageOnlyChangeArgs);
                }
            }
        }

        #endregion

        #region IsLastPageOnly

        /// <summary>
        /// Same three-state guard and hook order as IsFirstPageOnly, with its own hook.
        /// </summary>
        public bool? IsLastPageOnly
        {
            get { return _isLastPageOnly; }
            set
            {
                if (_isLastPageOnly != value)
                {
                    _isLastPageOnly = value;
                    OnIsLastPageOnlyChanged();
                    NotifyPropertyChanged(_isLastPageOnlyChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseImage

        /// <summary>
        /// A plain bool without a hook; a change only notifies.
        /// </summary>
        public bool IsUseImage
        {
            get { return _isUseImage; }
            set
            {
                if (_isUseImage != value)
                {
                    _isUseImage = value;
                    NotifyPropertyChanged(_isUseImageChangeArgs);
                }
            }
        }

        #endregion

        #region ImageId

        /// <summary>
        /// Compared as a Guid?, so clearing to null or switching to a different id notifies; no
        /// hook runs.
        /// </summary>
        public Guid? ImageId
        {
            get { return _imageId; }
            set
            {
                if (_imageId != value)
                {
                    _imageId = value;
                    NotifyPropertyChanged(_imageIdChangeArgs);
                }
            }
        }

        #endregion

        #region IsUseForm

        /// <summary>
        /// A plain bool without a hook; a change only notifies.
        /// </summary>
        public bool IsUseForm
        {
            get { return _isUseForm; }
            set
            {
                if (_isUseForm != value)
                {
                    _isUseForm = value;
                    NotifyPropertyChanged(_isUseFormChangeArgs);
                }
            }
        }

        #endregion

        #region IsSupplyForm

        /// <summary>
        /// A plain bool without a hook; a change only notifies.
        /// </summary>
        public bool IsSupplyForm
        {
            get { return _isSupplyForm; }
            set
            {
                if (_isSupplyForm != value)
                {
                    _isSupplyForm = value;
                    NotifyPropertyChanged(_isSupplyFormChangeArgs);
                }
            }
        }
        #endregion

        #region PageSizes

        /// <summary>
        /// 用紙サイズリスト
        /// </summary>
        public ObservableCollection<PageSize> PageSizes
        {
            // Getter-only like FontSizes, so the same collection instance is handed out on every
            // read and changes arrive through its own collection notifications.
            get { return _pageSizes; }
        }

        #endregion
    }
}
