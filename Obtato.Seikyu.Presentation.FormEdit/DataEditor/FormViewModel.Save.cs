/*
 * Gathers the form editor's input into storage. Each Update...Repository method does not write at
 * once: it appends an Action<IDaoFactory> to the shared save list, to be run later with a factory.
 * Most actions read the view model's inputs and Model when they run. The input-list texts, the
 * exempt tax id and the history entity are taken when the action is queued. SaveFormModel copies
 * every input into a FormBase entity, including optional values, seals, billing totals and detail
 * rows, and uses SaveFormItems to rebuild the rows in grid order. RefreshJumpList reads the newest
 * recent-form entries outside the queued saves and publishes them as a jump list. GetFormData
 * loads a saved form by its guid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Unity;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.ElvevioEnvironment;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    /// <summary>
    /// 帳票編集の共用の要素、データを集めたクラス。
    /// </summary>
    public partial class FormViewModel : MainContentViewModel
    {
        /// <summary>
        /// 最近作成された帳票を更新する処理を行います。
        /// </summary>
        /// <param name="save"></param>
        private void UpdateRecentlyCreatedFormRepository(List<Action<IDaoFactory>> save)
        {
            // The lambda reads this.Model only when the queued action runs. If Model is not a
            // FormBase at that point, the action writes nothing.
            save.Add(factory =>
            {
                var form = this.Model as FormBase;

                if (form == null)
                {
                    return;
                }

                var dao = factory.GetDao<IRecentlyCreatedFormDao>();
                // All recent-form rows are loaded into a list. The checks below work on this
                // snapshot, so deletes made through the dao do not change it.
                var allForms = dao.GetQuery().ToList();

                // Keeps the list at ten entries for a new form. If an entry with the same FormID
                // exists, only the first match is deleted, so the form moves to the top. Otherwise
                // the tenth newest entry is deleted: after sorting by DateCreated descending,
                // Skip(9) lands on index 9. With 10 rows the oldest is removed. With 9 rows
                // Skip(9) yields nothing, nothing is deleted, and the new entry makes 10.
                if (Founder.IsNewForm)
                {
                    // すでに同じIDの帳票がある場合はそれを消して、新しい帳票を追加する。
                    // なければ古いものから消すだけ。合計１０件。

                    if (allForms.Where(x => x.FormID == form.ID).Any())
                    {
                        var existForm = allForms.Where(x => x.FormID == form.ID).AsEnumerable().Take(1).FirstOrDefault();
                        dao.Delete(existForm);
                    }
                    else
                    {
                        var oldForm = allForms.OrderByDescending(x => x.DateCreated).Skip(9).AsEnumerable().Take(1).FirstOrDefault();
                        if (oldForm != null)
                        {
                            dao.Delete(oldForm);
                        }
                    }

                    // The new entry is filled from the current inputs and the entity's ID and
                    // DateCreated.
                    var recently = new RecentlyCreatedForm();
                    FillRecentlyCreatedForm(recently, form);
                    dao.Create(recently);
                }
                else
                {
                    // 過去にあったら内容を更新する。

                    var exist = allForms.Where(x => x.FormID == form.ID).AsEnumerable().Take(1).FirstOrDefault();
                    // When an existing form is saved, its entry is refreshed only if it is already
                    // in the list. A form missing from the list is not added.
                    if (exist != null)
                    {
                        FillRecentlyCreatedForm(exist, form);
                        dao.Update(exist);
                    }
                }
            });
        }

        /// <summary>
        /// 帳票データから最近作成されたデータを作成します。
        /// </summary>
        /// <param name="recently"></param>
        /// <param name="form"></param>
        private void FillRecentlyCreatedForm(RecentlyCreatedForm recently, FormBase form)
        {
            // Customer name, number and type come from the editor's inputs. ID and creation date
            // come from the entity, so both sources must be current before the action runs.
            recently.CustomerName = CustomerName.Value;
            recently.FormID = form.ID;
            // An empty FormNo becomes null. Any other value must parse as an int, since int.Parse
            // throws FormatException otherwise.
            recently.FormNo = !string.IsNullOrEmpty(FormNo.Value) ? (int?)int.Parse(FormNo.Value) : null;
            recently.FormType = Layout.FormType;
            recently.DateCreated = form.DateCreated;
        }

        /// <summary>
        /// 速報値のデータを更新します。
        /// </summary>
        /// <param name="save"></param>
        private void UpdateStaticsRepository(List<Action<IDaoFactory>> save)
        {
            save.Add(factory =>
            {
                var form = this.Model as FormBase;

                if (form == null)
                {
                    return;
                }

                var dao = factory.GetDao<IStaticsDao>();
                // Statics is treated as a single row: the first row found, or a new one when the
                // table is empty. createFlag remembers which case applied, so the matching Create
                // or Update call is made below.
                var statics = dao.GetQuery().AsEnumerable().Take(1).FirstOrDefault();
                var createFlag = statics == null;

                if (createFlag)
                {
                    statics = new Statics();
                }

                // LastFormDate changes only for new forms. When an existing form is saved, the row
                // is written back unchanged, or created with its default LastFormDate if none
                // existed.
                if (Founder.IsNewForm) statics.LastFormDate = FormDate.Value;

                if (createFlag)
                {
                    dao.Create(statics);
                }
                else
                {
                    dao.Update(statics);
                }
            });
        }

        /// <summary>
        /// ユーザー情報のデータを更新します。
        /// </summary>
        /// <param name="save"></param>
        private void UpdateSettingRepository(List<Action<IDaoFactory>> save)
        {
            save.Add(factory =>
            {
                var dao = factory.GetDao<ISettingDao>();
                // Setting is handled as a single row in the same way as Statics: the first row
                // found, or a new Model.Setting.
                var setting = dao.GetQuery().AsEnumerable().Take(1).FirstOrDefault();
                var createFlag = setting == null;

                if (createFlag)
                {
                    setting = new Model.Setting();
                }

                // User info and account info are copied only while HasInput is false. A form saved
                // while these sections are still empty seeds the settings; once HasInput is true,
                // later saves leave them untouched.
                if (!setting.UserInfo.HasInput)
                {
                    setting.UserInfo.Address1 = OwnAddress1.Value;
                    setting.UserInfo.Address2 = OwnAddress2.Value;
                    setting.UserInfo.BusinessName = BusinessName.Value;
                    setting.UserInfo.Fax = OwnFax.Value;
                    setting.UserInfo.Tel = OwnTel.Value;
                    setting.UserInfo.Zip = OwnZip.Value;
                }

                if (!setting.AccountInfo.HasInput)
                {
                    setting.AccountInfo.BankName = BankName.Value;
                    setting.AccountInfo.BankKana = BankKana.Value;
                    setting.AccountInfo.BankCode = BankCode.Value;
                    setting.AccountInfo.BranchName = BranchName.Value;
                    setting.AccountInfo.BranchKana = BranchKana.Value;
                    setting.AccountInfo.BranchCode = BranchCode.Value;
                    setting.AccountInfo.AccountType = AccountType.Value;
                    setting.AccountInfo.AccountNumber = AccountNumber.Value;
                    setting.AccountInfo.AccountName = AccountName.Value;
                    setting.AccountInfo.AccountKana = AccountKana.Value;
                }

                // Advances the next serial number only when a new form has a number. Example:
                // "00000123" parses to 123, so FormSerialNo becomes 124. "99999999" gives
                // 100000000, which is not below the limit, so the serial wraps to 1. If TryParse
                // fails, original stays 0 and the serial becomes 1.
                if (Founder.IsNewForm && !string.IsNullOrEmpty(FormNo.Value))
                {
                    int original;
                    int.TryParse(FormNo.Value, out original);

                    int newId = original + 1;
                    setting.FormOption.FormSerialNo = (newId < 100000000) ? newId : 1;
                }

                if (createFlag)
                {
                    dao.Create(setting);
                }
                else
                {
                    dao.Update(setting);
                }
            });
        }

        /// <summary>
        /// 印影のデータを更新します。
        /// </summary>
        /// <param name="save"></param>
        private void UpdateSalesPersonSealRepository(List<Action<IDaoFactory>> save)
        {
            save.Add(factory =>
            {
                // Defers UpdateSalesPersonSeal until the queued action runs with its factory.
                UpdateSalesPersonSeal(factory);
            });
        }

        /// <summary>
        /// 取引先情報のデータを更新します。
        /// </summary>
        /// <param name="save"></param>
        private void UpdateCustomerRepository(List<Action<IDaoFactory>> save)
        {
            save.Add(factory =>
            {
                UpdateCustomer(factory);
            });
        }

        /// <summary>
        /// 商品情報のデータを更新します。
        /// </summary>
        /// <param name="save"></param>
        private void UpdateProductRepository(List<Action<IDaoFactory>> save)
        {
            // This value is read once when the action is queued.
            var exemptTaxId = TaxRateTypeUtility.GetExemptionTaxRateTypeId();

            save.Add(factory =>
            {
                // Uses the exempt tax id that was captured outside the lambda, not one read when
                // the action runs.
                RegisterProducts(factory, exemptTaxId);
            });
        }

        /// <summary>
        /// 入力リストのデータを更新します。
        /// </summary>
        /// <param name="save"></param>
        private void UpdateListRepository(List<Action<IDaoFactory>> save)
        {
            // Queues one action per input list, in this order. Each text is read here, at queue
            // time, because it is passed as an argument rather than read inside the lambda.
            this.UpdateListRepository<ISalesPersonDao>(SalesPerson.Value, save);
            this.UpdateListRepository<IAbstractDao>(Abstract.Value, save);
            this.UpdateListRepository<IQuoteSubjectDao>(QuoteSubject.Value, save);
            this.UpdateListRepository<IQuoteDeliveryDueDateDao>(QuoteDeliveryDueDate.Value, save);
            this.UpdateListRepository<IQuoteDealProcessDao>(QuoteDealProcess.Value, save);
            this.UpdateListRepository<IQuoteDeliveryPlaceDao>(QuoteDeliveryPlace.Value, save);
            this.UpdateListRepository<IQuoteExpirationDateDao>(QuoteExpirationDate.Value, save);
        }

        /// <summary>
        /// 入力リストのデータを更新します。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="text"></param>
        /// <param name="save"></param>
        private void UpdateListRepository<T>(string text, List<Action<IDaoFactory>> save) where T : IDao<GeneralInput>
        {
            save.Add(factory =>
            {
                var dao = factory.GetDao<T>();
                // Looks for an entry whose Text equals the input exactly and takes only the first
                // match. A new text is created with GeneralInput's default UsedCount. A known text
                // has its UsedCount raised by one for each save.
                var item = dao.GetQuery().Where(x => x.Text == text).AsEnumerable().Take(1).FirstOrDefault();

                if (item == null)
                {
                    item = new GeneralInput
                    {
                        Text = text
                    };

                    dao.Create(item);
                }
                else
                {
                    item.UsedCount++;
                    dao.Update(item);
                }
            });
        }

        /// <summary>
        /// 帳票テンプレを更新します。
        /// </summary>
        /// <param name="save"></param>
        private void UpdateFormTemplateRepository(List<Action<IDaoFactory>> save)
        {
            save.Add(factory =>
            {
                var form = this.Model as FormBase;

                if (form == null)
                {
                    return;
                }

                var dao = factory.GetDao<IFormTemplateInfoDao>();
                
                // The IFormBaseUtility service is resolved from the Unity singleton container each
                // time the action runs. The factory is passed on to it so its writes go through
                // the same factory as the rest of the save list.
                var formForService = UnityContainerExtensions.Resolve<IFormBaseUtility>(UnitySingleton.Instance.Container);

                // Whether the template row already exists decides between update and create.
                // AsEnumerable moves the ID filter into memory, so every template row is read.
                if (dao.GetQuery().AsEnumerable().Where(x => x.ID == form.ID).Any())
                {
                    /// 上書保存慣用
                    formForService.UpdateFormTemplate(form, factory);
                }
                else
                {
                    /// 新規作成慣用
                    formForService.CreateFormTemplete(form, factory);
                }
            });
        }

        /// <summary>
        /// 帳票を更新します。
        /// </summary>
        /// <param name="save"></param>
        private void UpdateFormRepository(List<Action<IDaoFactory>> save)
        {
            save.Add(factory =>
            {
                var form = this.Model as FormBase;

                if (form == null)
                {
                    return;
                }

                var dao = factory.GetDao<IFormInfoDao>();
                // Uses the same resolve-then-branch pattern as the template action, keyed on
                // whether IFormInfoDao already holds a row with the form's ID.
                var formForService = UnityContainerExtensions.Resolve<IFormBaseUtility>(UnitySingleton.Instance.Container);

                if (dao.GetQuery().AsEnumerable().Where(x => x.ID == form.ID).Any())
                {
                    /// 上書保存慣用
                    formForService.UpdateForm(form, factory);

                }
                else
                {
                    /// 新規作成慣用
                    formForService.CreateForm(form, factory);
                }
            });

        }


        /// <summary>
        /// 帳票の履歴情報をセーブします
        /// </summary>
        /// <param name="save"></param>
        private void UpdateFormHistoryRepository( FormBase entity, List<Action<IDaoFactory>> save)
        {
            save.Add(factory =>
            {
                // The entity was captured when the action was queued. A null entity makes the
                // action a no-op, and no history row is written.
                if (entity == null)
                {
                    return;
                }

                var formForService = UnityContainerExtensions.Resolve<IFormBaseUtility>(UnitySingleton.Instance.Container);

                formForService.CreateFormHistory( entity, factory);
            });
        }

        /// <summary>
        /// 保存された過去帳票を取得します。
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        private FormBase GetFormData(Guid guid)
        {
            // Delegates the lookup to IFormBaseUtility. The result is GetForm's value, with null
            // meaning no saved form has that guid.
            var formForService = UnityContainerExtensions.Resolve<IFormBaseUtility>(UnitySingleton.Instance.Container);

            var form = formForService.GetForm(guid);

            if (form == null)
            {
                return null;
            }
            return  form;
        }

        /// <summary>
        /// ジャンプリストを更新します。
        /// </summary>
        private void RefreshJumpList()
        {
            // This dao comes from IDaoManager rather than a save factory. The jump list is
            // therefore read from stored data, separately from the queued save actions.
            var dao = UnityContainerExtensions.Resolve<IDaoManager>(UnitySingleton.Instance.Container).GetDao<IRecentlyCreatedFormDao>();
            // A DataAccessException anywhere in this block is caught and ignored. In that case
            // RefreshJumpList is never reached and the jump list keeps its previous entries.
            try
            {
                // Takes at most the ten newest entries by DateCreated, matching the ten entries
                // kept by the recent-form action.
                var recently = dao.GetQuery().OrderByDescending(x => x.DateCreated).AsEnumerable().Take(10);
                var defs = new List<JumpListParameter>();
                foreach (var f in recently)
                {
                    // Each entry is built inside a ThreadCultureContext created with "en-US". The
                    // dates in the title and in the arguments are formatted within that context.
                    using (var c = new ThreadCultureContext("en-US", null))
                    {
                        // Title holds date, padded number, display name of the type and customer
                        // name. Arguments has the form -f "{guid}" "date" "number". A null FormNo
                        // is written as the literal text null, so the receiving side can tell it
                        // apart from a number.
                        defs.Add(new JumpListParameter
                        {
                            AppPath = Assembly.GetEntryAssembly().Location,
                            Title = string.Format("{0} {1} {2} {3}", f.DateCreated.ToShortDateString(), JumpListFormNo(f.FormNo), f.FormType.ToDisplayString(), f.CustomerName),
                            Arguments = string.Format("-f \"{{{0}}}\" \"{1}\" \"{2}\"", f.FormID, f.DateCreated.ToShortDateString(),
                                                                           f.FormNo.HasValue ? f.FormNo.ToString() : "null")
                        });
                    }
                }

                // Republishes the whole list under the category 最近作成した帳票, using the entries
                // gathered above.
                IJumpListService service = new JumpListService();
                service.RefreshJumpList("最近作成した帳票", defs);
            }
            catch (DataAccessException)
            {
            }
        }

        /// <summary>
        /// ジャンプリストに表示するフォーマットを作成します。
        /// </summary>
        /// <param name="formNo"></param>
        /// <returns></returns>
        private string JumpListFormNo(int? formNo)
        {
            // The format pads the number to eight digits: 123 gives "00000123". A null number
            // formats as an empty string, so a run of spaces is returned instead, keeping the
            // title fields aligned.
            var formNoStr = string.Format("{0:00000000}", formNo);
            if (string.IsNullOrEmpty(formNoStr))
            {
                return "　　　　  ";
            }

            return formNoStr;
        }

        /// <summary>
        /// 入力された帳票データをモデルに反映し、保存します。
        /// </summary>
        private void SaveFormModel(FormBase form)
        {
            // DateUpdated is set to now. For a new form DateCreated takes the same instant. For an
            // existing form the stored creation date is kept.
            form.DateUpdated = DateTime.Now;
            form.DateCreated = Founder.IsNewForm ? form.DateUpdated : form.DateCreated;
            form.FormType = Layout.FormType;
            // Uses the same FormNo rule as the recent-form entry: empty becomes null, and other
            // text must parse as an int.
            form.FormNo = !string.IsNullOrEmpty(FormNo.Value) ? (int?)int.Parse(FormNo.Value) : null;
            form.FormDate = FormDate.Value;

            form.Abstract = Abstract.Value;

            form.BusinessName = BusinessName.Value;
            form.OwnZip = OwnZip.Value;
            form.OwnAddress1 = OwnAddress1.Value;
            form.OwnAddress2 = OwnAddress2.Value;
            form.OwnTel = OwnTel.Value;
            form.OwnFax = OwnFax.Value;
            form.SalesPerson = SalesPerson.Value;

            form.BankName = BankName.Value;
            form.BankKana = BankKana.Value;
            form.BankCode = BankCode.Value;
            form.BranchName = BranchName.Value;
            form.BranchKana = BranchKana.Value;
            form.BranchCode = BranchCode.Value;
            form.AccountType = AccountType.Value;
            form.AccountNumber = AccountNumber.Value;
            form.AccountName = AccountName.Value;
            form.AccountKana = AccountKana.Value;
            
            form.CustomerCode = CustomerCode.Value;
            form.CustomerName = CustomerName.Value;
            form.CustomerZip = CustomerZip.Value;
            form.CustomerAddress1 = CustomerAddress1.Value;
            form.CustomerAddress2 = CustomerAddress2.Value;
            form.CustomerTel = CustomerTel.Value;
            form.CustomerFax = CustomerFax.Value;
            form.CustomerPosition = CustomerPosition.Value;
            form.CustomerDepartment = CustomerDepartment.Value;
            form.CustomerContactPerson = CustomerContactPerson.Value;
            form.CustomerTitle = CustomerTitle.Value;

            form.QuoteSubject = QuoteSubject.Value;
            form.QuoteDeliveryDueDate = QuoteDeliveryDueDate.Value;
            form.QuoteDealProcess = QuoteDealProcess.Value;
            form.QuoteDeliveryPlace = QuoteDeliveryPlace.Value;
            form.QuoteExpirationDate = QuoteExpirationDate.Value;

            // Each optional list is cleared and refilled in the view's order. The position of a
            // value in the entity's list therefore matches its position in the editor.
            form.OptionalStrings.Clear();
            foreach (var w in OptionalStrings)
            {
                form.OptionalStrings.Add(w.Value);
            }

            form.OptionalNumbers.Clear();
            foreach (var w in OptionalNumbers)
            {
                form.OptionalNumbers.Add(w.Value);
            }

            form.OptionalDates.Clear();
            foreach (var w in OptionalDates)
            {
                form.OptionalDates.Add(w.Value);
            }

            // Keeps the nested shape of the seal list, one inner collection per group. Each seal
            // view model runs Save first, so its Model holds the current input before it is added.
            form.SealList.Clear();
            foreach (var excel in SealList)
            {
                var es = new ObservableCollection<SalesPersonSeal>();
                foreach (var ws in excel)
                {
                    ws.Save();
                    es.Add(ws.Model);
                }
                form.SealList.Add(es);
            }

            /// 請求書、領収書、納品書、見積書兼納品書に対して行う入力
            var seikyu = form as FormBillingBase;
            // The totals are copied only for forms that derive from FormBillingBase.
            if (seikyu != null)
            {
                seikyu.Total = Total.Value;
                seikyu.ConsumptionTax = ConsumptionTax.Value;
                seikyu.GensenZeigaku = GensenZeigaku.Value;
                seikyu.TotalWithoutTax = TotalWithoutTax.Value;
                seikyu.PrevTotal = PrevTotal.Value;
                seikyu.PaidMoney = PaidMoney.Value;
                seikyu.CarryOver = CarryOver.Value;
                seikyu.ThisBuy = ThisBuy.Value;
                seikyu.ThisTotal = ThisTotal.Value;
            }

            /// 領収書に対して行う入力
            var recipt = form as FormRecipt;
            if (recipt != null)
            {
                // These fields exist only on receipts, so they are set only when the cast to
                // FormRecipt succeeds.
                recipt.RecieptPrice = RecieptPrice.Value;
                recipt.RecieptIncludedTax = RecieptIncludedTax.Value;
            }

            /// 納品書、見積書兼納品書に対して行う入力
            var quote = form as FormQuoteDeliveryInvoice;

            /// 見積書兼納品書かどうかを判別
            if ((quote != null) && !(form is FormDetailed))
            {
                // Reached only for FormQuoteDeliveryInvoice instances that are not FormDetailed. A
                // detailed form skips this branch even if it derives from that type, and gets its
                // rows from the FormDetailed block below.
                quote.TaxCounting = TaxCounting.Value;
                quote.Rounding = Rounding.Value;
                quote.GensenZeigakuType = GensenZeigakuType.Value;

                SaveFormItems<FormItem>(quote.Items);
                quote.FukkoZeiSetting = FukkotokubetsuShotokuZei.Value;
                // TaxBaseDate is stored only while UseTaxDate is on. Otherwise it is null,
                // whatever TaxDate holds.
                quote.TaxBaseDate = UseTaxDate.Value ? TaxDate.Value : null;
            }

            // 方眼紙帳票を判別
            var detail = form as FormDetailed;
            if (detail != null)
            {
                SaveFormItems<FormDetailedItem>(detail.Items);
            }

            // 履歴をもっているか判別
            if (!(Founder.IsNewForm || Founder.IsHistory))
            {
                // Hidden data is saved only for an existing form that was not opened from history.
                SaveHiddenData(form);
            }
        }

        /// <summary>
        /// 明細行の入力をモデルに反映し、帳票の明細を行の順に入れ替えます。
        /// </summary>
        /// <typeparam name="T">明細の型</typeparam>
        /// <param name="items">帳票の明細</param>
        private void SaveFormItems<T>(ObservableCollection<T> items) where T : FormItemBase
        {
            // The entity's rows are cleared and rebuilt from FormItems in grid order, so deleted
            // or reordered rows are reflected. Each row first writes its input into Model. The
            // cast to T throws InvalidCastException if a row's model is of another type.
            items.Clear();
            foreach (var row in FormItems)
            {
                row.SaveFormItemModel();
                items.Add((T)row.Model);
            }
        }

        /// <summary>
        /// 入力された帳票レイアウトデータをモデルに反映し、保存します。
        /// </summary>
        /// <param name="layout"></param>
        private void SaveFormLayout(LayoutBase layout)
        {
            // A null layout returns at once. Otherwise the layout is used only as this guard, and
            // SaveLayoutControls does the work.
            if (layout == null)
            {
                return;
            }

            SaveLayoutControls();
        }
    }
}
