/*
 * Converts a text box or label from the release 16 layout model into the matching release 17
 * model. The internal entry point picks the 17 type from the runtime type of the source. A shared
 * routine then copies the common layout, size, corner, ruled-line, background and font settings
 * through the base class helpers, followed by the display data. Every enumeration is mapped member
 * by member, and any unknown type or value stops the conversion with ConverterException.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To17.LayoutControl
{
    /// <summary>
    /// テキストボックス、ラベルを16の型から17の型へ変換します。変換先の型は変換元の実際の型で決まります。
    /// </summary>
    internal class ConvertTextBoxLabel : ConvertLayoutControlBase
    {
        /// <summary>
        /// 16のテキストボックス、ラベルを17の型へ変換します。CountingLabel は Label より先に判定します。
        /// それ以外の型は ConverterException になります。
        /// </summary>
        internal FormTextBoxBase ConvertIFormTextBox(Seikyu16.Model.FormTextBoxBase formTextBox16)
        {
            // An is test also matches derived types, so where one source type derives from
            // another, the more specific test must come first for it to get its own 17 type.
            if (formTextBox16 is Seikyu16.Model.CountingLabel)
            {
                return this.ConvertIFormTextBox(formTextBox16, new CountingLabel());
            }
            else if (formTextBox16 is Seikyu16.Model.Label)
            {
                return this.ConvertIFormTextBox(formTextBox16, new Label());
            }
            else if (formTextBox16 is Seikyu16.Model.PageLabel)
            {
                return this.ConvertIFormTextBox(formTextBox16, new PageLabel());
            }
            else if (formTextBox16 is Seikyu16.Model.TextBox)
            {
                return this.ConvertIFormTextBox(formTextBox16, new TextBox());
            }
            else
            {
                // A null argument fails every is test and also ends here, so a null source gives
                // ConverterException rather than ArgumentNullException.
                throw new ConverterException();
            }
        }

        /// <summary>
        /// テキストボックスの種類に共通の項目を変換します。
        /// </summary>
        private FormTextBoxBase ConvertIFormTextBox(Seikyu16.Model.FormTextBoxBase textBox16, FormTextBoxBase textBox17)
        {
            // Through the entry-point overload these checks are reached only with non-null values;
            // they guard direct calls within the class.
            if (textBox16 == null)
                throw new ArgumentNullException("textBox16");
            if (textBox17 == null)
                throw new ArgumentNullException("textBox17");

            // Each base helper receives the 17 object and returns it under a type that must be
            // cast back, so the result is reassigned before the next helper; the helpers run in
            // this fixed order.
            textBox17 = (FormTextBoxBase)ConvertILayoutControl(textBox16, textBox17);
            textBox17 = (FormTextBoxBase)ConvertISizeEditable(textBox16, textBox17);
            textBox17 = (FormTextBoxBase)ConvertIRoundCornerEditable(textBox16, textBox17);
            textBox17 = (FormTextBoxBase)ConvertIRuledLineEditable(textBox16, textBox17);
            textBox17 = (FormTextBoxBase)ConvertIBackgroundEditable(textBox16, textBox17);
            textBox17 = (FormTextBoxBase)ConvertIFontEditable(textBox16, textBox17);
            // Data is used without a null check, so a source with no BoxData throws
            // NullReferenceException inside ConvertBoxDataModel.
            textBox17.Data = ConvertBoxDataModel(textBox16.Data);
            textBox17.HideIfGensenEmpty = textBox16.HideIfGensenEmpty;
            return textBox17;
        }

        /// <summary>
        /// 表示データを変換します。列挙値は値ごとに対応させ、知らない値は ConverterException になります。
        /// </summary>
        private BoxData ConvertBoxDataModel(Seikyu16.Model.BoxData boxData16)
        {
            // Data, the format string, the comma flag and the string prefix and suffix are copied
            // as they are; only the enumerations go through the mapping methods below.
            return new BoxData
            {
                Data = boxData16.Data,
                DataType = ConvertBoxDataType(boxData16.DataType),
                FormatString = boxData16.FormatString,
                FormatType = ConvertBoxFormatType(boxData16.FormatType),
                NumberDisplayComma = boxData16.NumberDisplayComma,
                NumberNegate = ConvertNegateFormat(boxData16.NumberNegate),
                NumberPrefix = ConvertNumberPrefix(boxData16.NumberPrefix),
                NumberSuffix = ConvertNumberSuffix(boxData16.NumberSuffix),
                StringPrefix = boxData16.StringPrefix,
                StringSuffix = boxData16.StringSuffix
            };
        }

        private BoxDataType ConvertBoxDataType(Seikyu16.Model.BoxDataType boxDataType16)
        {
            // Mapping by member name rather than casting the number keeps the two enumerations
            // independent of their underlying values.
            switch (boxDataType16)
            {
                case Seikyu16.Model.BoxDataType.DataItem:
                    return BoxDataType.DataItem;
                case Seikyu16.Model.BoxDataType.FixedItem:
                    return BoxDataType.FixedItem;
                default:
                    // For example, a value other than DataItem and FixedItem, such as a number
                    // cast into the enum, ends up here.
                    throw new ConverterException();
            }
        }

        private BoxFormatType ConvertBoxFormatType(Seikyu16.Model.BoxFormatType boxFormatType16)
        {
            switch (boxFormatType16)
            {
                case Seikyu16.Model.BoxFormatType.String:
                    return BoxFormatType.String;
                case Seikyu16.Model.BoxFormatType.Number:
                    return BoxFormatType.Number;
                case Seikyu16.Model.BoxFormatType.Date:
                    return BoxFormatType.Date;
                case Seikyu16.Model.BoxFormatType.Page:
                    return BoxFormatType.Page;
                default:
                    throw new ConverterException();
            }
        }

        private NegateFormat ConvertNegateFormat(Seikyu16.Model.NegateFormat negateFormat16)
        {
            switch (negateFormat16)
            {
                case Seikyu16.Model.NegateFormat.Minus:
                    return NegateFormat.Minus;
                case Seikyu16.Model.NegateFormat.Bracket:
                    return NegateFormat.Bracket;
                default:
                    throw new ConverterException();
            }
        }

        private NumberPrefix ConvertNumberPrefix(Seikyu16.Model.NumberPrefix numberPrefix16)
        {
            switch (numberPrefix16)
            {
                case Seikyu16.Model.NumberPrefix.None:
                    return NumberPrefix.None;
                case Seikyu16.Model.NumberPrefix.YenSign:
                    return NumberPrefix.YenSign;
                default:
                    // Only None and YenSign are mapped; any other value ends the conversion.
                    throw new ConverterException();
            }
        }

        private NumberSuffix ConvertNumberSuffix(Seikyu16.Model.NumberSuffix numberSuffix16)
        {
            switch (numberSuffix16)
            {
                case Seikyu16.Model.NumberSuffix.None:
                    return NumberSuffix.None;
                case Seikyu16.Model.NumberSuffix.Hyphen:
                    return NumberSuffix.Hyphen;
                case Seikyu16.Model.NumberSuffix.Yen:
                    return NumberSuffix.Yen;
                default:
                    // A 16 NumberSuffix.Yen becomes NumberSuffix.Yen; a value other than None,
                    // Hyphen and Yen throws.
                    throw new ConverterException();
            }
        }
    }
}
