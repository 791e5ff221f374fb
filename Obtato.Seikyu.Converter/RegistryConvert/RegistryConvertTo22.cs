/*
 * Creates the 22.0 registry root key and fills it by copying each setting from the 21.0 root key,
 * using a source-to-target item map that Initialize builds. RegistryConvert first calls
 * Initialize, then resolves an IRegistryAccess from ConvertUnityContainer and uses that one object
 * to create, open, copy and, on failure, delete keys. The opened keys are held in the base-class
 * properties BaseRegistryRootKey and NewRegistryRootKey, so the finally block can close whichever
 * were opened. Any failure is logged, the half-written 22.0 key is removed, and the error surfaces
 * as a ConverterException.
 */
using Unity;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.RegistryConvert
{
    /// <summary>
    /// 請求21.0 のレジストリ設定を新しく作る請求22.0 のキーへコンバートします。
    /// </summary>
    internal class RegistryConvertTo22 : RegistryConvertBase
    {
        /// <summary>
        /// レジストリ設定のコンバートを行います。
        /// </summary>
        internal void RegistryConvert()
        {
            // 必要な情報の設定を行います
            Initialize();

            // Resolved before the try block so the catch can still reach it to delete the new key.
            // If Resolve itself throws, nothing has been created yet: the exception leaves without
            // rollback or ConverterException wrapping, and the finally block, never entered,
            // closes nothing.
            var access = ConvertUnityContainer.Resolve<IRegistryAccess>();
            // Everything from key creation to the last copy sits in one try, so a failure at any
            // step, including CreateRootKey itself, takes the same rollback path. Copies already
            // written are not undone one by one; the whole 22.0 key is removed instead.
            try
            {
                // コンバート先キーの新規作成
                access.CreateRootKey(RegistryAccess.VERSION_22);

                // ルートキーの取得
                BaseRegistryRootKey = access.OpenBaseRootKey(RegistryAccess.VERSION_21);
                // The source is opened with OpenBaseRootKey and the target with OpenRootKey. Both
                // handles are kept in base-class properties rather than locals so the finally
                // block can close them. If an open throws, the property keeps whatever it held
                // before, and the null checks below decide whether it is closed.
                NewRegistryRootKey = access.OpenRootKey(RegistryAccess.VERSION_22);

                // コンバート元とコンバート先のコピーリストにあるパラメータのコピー
                foreach (RegistryItem key in ConvertCopyList.Keys)
                {
                    // Each pass hands one 21.0 item and its 22.0 partner to CopyRegistryValue. The
                    // first exception ends the loop, so later items are never copied and the catch
                    // discards the partial key. For every entry except the data file name, both
                    // sides are the same RegistryItem object, because RegistryItemType22 inherits
                    // those fields unchanged.
                    access.CopyRegistryValue(BaseRegistryRootKey, NewRegistryRootKey, key, ConvertCopyList[key]);
                }
            }
            catch (System.Exception ex)
            {
                // Logged before the cleanup so the cause of the failure is recorded even if the
                // delete below also fails.
                Logger.Error(ex, "レジストリが書き込めませんでした。");
                // 書きかけのキーを削除する
                try
                {
                    // Removes the 22.0 key created at the start so no partly filled key remains.
                    // This runs before the finally block, so both root key handles are still open
                    // at this point.
                    access.DeleteRootKey(RegistryAccess.VERSION_22);
                }
                catch (System.Exception innerEx)
                {
                    // A failed delete is only logged and then swallowed, so the exception that
                    // leaves the method always describes the original failure, not the cleanup.
                    Logger.Error(innerEx, "レジストリが書き込めませんでした。");
                }
                // The original exception becomes the inner exception and its message is reused.
                // Callers catch a single ConverterException type while the full cause and its
                // stack trace stay reachable through InnerException.
                throw new ConverterException(ex.Message, ex);
            }
            finally
            {
                // Runs both on success and after the catch rethrows; the null checks skip any key
                // whose open call never completed or returned null.
                if (BaseRegistryRootKey != null)
                {
                    BaseRegistryRootKey.Close();
                }

                // Checked independently of the source key, so when only the source was opened,
                // that handle is still closed above.
                if (NewRegistryRootKey != null)
                {
                    NewRegistryRootKey.Close();
                }
            }
        }

        /// <summary>
        /// レジストリコンバートに必要な情報の設定を行います。
        /// </summary>
        private void Initialize()
        {
            //============================================
            // コピーパラメータ
            //============================================
            ConvertCopyList.Add(RegistryItemType21.SettingIme, RegistryItemType22.SettingIme);
            // Each Add pairs a 21.0 item, as the key, with the 22.0 item it is copied to, as the
            // value; RegistryConvert enumerates the keys and looks up each value.
            ConvertCopyList.Add(RegistryItemType21.SettingBackup, RegistryItemType22.SettingBackup);
            ConvertCopyList.Add(RegistryItemType21.SettingBackupDirectory, RegistryItemType22.SettingBackupDirectory);
            ConvertCopyList.Add(RegistryItemType21.SettingBackupToDbs, RegistryItemType22.SettingBackupToDbs);
            // The State items keep the same subkey and value name in both versions. For example,
            // StateShowProductDetail is State with value ShowProductDetail and a DWord default of
            // 1 on each side.
            ConvertCopyList.Add(RegistryItemType21.StateShowProductDetail, RegistryItemType22.StateShowProductDetail);
            ConvertCopyList.Add(RegistryItemType21.StateShowCustomerDetail, RegistryItemType22.StateShowCustomerDetail);
            ConvertCopyList.Add(RegistryItemType21.StateFormListDisplayType, RegistryItemType22.StateFormListDisplayType);
            ConvertCopyList.Add(RegistryItemType21.StateShowFormDetail, RegistryItemType22.StateShowFormDetail);
            ConvertCopyList.Add(RegistryItemType21.StateFormOrder, RegistryItemType22.StateFormOrder);
            ConvertCopyList.Add(RegistryItemType21.StateCustomerOrder, RegistryItemType22.StateCustomerOrder);
            ConvertCopyList.Add(RegistryItemType21.StateProductOrder, RegistryItemType22.StateProductOrder);
            ConvertCopyList.Add(RegistryItemType21.StateShowFrameOption, RegistryItemType22.StateShowFrameOption);
            ConvertCopyList.Add(RegistryItemType21.StateShowGridLine, RegistryItemType22.StateShowGridLine);
            ConvertCopyList.Add(RegistryItemType21.StateSnapGridLine, RegistryItemType22.StateSnapGridLine);
            ConvertCopyList.Add(RegistryItemType21.StateShowProductSearch, RegistryItemType22.StateShowProductSearch);
            ConvertCopyList.Add(RegistryItemType21.StateShowCustomerSearch, RegistryItemType22.StateShowCustomerSearch);
            // Column-visibility items from here on live in deeper subkeys such as
            // State\FormTemplateColumn, and pair by field name just like the flat State items.
            ConvertCopyList.Add(RegistryItemType21.FormTemplateShowCustomerName, RegistryItemType22.FormTemplateShowCustomerName);
            ConvertCopyList.Add(RegistryItemType21.FormTemplateShowContactPerson, RegistryItemType22.FormTemplateShowContactPerson);
            ConvertCopyList.Add(RegistryItemType21.FormTemplateShowFormType, RegistryItemType22.FormTemplateShowFormType);
            ConvertCopyList.Add(RegistryItemType21.FormTemplateShowTotal, RegistryItemType22.FormTemplateShowTotal);
            ConvertCopyList.Add(RegistryItemType21.FormTemplateShowDateUpdated, RegistryItemType22.FormTemplateShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType21.FormTemplateShowDateCreated, RegistryItemType22.FormTemplateShowDateCreated);
            ConvertCopyList.Add(RegistryItemType21.FavoriteSearchShowSearchCriteria, RegistryItemType22.FavoriteSearchShowSearchCriteria);
            ConvertCopyList.Add(RegistryItemType21.FavoriteSearchShowDateUpdated, RegistryItemType22.FavoriteSearchShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType21.FavoriteSearchShowDateCreated, RegistryItemType22.FavoriteSearchShowDateCreated);
            ConvertCopyList.Add(RegistryItemType21.ProductShowProductNameKana, RegistryItemType22.ProductShowProductNameKana);
            ConvertCopyList.Add(RegistryItemType21.ProductShowUnit, RegistryItemType22.ProductShowUnit);
            ConvertCopyList.Add(RegistryItemType21.ProductShowEachWithTax, RegistryItemType22.ProductShowEachWithTax);
            ConvertCopyList.Add(RegistryItemType21.ProductShowEachWithoutTax, RegistryItemType22.ProductShowEachWithoutTax);
            ConvertCopyList.Add(RegistryItemType21.ProductShowTaxClass, RegistryItemType22.ProductShowTaxClass);
            ConvertCopyList.Add(RegistryItemType21.ProductShowRating, RegistryItemType22.ProductShowRating);
            ConvertCopyList.Add(RegistryItemType21.ProductShowMemo, RegistryItemType22.ProductShowMemo);
            ConvertCopyList.Add(RegistryItemType21.ProductShowDateUpdated, RegistryItemType22.ProductShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType21.ProductShowDateCreated, RegistryItemType22.ProductShowDateCreated);
            ConvertCopyList.Add(RegistryItemType21.CustomerShowCustomerNameKana, RegistryItemType22.CustomerShowCustomerNameKana);
            ConvertCopyList.Add(RegistryItemType21.CustomerShowZip, RegistryItemType22.CustomerShowZip);
            ConvertCopyList.Add(RegistryItemType21.CustomerShowAddress1, RegistryItemType22.CustomerShowAddress1);
            ConvertCopyList.Add(RegistryItemType21.CustomerShowAddress2, RegistryItemType22.CustomerShowAddress2);
            ConvertCopyList.Add(RegistryItemType21.CustomerShowTel, RegistryItemType22.CustomerShowTel);
            ConvertCopyList.Add(RegistryItemType21.CustomerShowFax, RegistryItemType22.CustomerShowFax);
            ConvertCopyList.Add(RegistryItemType21.CustomerShowPosition, RegistryItemType22.CustomerShowPosition);
            ConvertCopyList.Add(RegistryItemType21.CustomerShowDepartment, RegistryItemType22.CustomerShowDepartment);
            ConvertCopyList.Add(RegistryItemType21.CustomerShowContactPerson, RegistryItemType22.CustomerShowContactPerson);
            ConvertCopyList.Add(RegistryItemType21.CustomerShowTitle, RegistryItemType22.CustomerShowTitle);
            ConvertCopyList.Add(RegistryItemType21.CustomerShowRating, RegistryItemType22.CustomerShowRating);
            ConvertCopyList.Add(RegistryItemType21.CustomerShowMemo, RegistryItemType22.CustomerShowMemo);
            ConvertCopyList.Add(RegistryItemType21.CustomerShowDateUpdated, RegistryItemType22.CustomerShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType21.CustomerShowDateCreated, RegistryItemType22.CustomerShowDateCreated);
            // The five history items come from State\FormHistory, a subkey without the Column
            // suffix its siblings use.
            ConvertCopyList.Add(RegistryItemType21.FormHistoryShowCustomer, RegistryItemType22.FormHistoryShowCustomer);
            ConvertCopyList.Add(RegistryItemType21.FormHistoryShowFormDate, RegistryItemType22.FormHistoryShowFormDate);
            ConvertCopyList.Add(RegistryItemType21.FormHistoryShowFormType, RegistryItemType22.FormHistoryShowFormType);
            ConvertCopyList.Add(RegistryItemType21.FormHistoryShowFormNo, RegistryItemType22.FormHistoryShowFormNo);
            ConvertCopyList.Add(RegistryItemType21.FormHistoryShowTotal, RegistryItemType22.FormHistoryShowTotal);
            ConvertCopyList.Add(RegistryItemType21.FormListShowCustomerName, RegistryItemType22.FormListShowCustomerName);
            ConvertCopyList.Add(RegistryItemType21.FormListShowContactPerson, RegistryItemType22.FormListShowContactPerson);
            ConvertCopyList.Add(RegistryItemType21.FormListShowFormDate, RegistryItemType22.FormListShowFormDate);
            ConvertCopyList.Add(RegistryItemType21.FormListShowFormNo, RegistryItemType22.FormListShowFormNo);
            ConvertCopyList.Add(RegistryItemType21.FormListShowTotal, RegistryItemType22.FormListShowTotal);
            ConvertCopyList.Add(RegistryItemType21.FormListShowFormType, RegistryItemType22.FormListShowFormType);
            ConvertCopyList.Add(RegistryItemType21.FormListShowDateUpdated, RegistryItemType22.FormListShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType21.FormListShowDateCreated, RegistryItemType22.FormListShowDateCreated);
            ConvertCopyList.Add(RegistryItemType21.FormListShowPrinted, RegistryItemType22.FormListShowPrinted);
            ConvertCopyList.Add(RegistryItemType21.FormListShowPaid, RegistryItemType22.FormListShowPaid);
            ConvertCopyList.Add(RegistryItemType21.FormListShowLayoutName, RegistryItemType22.FormListShowLayoutName);
            ConvertCopyList.Add(RegistryItemType21.FormListShowMemo, RegistryItemType22.FormListShowMemo);
            // The four geometry items carry a DWord default of -1 on both sides, and the window
            // state item carries the string "Normal".
            ConvertCopyList.Add(RegistryItemType21.GeneralWindowPosX, RegistryItemType22.GeneralWindowPosX);
            ConvertCopyList.Add(RegistryItemType21.GeneralWindowPosY, RegistryItemType22.GeneralWindowPosY);
            ConvertCopyList.Add(RegistryItemType21.GeneralWindowHeight, RegistryItemType22.GeneralWindowHeight);
            ConvertCopyList.Add(RegistryItemType21.GeneralWindowWidth, RegistryItemType22.GeneralWindowWidth);
            ConvertCopyList.Add(RegistryItemType21.GeneralWindowState, RegistryItemType22.GeneralWindowState);
            // Kind and Folder resolve to the same RegistryItemType15 objects on both sides, so
            // each is copied between identical paths and value names.
            ConvertCopyList.Add(RegistryItemType21.DataKind, RegistryItemType22.DataKind);
            ConvertCopyList.Add(RegistryItemType21.DataFolder, RegistryItemType22.DataFolder);
            // This is the only pair whose two sides differ. RegistryItemType21.DataDataSource has
            // the default "Seikyu.SD21" and RegistryItemType22.DataDataSource has "Seikyu.SD22",
            // while the path Data and the value name DataSource stay the same.
            ConvertCopyList.Add(RegistryItemType21.DataDataSource, RegistryItemType22.DataDataSource);
            // Added after the data items although it is declared beside the other Setting items;
            // every item added here is copied wherever it appears in this list.
            ConvertCopyList.Add(RegistryItemType21.SettingImeRomanMode, RegistryItemType22.SettingImeRomanMode);
            ConvertCopyList.Add(RegistryItemType21.StateExchangePath, RegistryItemType22.StateExchangePath);
            ConvertCopyList.Add(RegistryItemType21.StateShowAllLayout, RegistryItemType22.StateShowAllLayout);
            // These three heights and the four group items below exist only from
            // RegistryItemType18 onward; RegistryItemType21 and 22 reach them through inheritance.
            ConvertCopyList.Add(RegistryItemType21.StateDetailPanelHeightCustomer, RegistryItemType22.StateDetailPanelHeightCustomer);
            ConvertCopyList.Add(RegistryItemType21.StateDetailPanelHeightProduct, RegistryItemType22.StateDetailPanelHeightProduct);
            ConvertCopyList.Add(RegistryItemType21.StateDetailPanelHeightForm, RegistryItemType22.StateDetailPanelHeightForm);
            // Group open or closed flags, each a DWord with a default of 1 on both sides.
            ConvertCopyList.Add(RegistryItemType21.FormListExpandedGroupExpandedChohyo, RegistryItemType22.FormListExpandedGroupExpandedChohyo);
            ConvertCopyList.Add(RegistryItemType21.FormListExpandedGroupExpandedPrice, RegistryItemType22.FormListExpandedGroupExpandedPrice);
            ConvertCopyList.Add(RegistryItemType21.FormListExpandedGroupExpandedNote, RegistryItemType22.FormListExpandedGroupExpandedNote);
            // The 83 Add calls cover every item declared in RegistryItemType15 and
            // RegistryItemType18. A new item must be added both to the type tables and to this
            // list to be carried into 22.0.
            ConvertCopyList.Add(RegistryItemType21.FormListExpandedGroupExpandedMeisai, RegistryItemType22.FormListExpandedGroupExpandedMeisai);
        }
    }
}
