/*
 * Converts old-model text boxes and labels into new-model ones. The one-argument ConvertITextBox
 * and ConvertIFormTextBox dispatch on the runtime type of the source to a per-type method. That
 * method creates the matching new object and hands it to the private two-argument overloads. Those
 * overloads copy the layout, size, corner, ruled-line, background and font settings through the
 * base class, then the box data, whose enum fields are mapped value by value. Each enum mapper
 * throws ConverterException on a value it does not list.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu20.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To19.LayoutControl
{
    internal class ConvertTextBoxLabel : ConvertLayoutControlBase
    {
        /// <summary>
        /// Copies only the shared text box settings onto a new ItemBox; a null source throws
        /// ArgumentNullException.
        /// </summary>
        internal ItemBox ConvertItemBox(Seikyu18.Model.ItemBox itemBox18)
        {
            if (itemBox18 == null)
                throw new ArgumentNullException("itemBox18");

            var itemBox19 = new ItemBox();
            itemBox19 = (ItemBox)ConvertITextBox(itemBox18, itemBox19);

            return itemBox19;
        }

        /// <summary>
        /// The type checks run in order and the first match wins, so an object matching more than
        /// one type goes to the earliest branch. A null source, or a type not listed, matches
        /// nothing and throws ConverterException.
        /// </summary>
        internal FormTextBoxBase ConvertIFormTextBox(Seikyu18.Model.FormTextBoxBase formTextBox18)
        {
            if (formTextBox18 is Seikyu18.Model.CountingLabel)
            {
                return this.ConvertCountingLabel((Seikyu18.Model.CountingLabel)formTextBox18);
            }
            else if (formTextBox18 is Seikyu18.Model.Label)
            {
                return this.ConvertLabel((Seikyu18.Model.Label)formTextBox18);
            }
            else if (formTextBox18 is Seikyu18.Model.PageLabel)
            {
                return this.ConvertPageLabel((Seikyu18.Model.PageLabel)formTextBox18);
            }
            else if (formTextBox18 is Seikyu18.Model.TextBox)
            {
                return this.ConvertTextBox((Seikyu18.Model.TextBox)formTextBox18);
            }
            else
            {
                throw new ConverterException();
            }

        }

        /// <summary>
        /// Unlike ConvertIFormTextBox, this returns null rather than throwing when the source
        /// matches neither branch, and a null source is one such case, so a table cell with no
        /// control gets null here.
        /// </summary>
        internal TextBoxBase ConvertITextBox(Seikyu18.Model.TextBoxBase textBox18)
        {
            if (textBox18 is Seikyu18.Model.ItemBox)
            {
                return this.ConvertItemBox((Seikyu18.Model.ItemBox)textBox18);
            }
            else if (textBox18 is Seikyu18.Model.FormTextBoxBase)
            {
                return this.ConvertIFormTextBox((Seikyu18.Model.FormTextBoxBase)textBox18);
            }

            // ItemBox, FormTextBoxBase 以外の TextBoxBase を継承したクラスはなし
            return null;
        }

        /// <summary>
        /// Each of the four per-type methods creates the new object and returns the shared copier's
        /// result cast to its type; a null source throws ArgumentNullException from the private
        /// ConvertITextBox.
        /// </summary>
        internal CountingLabel ConvertCountingLabel(Seikyu18.Model.CountingLabel countingLabel18)
        {
            var countingLabel19 = new CountingLabel();
            countingLabel19 = (CountingLabel)ConvertIFormTextBox(countingLabel18, countingLabel19);

            return countingLabel19;
        }

        internal Label ConvertLabel(Seikyu18.Model.Label label18)
        {
            var label19 = new Label();
            label19 = (Label)ConvertIFormTextBox(label18, label19);

            return label19;
        }

        internal PageLabel ConvertPageLabel(Seikyu18.Model.PageLabel pageLabel18)
        {
            var pageLabel19 = new PageLabel();
            pageLabel19 = (PageLabel)ConvertIFormTextBox(pageLabel18, pageLabel19);

            return pageLabel19;
        }

        internal TextBox ConvertTextBox(Seikyu18.Model.TextBox textBox18)
        {
            var textBox19 = new TextBox();
            textBox19 = (TextBox)ConvertIFormTextBox(textBox18, textBox19);

            return textBox19;
        }

        /// <summary>
        /// Adds nothing of its own; it narrows the result of the shared copier to FormTextBoxBase.
        /// </summary>
        private FormTextBoxBase ConvertIFormTextBox(Seikyu18.Model.FormTextBoxBase formTextBox18, Seikyu20.Model.FormTextBoxBase formTextBoxBase19)
        {
            formTextBoxBase19 = (FormTextBoxBase)this.ConvertITextBox(formTextBox18, formTextBoxBase19);

            return formTextBoxBase19;
        }

        /// <summary>
        /// The six base-class copiers each return the target, which is cast back and reassigned so
        /// later steps write onto it; only after them are Data and HideIfGensenEmpty set.
        /// </summary>
        private TextBoxBase ConvertITextBox(Seikyu18.Model.TextBoxBase textBox18, Seikyu20.Model.TextBoxBase textBoxBase19)
        {
            if (textBox18 == null)
                throw new ArgumentNullException("textBox18");
            if (textBoxBase19 == null)
                throw new ArgumentNullException("textBoxBase19");

            textBoxBase19 = (TextBoxBase)ConvertILayoutControl(textBox18, textBoxBase19);
            textBoxBase19 = (TextBoxBase)ConvertISizeEditable(textBox18, textBoxBase19);
            textBoxBase19 = (TextBoxBase)ConvertIRoundCornerEditable(textBox18, textBoxBase19);
            textBoxBase19 = (TextBoxBase)ConvertIRuledLineEditable(textBox18, textBoxBase19);
            textBoxBase19 = (TextBoxBase)ConvertIBackgroundEditable(textBox18, textBoxBase19);
            textBoxBase19 = (TextBoxBase)ConvertIFontEditable(textBox18, textBoxBase19);
            textBoxBase19.Data = ConvertBoxDataModel(textBox18.Data);
            textBoxBase19.HideIfGensenEmpty = textBox18.HideIfGensenEmpty;
            return textBoxBase19;
        }

        /// <summary>
        /// Copies the strings and the comma flag directly and maps the five enum fields through the
        /// converters below, so an unknown enum value in any of them aborts the whole text box.
        /// </summary>
        private BoxData ConvertBoxDataModel(Seikyu18.Model.BoxData boxData18)
        {
            var boxData19 = new Seikyu20.Model.BoxData
            {
                Data = boxData18.Data,
                DataType = this.ConvertBoxDataType(boxData18.DataType),
                FormatString = boxData18.FormatString,
                FormatType = ConvertBoxFormatType(boxData18.FormatType),
                NumberDisplayComma = boxData18.NumberDisplayComma,
                NumberNegate = ConvertNegateFormat(boxData18.NumberNegate),
                NumberPrefix = this.ConvertNumberPrefix(boxData18.NumberPrefix),
                NumberSuffix = this.ConvertNumberSuffix(boxData18.NumberSuffix),
                StringPrefix = boxData18.StringPrefix,
                StringSuffix = boxData18.StringSuffix
            };

            return boxData19;
        }

        /// <summary>
        /// Only DataItem and FixedItem are mapped.
        /// </summary>
        private Seikyu20.Model.BoxDataType ConvertBoxDataType(Seikyu18.Model.BoxDataType boxDataType18)
        {
            switch (boxDataType18)
            {
                case Seikyu18.Model.BoxDataType.DataItem:
                    return Seikyu20.Model.BoxDataType.DataItem;
                case Seikyu18.Model.BoxDataType.FixedItem:
                    return Seikyu20.Model.BoxDataType.FixedItem;
                default:
                    throw new ConverterException();
            }
        }

        /// <summary>
        /// String, Number, Date and Page map across by name; anything else throws.
        /// </summary>
        private BoxFormatType ConvertBoxFormatType(Seikyu18.Model.BoxFormatType boxFormatType18)
        {
            switch (boxFormatType18)
            {
                case Seikyu18.Model.BoxFormatType.String:
                    return BoxFormatType.String;
                case Seikyu18.Model.BoxFormatType.Number:
                    return BoxFormatType.Number;
                case Seikyu18.Model.BoxFormatType.Date:
                    return BoxFormatType.Date;
                case Seikyu18.Model.BoxFormatType.Page:
                    return BoxFormatType.Page;
                default:
                    throw new ConverterException();
            }
        }

        /// <summary>
        /// Minus and Bracket are the only negative-number styles carried over.
        /// </summary>
        private NegateFormat ConvertNegateFormat(Seikyu18.Model.NegateFormat negateFormat18)
        {
            switch (negateFormat18)
            {
                case Seikyu18.Model.NegateFormat.Minus:
                    return NegateFormat.Minus;
                case Seikyu18.Model.NegateFormat.Bracket:
                    return NegateFormat.Bracket;
                default:
                    throw new ConverterException();
            }
        }

        /// <summary>
        /// None and YenSign map across; other values throw.
        /// </summary>
        private NumberPrefix ConvertNumberPrefix(Seikyu18.Model.NumberPrefix numberPrefix18)
        {
            switch (numberPrefix18)
            {
                case Obtato.Seikyu.Converter.Seikyu18.Model.NumberPrefix.None:
                    return Obtato.Seikyu.Converter.Seikyu20.Model.NumberPrefix.None;
                case Obtato.Seikyu.Converter.Seikyu18.Model.NumberPrefix.YenSign:
                    return Obtato.Seikyu.Converter.Seikyu20.Model.NumberPrefix.YenSign;
                default:
                    throw new ConverterException();
            }
        }

        /// <summary>
        /// None, Hyphen and Yen map across by name; other values throw.
        /// </summary>
        private NumberSuffix ConvertNumberSuffix(Seikyu18.Model.NumberSuffix numberSuffix18)
        {
            switch (numberSuffix18)
            {
                case Seikyu18.Model.NumberSuffix.None:
                    return NumberSuffix.None;
                case Seikyu18.Model.NumberSuffix.Hyphen:
                    return NumberSuffix.Hyphen;
                case Seikyu18.Model.NumberSuffix.Yen:
                    return NumberSuffix.Yen;
                default:
                    throw new ConverterException();
            }
        }
    }
}
