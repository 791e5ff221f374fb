/*
 * Builds documents from the forms selected in the list and runs the list's other form commands:
 * detailed statements, receipts, opening a form's history for editing, saving a form as a
 * template, and the invoice output command. The statement and receipt handlers share one flow.
 * Each selected row is re-read by ID through IFormDao, and IsSameCustomer checks every form
 * against the first. If any customer differs, the user gets a Yes/No/Cancel prompt: Yes makes one
 * document per customer group, No makes one document for everything, and Cancel stops. After
 * writing, Mediator broadcasts "UpdateFormListMessge" so the lists reload. Commands are created
 * lazily, and their can-execute checks depend only on how many rows are selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormList.Common;
using Obtato.Seikyu.Presentation.MainWindow.Arguments;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.ViewModels.FormEdit;

namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
	public partial class DetailListViewModel : ChildViewModelBase
	{
		#region 明細書印刷

		/// <summary>
		/// 明細書印刷コマンド実行
		/// </summary>
		private void OnAddDetailedFormCommand(object sender)
		{
			// Stops when nothing is selected, because the code below calls First() on the gathered
			// forms, which would throw on an empty list.
			if (SelectedItemCollection.Count < 1)
			{
				return;
			}

			this.Logger.Info("請求明細書作成");

			// 請求書作成元データを取得
			var formCollection = new List<FormBase>();

			foreach (var vm in SelectedItemCollection)
			{
				// Reads the stored form again instead of using the list row; First() throws if no
				// row with that ID exists any more.
				var form = Context.GetDao<IFormDao>().GetQuery()
									 .Where(x => x.ID == vm.Item.ID)
									 .AsEnumerable().Take(1).First();
				formCollection.Add(form);
			}

			// 最初の請求書ファイルを比較用に保持
			var firstForm = formCollection.AsEnumerable().First();

			// 取引先が連続しているか判定
			bool isContinue = true;
			// Each form is compared with the first one, so a single differing customer anywhere in
			// the selection is enough to trigger the prompt.
			foreach (var form in formCollection)
			{
				if (!IsSameCustomer(form, firstForm))
				{
					isContinue = false;
					break;
				}
			}

			// Starts as Yes, so a single-customer selection goes straight to the grouping branch
			// without a prompt and yields exactly one group.
			var messageResult = MessageBoxResult.Yes;
			if (isContinue == false)
			{

				// Yes leads to the grouping branch below, No leads to the single merged statement
				// in the else branch, and Cancel ends the command.
				messageResult = this.DialogService.Show(string.Format(Properties.Resources.Message003_M901, "請求明細書"),
						MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);

				if (messageResult == MessageBoxResult.Cancel)
				{
					return;
				}
			}

			#region 請求明細書テンプレート作成

			// 帳票設定を取得
			try
			{
				// Any exception falls back to ShowFormTotal = true and Ceiling rounding, and that
				// includes the NullReferenceException when no settings row exists. These
				// view-model fields are set before MakeFormDetailed runs.
				var settings = Context.GetDao<ISettingDao>().GetQuery().AsEnumerable().Take(1).FirstOrDefault();
				ShowFormTotal = settings.FormOption.ShowFormTotal;
				TaxFractionHandling = settings.FormOption.TaxFractionHandling;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "ファイルが読み込めませんでした。");
				ShowFormTotal = true;
				TaxFractionHandling = FractionHandling.Ceiling;
			}



			// 作成された明細書件数保持
			var createdFormNo = 0;

			// 作成された明細書の取引件数
			var createFormCount = 0;
			// エラー種類クリア
			ErrorCodes.Clear();

			// アップデートするのはデータベースからとってきたデータ
			if (messageResult == MessageBoxResult.Yes)
			{
				// 取引先もしくは作成完了日が別の場合はわける
				var formData = (from x in formCollection.AsQueryable<FormBase>()
								orderby x.CustomerCode,
										 x.CustomerName,
										 x.CustomerZip,
										 x.CustomerAddress1,
										 x.CustomerAddress2,
										 x.CustomerTel,
										 x.CustomerFax,
										 x.CustomerPosition,
										 x.CustomerDepartment,
										 x.CustomerContactPerson,
										 x.CustomerTitle,
										 x.FormDate,
										 x.FormNo
								 select x);

				// 取引先ごとに分ける
				List<List<FormBase>> collection = new List<List<FormBase>>();
				List<FormBase> unit = new List<FormBase>();
				// Seeding prev with the first sorted form means the first comparison matches, so
				// no empty group is added. Example: sorted A1, A2, B1 gives [A1, A2] and [B1].
				// Because prev only moves when a group starts, each form is compared with its
				// group's first form.
				var prev = formData.AsEnumerable().Take(1).First();
				foreach (var form in formData)
				{
					// 作成年月日が違った場合は別の塊にする
					if (!IsSameCustomer(form, prev))
					{
						collection.Add(unit);
						unit = new List<FormBase>();
						prev = form;
					}
					unit.Add(form);
				}
				collection.Add(unit);
				// Counts groups, not statements confirmed as created. MakeFormDetailed separately
				// advances createdFormNo through ref, and both values go to ShowMessage.
				createFormCount = collection.Count();

				// 取引先ごとに明細書作成
				foreach (var list in collection)
				{
					MakeFormDetailed(list, list.AsEnumerable().First(), ref createdFormNo);
				}
			}
			else
			{
				// すべて同一 => 明細書１枚として作成
				var formData = from x in formCollection.AsQueryable<FormBase>()
							   orderby x.FormDate,
										x.FormNo
							   select x;
				// The header source is the first form in selection order, while the list passed
				// alongside it is sorted by date and then number.
				var firstFormData = formCollection.AsEnumerable().First();
				createFormCount = 1;
				MakeFormDetailed(formData.ToList(), firstFormData, ref createdFormNo);
			}

			// 更新通知
			Mediator.Instance.NotifyColleagues<object>("UpdateFormListMessge", null);
			// Runs after the refresh broadcast, so the list has already been asked to reload when
			// the result message appears.
			ShowMessage(createdFormNo, createFormCount);

			#endregion
		}

		#endregion

		#region 領収書印刷

		/// <summary>
		/// 領収書印刷コマンドのインスタンスを取得
		/// </summary>
		public SimpleCommand<object, object> AddRecieptFormCommand
		{
			get
			{
				// Built on first access and then reused, so bindings always get the same command
				// instance.
				if (_addRecieptFormCommand == null)
				{
					_addRecieptFormCommand = new SimpleCommand<object, object>(CanExecuteAddRecieptFormCommand, OnAddRecieptFormCommand);
				}
				return _addRecieptFormCommand;
			}
		}

		/// <summary>
		/// 領収書印刷コマンド実行可能判定
		/// </summary>
		private bool CanExecuteAddRecieptFormCommand(object sender)
		{
			// Only an empty selection disables the receipt command; no form type is checked here.
			return this.SelectedItemCollection.Count > 0;
		}

		/// <summary>
		/// 領収書印刷コマンド実行
		/// </summary>
		private void OnAddRecieptFormCommand(object sender)
		{
			if (SelectedItemCollection.Count < 1)
			{
				return;
			}

			this.Logger.Info("領収証作成");

			// 領収書作成元データを取得
			var formCollection = new List<FormBase>();
			foreach (var vm in SelectedItemCollection)
			{
				var form = Context.GetDao<IFormDao>().GetQuery()
									 .Where(x => x.ID == vm.Item.ID)
									 .AsEnumerable().Take(1).First();
				formCollection.Add(form);
			}

			// 最初の請求書ファイルを比較用に保持
			var firstForm = formCollection.AsEnumerable().First();

			// 取引先が連続しているか判定
			bool isContinue = true;
			foreach (var form in formCollection)
			{
				if (!IsSameCustomer(form, firstForm))
				{
					isContinue = false;
					break;
				}
			}

			// Default Yes has the same meaning as in the statement command: without a prompt,
			// grouping by customer applies.
			var messageResult = MessageBoxResult.Yes;	// 確認結果メッセージ格納用変数
			if (isContinue == false)
			{
				// 確認ダイアログを表示する
				messageResult = this.DialogService.Show(string.Format(Properties.Resources.Message003_M901, "領収証"),
						MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);

				if (messageResult == MessageBoxResult.Cancel)
				{
					return;
				}
			}

			#region 領収証テンプレート作成

			// 作成された明細書件数保持
			var updateForms = new List<Guid>();
			// 作成された領収証の番号
			var createdFormNo = 0;
			// 作成された領収証の件数
			var createFormCount = 0;

			try
			{
				// Everything below runs in one transaction. The list is rebuilt from fresh reads
				// and keeps only Detailed, DeliveryInvoice and Quote forms, so selected receipts
				// and other types are ignored.
				Context.Transaction(x =>
				{
					// 作成元は下で選び直す (確認のために読んだ帳票は入れない)
					formCollection.Clear();
					foreach (var form in this.SelectedItemCollection)
					{
						// 印刷対象の帳票情報を取得
						FormBase createdForm = this.Context.GetDao<IFormDao>().GetQuery()
												 .Where(y => y.ID == form.Item.ID)
												 .AsEnumerable().Take(1).First();

						switch (createdForm.FormType)
						{
							case FormType.Detailed:
							case FormType.DeliveryInvoice:
							case FormType.Quote:
								formCollection.Add(createdForm);
								break;

							default:
								break;
						}
					}

					// 作成元が無ければ作成しない
					if (formCollection.Count == 0)
					{
						// This return leaves only the transaction lambda. The outer method still
						// broadcasts the refresh, but createFormCount stays 0, so no message is
						// shown.
						return;
					}

					// 取引先もしくは作成完了日が別の場合はわける
					var formData = (from form in formCollection.AsQueryable<FormBase>()
									orderby form.CustomerCode,
										 form.CustomerName,
										 form.CustomerZip,
										 form.CustomerAddress1,
										 form.CustomerAddress2,
										 form.CustomerTel,
										 form.CustomerFax,
										 form.CustomerPosition,
										 form.CustomerDepartment,
										 form.CustomerContactPerson,
										 form.CustomerTitle,
										 form.FormDate,
										 form.FormNo
									select form);

					{
						// 取引先ごとに作成 (確認で「いいえ」ならすべてで1枚)
						List<List<FormBase>> collection = new List<List<FormBase>>();
						List<FormBase> unit = new List<FormBase>();
						// The split happens only when the answer was Yes. After No the condition
						// is always false, so every form ends up in one unit and produces one
						// receipt.
						var prev = formData.AsEnumerable().Take(1).First();
						foreach (var form in formData)
						{
							// 作成年月日が違った場合は別の塊にする
							if (messageResult == MessageBoxResult.Yes && !IsSameCustomer(form, prev))
							{
								collection.Add(unit);
								unit = new List<FormBase>();
								prev = form;
							}
							unit.Add(form);
						}
						collection.Add(unit);

						foreach (var list in collection)
						{
							// 塊の合計金額と消費税額で領収証を1枚作成する
							var price = list.Sum(f => ((FormBillingBase)f).Total);
							var tax = list.Sum(f => ((FormBillingBase)f).ConsumptionTax);
							// Each group gets one receipt for its summed Total and ConsumptionTax.
							// Example: totals 1000 and 2000 give a price of 3000. The count goes
							// up only when CreateNewFormRecipt returns true.
							if (CreateNewFormRecipt(list.AsEnumerable().First(), price, tax, ref createdFormNo, x))
							{
								createFormCount++;
							}
						}
					}
				});
			}
			catch (DataAccessException)
			{
				// A data access failure ends the command silently, with no refresh broadcast and
				// no message.
				return;
			}

			// 更新通知
			Mediator.Instance.NotifyColleagues<object>("UpdateFormListMessge", null);

			// 件数がゼロ件の場合は表示しない
			if (createFormCount <= 0)
			{
				// Skips the completion dialog when no receipt was created, for example when none
				// of the selected forms is an eligible type.
				return;
			}

			var msg = String.Format(Properties.Resources.Message003_M902, createFormCount, "領収証");

			this.DialogService.Show(msg, MessageBoxButton.OK, MessageBoxImage.Asterisk);

			#endregion
		}

		#endregion

		#region 帳票履歴

		/// <summary>
		/// 帳票履歴一覧表示コマンドのインスタンスを取得
		/// </summary>
		public SimpleCommand<object, object> ShowFormHistoryCommand
		{
			get
			{
				if (_showFormHistoryCommand == null)
				{
					_showFormHistoryCommand = new SimpleCommand<object, object>(CanExecuteShowFormHistoryCommand, OnShowFormHistoryCommand);
				}
				return _showFormHistoryCommand;
			}
		}

		/// <summary>
		/// 帳票履歴一覧表示コマンド実行可能判定
		/// </summary>
		private bool CanExecuteShowFormHistoryCommand(object sender)
		{
			// History is shown for exactly one form, so the handler can take the first selected
			// item.
			return SelectedItemCollection.Count == 1;
		}

		/// <summary>
		/// 帳票履歴一覧表示コマンド実行
		/// </summary>
		private void OnShowFormHistoryCommand(object sender)
		{
			this.Logger.Info("帳票履歴一覧表示");


			try
			{
				var listItem = SelectedItemCollection.AsEnumerable().FirstOrDefault();

				// 選択中の請求書履歴選択ダイアログを表示する
				var form = this.DialogService.ShowFormHistoryDialog(listItem.Item.ID);

				// A null result means the history dialog closed without a form being chosen.
				if (form != null)
				{
					// 請求書履歴修正画面を表示する
					IFormEdit viewModel = UnitySingleton.Instance.Container.Resolve<IFormEdit>();
					// A fresh IFormEdit is resolved from the Unity container and set up for the
					// chosen history entry on the local data source. It then opens as a workspace
					// under Parent.
					viewModel.InitializeEditFormHistory(form, DataSourceType.Local);
					Mediator.Instance.NotifyColleagues("InsertWorkspaceMessage", new InsertWorkspaceArgs((WorkspaceViewModelBase)Parent, viewModel));
				}
			}
			catch (DataAccessException)
			{
				return;
			}
		}

		#endregion

		#region 帳票テンプレート

		/// <summary>
		/// 帳票テンプレート登録コマンドのインスタンスを取得
		/// </summary>
		public SimpleCommand<object, object> AddFormTemplateCommand
		{
			get
			{
				if (_addFormTemplateCommand == null)
				{
					_addFormTemplateCommand = new SimpleCommand<object, object>(CanExecuteAddFormTemplateCommand, OnAddFormTemplateCommand);
				}
				return _addFormTemplateCommand;
			}
		}

		/// <summary>
		/// 帳票テンプレート登録コマンド実行可能判定
		/// </summary>
		private bool CanExecuteAddFormTemplateCommand(object sender)
		{
			return SelectedItemCollection.Count == 1;
		}

		/// <summary>
		/// 帳票テンプレート登録コマンド実行
		/// </summary>
		private void OnAddFormTemplateCommand(object sender)
		{
			// Only rejects multiple selections here; the can-execute check already requires
			// exactly one.
			if (SelectedItemCollection.Count > 1)
			{
				return;
			}
			var type = "帳票テンプレート";
			var formName = String.Empty;
			
			// Any answer other than OK on the name prompt cancels the command before logging or
			// reading data.
			if (DialogService.ShowG909(type + "名",out formName) != MessageBoxResult.OK)
			{
				return;
			}

			this.Logger.Info(type + "登録");

			var listItem = this.SelectedItemCollection.AsEnumerable().First();

			// 帳票データを取得
			FormBase form = this.Context.GetDao<IFormDao>().GetQuery()
									 .Where(x => x.ID == listItem.Item.ID)
									 .AsEnumerable().Take(1).First();

			//帳票をコピーして登録する
			FormBase newForm = null;

			// Each supported type is deep-copied and given a new ID and the entered name. Number,
			// date, printed flag and memos are cleared and both timestamps are set to now. The
			// receipt branch does not reset Paid. Any other type leaves newForm null and ends the
			// command at the check below.
			switch (form.FormType)
			{
				case FormType.DeliveryInvoice:
				case FormType.Quote:

					var invoiceForm = new FormQuoteDeliveryInvoice();
					// The deep copy replaces the instance made on the line above, so that
					// constructor only supplies the variable's type.
					invoiceForm = DeepCopyHelper.DeepCopy((FormQuoteDeliveryInvoice)form);
					invoiceForm.ID = Guid.NewGuid();
					invoiceForm.FormName = formName;
					invoiceForm.FormNo = null;
					invoiceForm.FormDate = null;
					invoiceForm.Printed = false;
					invoiceForm.Paid = false;
					invoiceForm.Memo = null;
					invoiceForm.SystemMemo = null;
					invoiceForm.DateUpdated = invoiceForm.DateCreated = DateTime.Now;
					newForm = invoiceForm;
					break;

				case FormType.Detailed:

					var detailedForm = new FormDetailed();
					detailedForm = DeepCopyHelper.DeepCopy((FormDetailed)form);
					detailedForm.ID = Guid.NewGuid();
					detailedForm.FormName = formName;
					detailedForm.FormNo = null;
					detailedForm.FormDate = null;
					detailedForm.Printed = false;
					detailedForm.Paid = false;
					detailedForm.Memo = null;
					detailedForm.SystemMemo = null;
					detailedForm.DateUpdated = detailedForm.DateCreated = DateTime.Now;
					newForm = detailedForm;
					break;

				case FormType.Receipt:
					var receiptForm = new FormRecipt();
					receiptForm = DeepCopyHelper.DeepCopy((FormRecipt)form);
					receiptForm.ID = Guid.NewGuid();
					receiptForm.FormName = formName;
					receiptForm.FormNo = null;
					receiptForm.FormDate = null;
					receiptForm.Printed = false;
					receiptForm.Memo = null;
					receiptForm.SystemMemo = null;
					receiptForm.DateUpdated = receiptForm.DateCreated = DateTime.Now;
					newForm = receiptForm;
					break;
			}

			if (newForm == null)
			{
				return;
			}

			try
			{
				// Saves the copy in a transaction. Only on success does the code broadcast
				// "AddFormTemplateMessage" with the new form and show the confirmation through
				// ShowG912.
				Context.Transaction(x =>
				{
					FormBaseUtility.CreateFormTemplete(newForm, x);
				});
			}
			catch (DataAccessException)
			{
				return;
			}

			// 通知
			Mediator.Instance.NotifyColleagues("AddFormTemplateMessage", newForm);

			//ダイアログ表示
			this.DialogService.ShowG912(type);
		}

		#endregion
		#region 請求書出力

		/// <summary>
		/// 請求書出力コマンドのインスタンスを取得
		/// </summary>
		public SimpleCommand<object, object> InvoiceOutputCommand
		{
			get
			{
				if (_invoiceOutputCommand == null)
				{
					_invoiceOutputCommand = new SimpleCommand<object, object>(CanExecuteInvoiceOutputCommand, OnInvoiceOutputCommand);
				}
				return _invoiceOutputCommand;
			}
		}

		/// <summary>
		/// 請求書出力コマンド実行可能判定
		/// </summary>
		private bool CanExecuteInvoiceOutputCommand(object sender)
		{
			// Like the receipt command, invoice output is enabled whenever at least one row is
			// selected.
			return SelectedItemCollection.Count > 0;
		}

		#endregion
	}
}
