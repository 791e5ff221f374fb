/*
 * Shows a bound string value as label text in the layout editor. Initialize left-aligns the label
 * and clears the value. Save stores only the control type name and a UserDefined format into an
 * ItemBox, and Load parses the type back and derives DataType from it. OnDataChanged copies the
 * value into DisplayString through SetDisplayString, with no prefix or suffix handling.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using Obtato.Seikyu.Model;
	using Obtato.Seikyu.Model.Helpers;
	using Obtato.Seikyu.Presentation.Dialog;
	using Obtato.Seikyu.Presentation.FormEdit.Arguments;
	using Obtato.Seikyu.Presentation.FormEdit.Helpers;
	using HorizontalAlignment = Obtato.Seikyu.Model.HorizontalAlignment;
	using VerticalAlignment = Obtato.Seikyu.Model.VerticalAlignment;

	public class DetailStringBindLabelViewModel : DetailInputFormItemViewModel, IBindingData, IData
	{
		#region 依存関係プロパティ
		#region Data
		/// <summary>
		/// Data変更通知プロパティ
		/// </summary>
		private ValueWrapper<string> _data = new ValueWrapper<string>();

		/// <summary>
		/// Data変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _dataChangeArgs =
			ObservableHelper.CreateArgs<DetailStringBindLabelViewModel>(x => x.Data);

		/// <summary>
		/// Data変更通知プロパティ取得用
		/// </summary>
		public ValueWrapper<string> Data
		{
			get
			{
				return _data;
			}
			set
			{
				// Compares wrapper references, so setting Data.Value on the same wrapper raises no
				// notification here.
				if (_data != value)
				{
					_data = value;

					NotifyPropertyChanged(_dataChangeArgs);
				}
			}
		}

		/// <summary>
		/// 値変更時フック
		/// </summary>
		protected virtual void OnDataChanged()
		{
			SetDisplayString();
		}
		#endregion
		#endregion

		#region 実装メソッド

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="controlType"></param>
		public override void Initialize(LayoutControlType controlType)
		{
			base.Initialize(controlType);

			this.HorizontalAlignment = HorizontalAlignment.Left;
			this.VerticalAlignment = VerticalAlignment.Center;

			this.Data.Value = null;
		}

		/// <summary>
		/// 保存
		/// </summary>
		public override void Save()
		{
			// The ItemBox is created before base.Save so that there is a model to write into.
			if (this.Model == null)
			{
				_model = new ItemBox();
			}

			base.Save();

			var model = this.Model as ItemBox;
			if (model == null)
			{
				return;
			}

			model.Data.Data = this.LayoutControlType.ToString();
			// No format settings are saved beyond this, so Load restores only the control type.
			model.Data.FormatType = BoxFormatType.UserDefined;
			model.Data.DataType = BoxDataType.None;
		}

		/// <summary>
		/// 読込
		/// </summary>
		protected override void Load()
		{
			base.Load();

			var model = this.Model as ItemBox;
			if (model == null)
			{
				return;
			}

			this.LayoutControlType = EnumHelper.Parse<LayoutControlType>(model.Data.Data);
			this.DataType = LayoutControlTypeHelper.ToDisplayString(this.LayoutControlType);
		}

		/// <summary>
		/// 表示文字列設定実行
		/// </summary>
		private void SetDisplayString()
		{
			// Null and empty both produce an empty string, so this method never leaves
			// DisplayString null.
			if (string.IsNullOrEmpty(this.Data.Value ))
			{
				this.DisplayString = string.Empty;
				return;
			}

			this.DisplayString = this.Data.Value;
		}
		#endregion
	}
}
