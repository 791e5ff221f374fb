/*
 * Picks the view model class for a layout model from its runtime type. For labels, text boxes and
 * item boxes, the model's data settings also decide the class. Each call returns a new view model
 * built with no arguments, and nothing from the model is copied into it here. Unmatched types and
 * format types throw NotSupportedException.
 */
using System;

using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.Helpers
{
  public static class ILayoutControlHelper
  {
    public static LayoutControlViewModel ToViewModel(this LayoutControlBase model)
    {
      // The type checks run in order and the first match wins, so a model type derived from an
      // earlier one would take that earlier branch.
      if (model is Label)
      {
        var label = (Label)model;
        // A label whose data names the receipt name or the customer name gets a string-binding
        // view model; every other label is static text.
        if (label.Data.Data == LayoutControlType.RecieptName.ToString() ||
            label.Data.Data == LayoutControlType.CustomerName.ToString())
          return new StringBindLabelViewModel();
        else
          return new StaticLabelViewModel();
      }

      if (model is TextBox)
      {
        var textBox = (TextBox)model;
        switch (textBox.Data.FormatType)
        {
          case BoxFormatType.Date:
            // For each format, BoxDataType.Set selects the binding variant and any other data type
            // gets the plain variant.
            if (textBox.Data.DataType == BoxDataType.Set)
            {
              return new DateBindTextBoxViewModel();
            }
            else
              return new DateTextBoxViewModel();
          case BoxFormatType.Num:
            if (textBox.Data.DataType == BoxDataType.Set)
            {
              return new NumBindTextBoxViewModel();
            }
            else
              return new NumTextBoxViewModel();
          case BoxFormatType.UserDefined:
            if (textBox.Data.DataType == BoxDataType.Set)
            {
              return new StringBindTextBoxViewModel();
            }
            else
              return new StringTextBoxViewModel();
          default:
            throw new NotSupportedException();
        }
      }

      // Item boxes always get Detail view models, all of them binding variants, whatever their
      // data type.
      if (model is ItemBox)
      {
        var itemBox = (ItemBox)model;
        switch (itemBox.Data.FormatType)
        {
          case BoxFormatType.UserDefined:
            // A UserDefined item box bound to the product code becomes a label instead of a text
            // box.
            if (itemBox.Data.Data == LayoutControlType.ProductCode.ToString())
              return new DetailStringBindLabelViewModel();
            else
              return new DetailStringBindTextBoxViewModel();
          case BoxFormatType.Date:
            return new DetailDateBindTextBoxViewModel();
          case BoxFormatType.Num:
            return new DetailNumBindTextBoxViewModel();
          default:
            throw new NotSupportedException();
        }
      }

      if (model is ImagePanel)
        return new ImageViewModel();

      if (model is LeftAlignPanel)
        return new LeftAlignPanelViewModel();

      if (model is RuledLine)
        return new LineViewModel();

      if (model is SalesPersonSealLayout)
        return new SalesPersonSealsViewModel();

      if (model is CountingLabel)
        return new NumBindLabelViewModel();

      if (model is PageLabel)
        return new PageNumLabelViewModel();

      if (model is TablePanel)
      {
        return new TableViewModel();
      }

      if (model is Square)
        return new RectangleViewModel();

      throw new NotSupportedException();
    }
  }
}
