/*
 * Removes one fixed form from the 1.8 database and fills in missing rounding on quote and
 * delivery-invoice forms. Every form is read, and each one that matches is handled in its own
 * ExecuteAction call on the 1.8 connection. The form whose ID equals registFormId is deleted,
 * along with its form-info row. Quote and delivery-invoice forms are passed through
 * ConvertFormRoundig and then updated. optionRounding must be set from the stored setting before
 * the loop, because ConvertFormRoundig reads it.
 */
using System;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Criteria;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Obtato.Seikyu.Converter.Utilities;

namespace Obtato.Seikyu.Converter.DataConvert.To18
{
   internal class ConvertForm : To18ConvertBasicBase
   {
      /// <summary>
      ///   白紙形式からのデータを処理するID
      /// </summary>
      private static readonly Guid registFormId = new Guid("E58BDB45-E489-4291-95B9-F80E84F70269");

      /// <summary>
      /// ロガーを取得または設定します
      /// </summary>
      public Slf.ILogger Logger { get; set; }

      /// <summary>
      ///   フォームで使用する四捨五入オプション
      /// </summary>
      // 1.8データベースの帳票表示に使用されている四捨五入オプション
      private FractionHandling optionRounding { get; set; }

      #region Override

      /// <summary>
      /// 変更処理
      /// </summary>
      internal override void Convert()
      {
         var forms = Seikyu18DataAccess.GetQuery<FormBase, IFormDao>(Seikyu18DBConnection);
         // Only the first Setting row is used, and the next line assumes that a row exists.
         var setting = Seikyu18DataAccess.GetQuery<Setting, ISettingDao>(Seikyu18DBConnection).FirstOrDefault();
         optionRounding = setting.FormOption.TaxFractionHandling;
         try
         {
            foreach (var form in forms)
            {
               // The ID test comes first, so this form is deleted and never reaches the rounding
               // branch, even if its FormType is Quote.
               if (form.ID == registFormId)
               {
                  Seikyu18DataAccess.ExecuteAction(
                      Seikyu18DBConnection,
                      x =>
                      {
                         var formDao = x.GetDao<IFormDao>();
                         formDao.Delete(form);

                         var formInfoDao = x.GetDao<IFormInfoDao>();
                         // A missing form-info row is skipped, and only the first match is
                         // deleted.
                         var targetFormInfo = formInfoDao.GetQuery().Where(o => o.ID == registFormId).FirstOrDefault();
                         if (targetFormInfo != null)
                         {
                            formInfoDao.Delete(targetFormInfo);
                         }
                      });
               }
               else if (form.FormType == FormType.Quote || form.FormType == FormType.DeliveryInvoice)
               {
                  Seikyu18DataAccess.ExecuteAction(
                     Seikyu18DBConnection,
                     x =>
                     {
                        var formDao = x.GetDao<IFormDao>();
                        // 四捨五入（切り捨て）の判定
                        var convertform = ConvertFormRoundig(form);
                        // The same form object is written back, with Rounding possibly filled in.
                        formDao.Update(convertform);
                     });
               }
            }
         }
         catch (Exception ex)
         {
            throw new ConverterException(ex.Message, ex);
         }
      }

      /// <summary>
      ///   帳票の四捨五入（切り捨て）判定
      /// </summary>
      /// <param name="formbase"></param>
      /// <returns></returns>
      private FormBase ConvertFormRoundig(FormBase formbase)
      {
         // A form whose runtime type is not FormQuoteDeliveryInvoice fails this cast and is
         // returned unchanged.
         var forminfo = formbase as FormQuoteDeliveryInvoice;
         if (forminfo != null)
         {
            // Null and Undefined both count as unset. For example, a quote with a null Rounding
            // takes the setting's TaxFractionHandling, while a value that is already set is kept.
            if (forminfo.Rounding == null || forminfo.Rounding == FractionHandling.Undefined)
            {
               // This changes the passed-in instance, so the caller receives the same object it
               // gave.
               forminfo.Rounding = optionRounding;
            }
            return forminfo;
         }
         else
         {
            return formbase;
         }
      }

      #endregion
   }
}
