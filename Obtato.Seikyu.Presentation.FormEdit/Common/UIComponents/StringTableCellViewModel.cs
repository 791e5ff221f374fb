/*
 * Keeps a table cell's string value, prefix and suffix in step with its input control when that
 * control implements IStringFormat. When the input control changes, the cell copies the control's
 * three values under IsLoading, so the changing hooks return early and nothing is written back.
 * Setting any of the three properties at other times runs its hook first, which pushes the new
 * value to the control, then stores the value and raises PropertyChanged.
 */
using System.ComponentModel;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
  public class StringTableCellViewModel : TableCellViewModel, IStaticText, IStringFormat, IData
  {
    public string StringPrefix
    {
      get
      {
        return _stringPrefix;
      }
      set
      {
        // An equal value is ignored, so neither the hook nor the notification runs.
        if(_stringPrefix != value)
        {
          // The hook runs before the field changes, so the control is updated before listeners are
          // notified.
          OnStringPrefixChanging(_stringPrefix, value);
          _stringPrefix = value;
          NotifyPropertyChanged(_stringPrefixChangeArgs);
        }
      }
    }

    public string StringSuffix
    {
      get
      {
        return _stringSuffix;
      }
      set
      {
        if(_stringSuffix != value)
        {
          OnStringSuffixChanging(_stringSuffix, value);
          _stringSuffix = value;
          NotifyPropertyChanged(_stringSuffixChangeArgs);
        }
      }
    }
    private static PropertyChangedEventArgs _dataFormChangeArgs = ObservableHelper.CreateArgs<StringTableCellViewModel>(x => x.Data);

    /// <summary>
    /// Starts as an empty wrapper rather than null.
    /// </summary>
    private ValueWrapper<string> _data = new ValueWrapper<string>();
    public ValueWrapper<string> Data
    {
      get
      {
        return _data;
      }
      set
      {
        if(_data != value)
        {
          OnDataChanging(_data, value);
          _data = value;
          NotifyPropertyChanged(_dataFormChangeArgs);
        }
      }
    }

    private string _stringPrefix;
    private static PropertyChangedEventArgs _stringPrefixChangeArgs = ObservableHelper.CreateArgs<StringTableCellViewModel>(x => x.StringPrefix);

    private string _stringSuffix;
    private static PropertyChangedEventArgs _stringSuffixChangeArgs = ObservableHelper.CreateArgs<StringTableCellViewModel>(x => x.StringSuffix);

    protected override void OnInputControlChanged()
    {
      base.OnInputControlChanged();

      var iControl = InputControl as IStringFormat;
      // If the new control is not IStringFormat, the cell keeps its previous values.
      if(iControl == null)
      {
        return;
      }
      // Without this flag, each assignment below would send the value straight back to the control
      // it came from.
      IsLoading = true;
      Data = iControl.Data;
      StringPrefix = iControl.StringPrefix;
      StringSuffix = iControl.StringSuffix;
      IsLoading = false;
    }

    protected virtual void OnDataChanging(ValueWrapper<string> oldValue, ValueWrapper<string> newValue)
    {
      if (IsLoading)
      {
        return;
      }
      var iControl = InputControl as IStringFormat;
      if (iControl != null)
      {
        iControl.Data = newValue;
      }

    }

    protected virtual void OnStringPrefixChanging(string oldValue, string newValue)
    {
      if (IsLoading)
      {
        return;
      }
      var iControl = InputControl as IStringFormat;
      if (iControl != null)
      {
        iControl.StringPrefix = newValue;
      }
    }

    protected virtual void OnStringSuffixChanging(string oldValue, string newValue)
    {
      if (IsLoading)
      {
        return;
      }
      var iControl = InputControl as IStringFormat;
      if (iControl != null)
      {
        iControl.StringSuffix = newValue;
      }
    }
  }
}
