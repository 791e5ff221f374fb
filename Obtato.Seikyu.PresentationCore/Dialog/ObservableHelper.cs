/*
 * Turns a lambda that reads a property into that property's name, so PropertyChanged arguments can
 * be built once from code instead of string literals; CreateArgs only wraps the name that
 * GetPropertyName returns.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// プロパティを式で指定して、変更通知の引数やプロパティ名を作る。
    /// </summary>
    public static class ObservableHelper
    {
        /// <summary>式で指定したプロパティの変更通知引数を作る。</summary>
        public static PropertyChangedEventArgs CreateArgs<T>(Expression<Func<T, object>> propertyExpression)
        {
            return new PropertyChangedEventArgs(GetPropertyName<T>(propertyExpression));
        }

        /// <summary>式で指定したプロパティの名前を返す。</summary>
        public static string GetPropertyName<T>(Expression<Func<T, object>> propertyExpression)
        {
            if (propertyExpression == null) throw new ArgumentNullException("propertyExpression");

            var body = propertyExpression.Body;
            // 値型のプロパティは object への変換に包まれる。
            var unary = body as UnaryExpression;
            // Example: for an int property, x => x.Count has the body Convert(x.Count), so the
            // conversion is stripped to reach x.Count; a string property such as DisplayName needs
            // no stripping.
            if (unary != null && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                body = unary.Operand;
            }

            var member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("プロパティを指定してください。", "propertyExpression");
            }
            // Only the last member is read, so x => x.A.B gives "B", and a field access passes as
            // well.
            return member.Member.Name;
        }
    }
}
