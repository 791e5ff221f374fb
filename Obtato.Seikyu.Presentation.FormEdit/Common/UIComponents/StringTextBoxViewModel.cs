/*
 * Maps a plain-text TextBox model to this view model: Load copies the value, prefix and suffix and
 * sets the control type, and Save writes the value back and marks it as a string.
 */
using System;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
	/// <summary>
	/// 折しろ層のTextBox用のViewModelです
	/// </summary>
	public class StringTextBoxViewModel : StringInputItemBaseViewModel, IStaticText, IData
	{

    public override void Save()
    {
      if(Model == null)
      {
        // Created before base.Save so the base has a model to write to.
        _model = new TextBox();
      }

      base.Save();
      var model = Model as TextBox;
      if (model == null)
      {
        return;
      }
      // Modelに保存
      model.Data.Data = Data.Value;
      model.Data.DataType = BoxDataType.String;
    }

    protected override void Load()
    {
      base.Load();

      // Modelから読み込み
      var model = Model as TextBox;
      if (model == null)
      {
        return;
      }

      // Forced to Textbox, and DataType holds its display name.
      LayoutControlType = LayoutControlType.Textbox;
      DataType = LayoutControlTypeHelper.ToDisplayString(LayoutControlType);
      Data.Value = model.Data.Data;
      StringPrefix = model.Data.StringPrefix;
      StringSuffix = model.Data.StringSuffix;
    }
	}
}
