/*
 * Describes one entry in a tree of draggable layout controls. Setting LayoutControlType derives
 * the display name, icon and tooltip through LayoutControlTypeHelper, so callers set only the type
 * and the rest follows. Children holds nested entries of the same type, and IsDirectory and
 * IsExpanded are plain flags kept alongside them. Every settable property raises change
 * notification through cached PropertyChangedEventArgs for binding. IsSetedToolTip is read-only
 * and is computed from ToolTip on each read.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Resources;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media.Animation;
	using Obtato.Seikyu.Model;
	using Obtato.Seikyu.Model.Helpers;
	using Obtato.Seikyu.Presentation.Dialog;
	using Obtato.Seikyu.Presentation.FormEdit.Arguments;
	using Obtato.Seikyu.Presentation.FormEdit.Helpers;
	using HorizontalAlignment = Obtato.Seikyu.Model.HorizontalAlignment;
	using VerticalAlignment = Obtato.Seikyu.Model.VerticalAlignment;

	public class DragSourceControlViewModel : FormEditChildViewModel
	{
		#region 依存関係プロパティ
		#region LayoutControlType
		/// <summary>
		/// LayoutControlType変更通知プロパティ
		/// </summary>
		private LayoutControlType _layoutControlType = LayoutControlType.None;

		/// <summary>
		/// LayoutControlType変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _layoutControlTypeChangeArgs =
			ObservableHelper.CreateArgs<DragSourceControlViewModel>(x => x.LayoutControlType);

		/// <summary>
		/// LayoutControlType変更通知プロパティ取得用
		/// </summary>
		public LayoutControlType LayoutControlType
		{
			get
			{
				return _layoutControlType;
			}
			set
			{
				// The field starts at None and the setter acts only on a change, so assigning None
				// to a new instance leaves DisplayName, IconUri and ToolTip at their defaults.
				if (_layoutControlType != value)
				{
					_layoutControlType = value;
					// The derived values are set before the type's own notification, so a listener
					// reacting to LayoutControlType already sees the matching name, icon and
					// tooltip.
					this.DisplayName = LayoutControlTypeHelper.ToDisplayString(value);
					this.IconUri = LayoutControlTypeHelper.ToIconUri(value);
					this.ToolTip = LayoutControlTypeHelper.ToTooltipText(value);
					
					NotifyPropertyChanged(_layoutControlTypeChangeArgs);
				}
			}
		}
		#endregion

		#region IconUri
		/// <summary>
		/// IconUri変更通知プロパティ
		/// </summary>
		private Uri _iconUri;

		/// <summary>
		/// IconUri変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _iconUriChangeArgs =
			ObservableHelper.CreateArgs<DragSourceControlViewModel>(x => x.IconUri);

		/// <summary>
		/// IconUri変更通知プロパティ取得用
		/// </summary>
		public Uri IconUri
		{
			get
			{
				return _iconUri;
			}
			set
			{
				// Uri overloads != to compare values, so an equal Uri in a new object does not
				// notify again.
				if (_iconUri != value)
				{
					_iconUri = value;

					NotifyPropertyChanged(_iconUriChangeArgs);
				}
			}
		}
		#endregion

		#region IsDirectory
		/// <summary>
		/// IsDirectory変更通知プロパティ
		/// </summary>
		private bool _isDirectory;

		/// <summary>
		/// IsDirectory変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _isDirectoryChangeArgs =
			ObservableHelper.CreateArgs<DragSourceControlViewModel>(x => x.IsDirectory);

		/// <summary>
		/// IsDirectory変更通知プロパティ取得用
		/// </summary>
		public bool IsDirectory
		{
			get
			{
				return _isDirectory;
			}
			set
			{
				if (_isDirectory != value)
				{
					_isDirectory = value;

					NotifyPropertyChanged(_isDirectoryChangeArgs);
				}
			}
		}
		#endregion

		#region IsExpanded
		/// <summary>
		/// IsExpanded変更通知プロパティ
		/// </summary>
		private bool _isExpanded;

		/// <summary>
		/// IsExpanded変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _isExpandedChangeArgs =
			ObservableHelper.CreateArgs<DragSourceControlViewModel>(x => x.IsExpanded);

		/// <summary>
		/// IsExpanded変更通知プロパティ取得用
		/// </summary>
		public bool IsExpanded
		{
			get
			{
				return _isExpanded;
			}
			set
			{
				if (_isExpanded != value)
				{
					_isExpanded = value;

					NotifyPropertyChanged(_isExpandedChangeArgs);
				}
			}
		}
		#endregion

		#region Children
		/// <summary>
		/// children変更通知プロパティ
		/// </summary>
		private ObservableCollection<DragSourceControlViewModel> _children =
			new ObservableCollection<DragSourceControlViewModel>();

		/// <summary>
		/// children変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _childrenChangeArgs =
			ObservableHelper.CreateArgs<DragSourceControlViewModel>(x => x.Children);

		/// <summary>
		/// children変更通知プロパティ取得用
		/// </summary>
		public ObservableCollection<DragSourceControlViewModel> Children
		{
			get
			{
				return _children;
			}
			set
			{
				// Only replacing the whole collection notifies here; items added to or removed
				// from it are reported by the ObservableCollection itself.
				if (_children != value)
				{
					_children = value;

					NotifyPropertyChanged(_childrenChangeArgs);
				}
			}
		}
		#endregion

		#region ToolTip
		/// <summary>
		/// ToolTip変更通知プロパティ
		/// </summary>
		private string _toolTip;

		/// <summary>
		/// ToolTip変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _toolTipChangeArgs =
			ObservableHelper.CreateArgs<DragSourceControlViewModel>(x => x.ToolTip);

		/// <summary>
		/// ToolTip変更通知プロパティ取得用
		/// </summary>
		public string ToolTip
		{
			get
			{
				return _toolTip;
			}
			set
			{
				if (_toolTip != value)
				{
					_toolTip = value;

					NotifyPropertyChanged(_toolTipChangeArgs);
				}
			}
		}
		#endregion

		#region IsSetedToolTip
		/// <summary>
		/// ツールチップ設定済みチェック
		/// </summary>
		public bool IsSetedToolTip
		{
			get
			{
				// Has no backing field or change args of its own and follows ToolTip; null and
				// empty both count as not set.
				return !string.IsNullOrEmpty(this.ToolTip);
			}
		}
		#endregion
		#endregion
	}
}
