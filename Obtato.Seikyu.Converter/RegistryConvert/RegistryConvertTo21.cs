/*
 * Builds a new version-21 registry root key from the version-20 settings. Initialize fills the
 * inherited ConvertCopyList with pairs of same-named items from RegistryItemType20 and
 * RegistryItemType21. RegistryConvert creates the 21 root key and opens the 20 source key and the
 * new target key into the inherited BaseRegistryRootKey and NewRegistryRootKey fields. It then
 * copies each listed value. No new items are created, so the 21 key holds only the mapped values.
 * A failure anywhere in that sequence deletes the partial 21 key and is rethrown as
 * ConverterException, and both handles are closed in every outcome.
 */
using Unity;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.RegistryConvert
{
    /// <summary>
    /// 請求20.0 のレジストリ設定を新しく作る請求21.0 のキーへコンバートします。
    /// </summary>
    internal class RegistryConvertTo21 : RegistryConvertBase
    {
        /// <summary>
        /// レジストリ設定のコンバートを行います。
        /// </summary>
        internal void RegistryConvert()
        {
            // 必要な情報の設定を行います
            Initialize();

            // The accessor is resolved outside the try block. A failure here or in Initialize
            // therefore propagates unchanged, with no log entry, no wrapping and no attempt to
            // delete the 21 key.
            var access = ConvertUnityContainer.Resolve<IRegistryAccess>();
            // Key creation, both opens and the copy loop share one failure path. Whichever of them
            // throws, the remaining work is skipped and the whole 21 root key is removed.
            try
            {
                // コンバート先キーの新規作成
                access.CreateRootKey(RegistryAccess.VERSION_21);

                // ルートキーの取得
                BaseRegistryRootKey = access.OpenBaseRootKey(RegistryAccess.VERSION_20);
                // The target key exists only after CreateRootKey, so it must be opened second. The
                // source uses OpenBaseRootKey and the target uses OpenRootKey. Both handles go
                // into inherited fields so the finally block can close them.
                NewRegistryRootKey = access.OpenRootKey(RegistryAccess.VERSION_21);

                // コンバート元とコンバート先のコピーリストにあるパラメータのコピー
                foreach (RegistryItem key in ConvertCopyList.Keys)
                {
                    // The entry's key is the 20 item to read, and its value is the 21 item to
                    // write. For example, the DataFolder pair reads RegistryItemType20.DataFolder
                    // from the source and writes RegistryItemType21.DataFolder into the new key. A
                    // throw on one entry ends the loop, so the remaining entries are left uncopied
                    // before rollback.
                    access.CopyRegistryValue(BaseRegistryRootKey, NewRegistryRootKey, key, ConvertCopyList[key]);
                }
            }
            catch (System.Exception ex)
            {
                // The original exception is logged first so its details are kept even if the
                // cleanup below also throws.
                Logger.Error(ex, "レジストリが書き込めませんでした。");
                // 書きかけのキーを削除する
                try
                {
                    // Deletion happens inside the catch block, before the finally block closes the
                    // handles, so NewRegistryRootKey may still be open at this point.
                    access.DeleteRootKey(RegistryAccess.VERSION_21);
                }
                catch (System.Exception innerEx)
                {
                    // A failed delete is logged and swallowed so that it cannot replace the
                    // original error thrown to the caller. In that case the partial 21 key may be
                    // left behind.
                    Logger.Error(innerEx, "レジストリが書き込めませんでした。");
                }
                // The original message is reused and the original exception is kept as the inner
                // exception, so the registry error that caused the failure stays reachable.
                throw new ConverterException(ex.Message, ex);
            }
            finally
            {
                // The null check lets the finally block run when an earlier step threw before this
                // field was assigned, for example when CreateRootKey failed.
                if (BaseRegistryRootKey != null)
                {
                    // Closing runs both after a normal finish and after ConverterException has
                    // been thrown from the catch block.
                    BaseRegistryRootKey.Close();
                }

                // The target handle is checked on its own because the source open can succeed
                // while the target open throws, which leaves only the source to close.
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
            ConvertCopyList.Add(RegistryItemType20.SettingIme, RegistryItemType21.SettingIme);
            // Every pair links an item to the same-named member of the next version's type, with
            // the 20 item first. The list holds 83 pairs, so adding a setting to the conversion
            // means adding one pair with both members.
            ConvertCopyList.Add(RegistryItemType20.SettingBackup, RegistryItemType21.SettingBackup);
            ConvertCopyList.Add(RegistryItemType20.SettingBackupDirectory, RegistryItemType21.SettingBackupDirectory);
            ConvertCopyList.Add(RegistryItemType20.SettingBackupToDbs, RegistryItemType21.SettingBackupToDbs);
            ConvertCopyList.Add(RegistryItemType20.StateShowProductDetail, RegistryItemType21.StateShowProductDetail);
            ConvertCopyList.Add(RegistryItemType20.StateShowCustomerDetail, RegistryItemType21.StateShowCustomerDetail);
            ConvertCopyList.Add(RegistryItemType20.StateFormListDisplayType, RegistryItemType21.StateFormListDisplayType);
            ConvertCopyList.Add(RegistryItemType20.StateShowFormDetail, RegistryItemType21.StateShowFormDetail);
            ConvertCopyList.Add(RegistryItemType20.StateFormOrder, RegistryItemType21.StateFormOrder);
            ConvertCopyList.Add(RegistryItemType20.StateCustomerOrder, RegistryItemType21.StateCustomerOrder);
            ConvertCopyList.Add(RegistryItemType20.StateProductOrder, RegistryItemType21.StateProductOrder);
            ConvertCopyList.Add(RegistryItemType20.StateShowFrameOption, RegistryItemType21.StateShowFrameOption);
            ConvertCopyList.Add(RegistryItemType20.StateShowGridLine, RegistryItemType21.StateShowGridLine);
            ConvertCopyList.Add(RegistryItemType20.StateSnapGridLine, RegistryItemType21.StateSnapGridLine);
            ConvertCopyList.Add(RegistryItemType20.StateShowProductSearch, RegistryItemType21.StateShowProductSearch);
            ConvertCopyList.Add(RegistryItemType20.StateShowCustomerSearch, RegistryItemType21.StateShowCustomerSearch);
            ConvertCopyList.Add(RegistryItemType20.FormTemplateShowCustomerName, RegistryItemType21.FormTemplateShowCustomerName);
            ConvertCopyList.Add(RegistryItemType20.FormTemplateShowContactPerson, RegistryItemType21.FormTemplateShowContactPerson);
            ConvertCopyList.Add(RegistryItemType20.FormTemplateShowFormType, RegistryItemType21.FormTemplateShowFormType);
            ConvertCopyList.Add(RegistryItemType20.FormTemplateShowTotal, RegistryItemType21.FormTemplateShowTotal);
            ConvertCopyList.Add(RegistryItemType20.FormTemplateShowDateUpdated, RegistryItemType21.FormTemplateShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType20.FormTemplateShowDateCreated, RegistryItemType21.FormTemplateShowDateCreated);
            ConvertCopyList.Add(RegistryItemType20.FavoriteSearchShowSearchCriteria, RegistryItemType21.FavoriteSearchShowSearchCriteria);
            ConvertCopyList.Add(RegistryItemType20.FavoriteSearchShowDateUpdated, RegistryItemType21.FavoriteSearchShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType20.FavoriteSearchShowDateCreated, RegistryItemType21.FavoriteSearchShowDateCreated);
            ConvertCopyList.Add(RegistryItemType20.ProductShowProductNameKana, RegistryItemType21.ProductShowProductNameKana);
            ConvertCopyList.Add(RegistryItemType20.ProductShowUnit, RegistryItemType21.ProductShowUnit);
            ConvertCopyList.Add(RegistryItemType20.ProductShowEachWithTax, RegistryItemType21.ProductShowEachWithTax);
            ConvertCopyList.Add(RegistryItemType20.ProductShowEachWithoutTax, RegistryItemType21.ProductShowEachWithoutTax);
            ConvertCopyList.Add(RegistryItemType20.ProductShowTaxClass, RegistryItemType21.ProductShowTaxClass);
            ConvertCopyList.Add(RegistryItemType20.ProductShowRating, RegistryItemType21.ProductShowRating);
            ConvertCopyList.Add(RegistryItemType20.ProductShowMemo, RegistryItemType21.ProductShowMemo);
            ConvertCopyList.Add(RegistryItemType20.ProductShowDateUpdated, RegistryItemType21.ProductShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType20.ProductShowDateCreated, RegistryItemType21.ProductShowDateCreated);
            ConvertCopyList.Add(RegistryItemType20.CustomerShowCustomerNameKana, RegistryItemType21.CustomerShowCustomerNameKana);
            ConvertCopyList.Add(RegistryItemType20.CustomerShowZip, RegistryItemType21.CustomerShowZip);
            ConvertCopyList.Add(RegistryItemType20.CustomerShowAddress1, RegistryItemType21.CustomerShowAddress1);
            ConvertCopyList.Add(RegistryItemType20.CustomerShowAddress2, RegistryItemType21.CustomerShowAddress2);
            ConvertCopyList.Add(RegistryItemType20.CustomerShowTel, RegistryItemType21.CustomerShowTel);
            ConvertCopyList.Add(RegistryItemType20.CustomerShowFax, RegistryItemType21.CustomerShowFax);
            ConvertCopyList.Add(RegistryItemType20.CustomerShowPosition, RegistryItemType21.CustomerShowPosition);
            ConvertCopyList.Add(RegistryItemType20.CustomerShowDepartment, RegistryItemType21.CustomerShowDepartment);
            ConvertCopyList.Add(RegistryItemType20.CustomerShowContactPerson, RegistryItemType21.CustomerShowContactPerson);
            ConvertCopyList.Add(RegistryItemType20.CustomerShowTitle, RegistryItemType21.CustomerShowTitle);
            ConvertCopyList.Add(RegistryItemType20.CustomerShowRating, RegistryItemType21.CustomerShowRating);
            ConvertCopyList.Add(RegistryItemType20.CustomerShowMemo, RegistryItemType21.CustomerShowMemo);
            ConvertCopyList.Add(RegistryItemType20.CustomerShowDateUpdated, RegistryItemType21.CustomerShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType20.CustomerShowDateCreated, RegistryItemType21.CustomerShowDateCreated);
            ConvertCopyList.Add(RegistryItemType20.FormHistoryShowCustomer, RegistryItemType21.FormHistoryShowCustomer);
            ConvertCopyList.Add(RegistryItemType20.FormHistoryShowFormDate, RegistryItemType21.FormHistoryShowFormDate);
            ConvertCopyList.Add(RegistryItemType20.FormHistoryShowFormType, RegistryItemType21.FormHistoryShowFormType);
            ConvertCopyList.Add(RegistryItemType20.FormHistoryShowFormNo, RegistryItemType21.FormHistoryShowFormNo);
            ConvertCopyList.Add(RegistryItemType20.FormHistoryShowTotal, RegistryItemType21.FormHistoryShowTotal);
            ConvertCopyList.Add(RegistryItemType20.FormListShowCustomerName, RegistryItemType21.FormListShowCustomerName);
            ConvertCopyList.Add(RegistryItemType20.FormListShowContactPerson, RegistryItemType21.FormListShowContactPerson);
            ConvertCopyList.Add(RegistryItemType20.FormListShowFormDate, RegistryItemType21.FormListShowFormDate);
            ConvertCopyList.Add(RegistryItemType20.FormListShowFormNo, RegistryItemType21.FormListShowFormNo);
            ConvertCopyList.Add(RegistryItemType20.FormListShowTotal, RegistryItemType21.FormListShowTotal);
            ConvertCopyList.Add(RegistryItemType20.FormListShowFormType, RegistryItemType21.FormListShowFormType);
            ConvertCopyList.Add(RegistryItemType20.FormListShowDateUpdated, RegistryItemType21.FormListShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType20.FormListShowDateCreated, RegistryItemType21.FormListShowDateCreated);
            ConvertCopyList.Add(RegistryItemType20.FormListShowPrinted, RegistryItemType21.FormListShowPrinted);
            ConvertCopyList.Add(RegistryItemType20.FormListShowPaid, RegistryItemType21.FormListShowPaid);
            ConvertCopyList.Add(RegistryItemType20.FormListShowLayoutName, RegistryItemType21.FormListShowLayoutName);
            ConvertCopyList.Add(RegistryItemType20.FormListShowMemo, RegistryItemType21.FormListShowMemo);
            ConvertCopyList.Add(RegistryItemType20.GeneralWindowPosX, RegistryItemType21.GeneralWindowPosX);
            ConvertCopyList.Add(RegistryItemType20.GeneralWindowPosY, RegistryItemType21.GeneralWindowPosY);
            ConvertCopyList.Add(RegistryItemType20.GeneralWindowHeight, RegistryItemType21.GeneralWindowHeight);
            ConvertCopyList.Add(RegistryItemType20.GeneralWindowWidth, RegistryItemType21.GeneralWindowWidth);
            ConvertCopyList.Add(RegistryItemType20.GeneralWindowState, RegistryItemType21.GeneralWindowState);
            ConvertCopyList.Add(RegistryItemType20.DataKind, RegistryItemType21.DataKind);
            ConvertCopyList.Add(RegistryItemType20.DataFolder, RegistryItemType21.DataFolder);
            ConvertCopyList.Add(RegistryItemType20.DataDataSource, RegistryItemType21.DataDataSource);
            ConvertCopyList.Add(RegistryItemType20.SettingImeRomanMode, RegistryItemType21.SettingImeRomanMode);
            ConvertCopyList.Add(RegistryItemType20.StateExchangePath, RegistryItemType21.StateExchangePath);
            ConvertCopyList.Add(RegistryItemType20.StateShowAllLayout, RegistryItemType21.StateShowAllLayout);
            // The detail-panel heights and the expanded-group flags that follow are carried
            // forward as ordinary pairs, so the 20 key must already hold them for the copy to find
            // a source.
            ConvertCopyList.Add(RegistryItemType20.StateDetailPanelHeightCustomer, RegistryItemType21.StateDetailPanelHeightCustomer);
            ConvertCopyList.Add(RegistryItemType20.StateDetailPanelHeightProduct, RegistryItemType21.StateDetailPanelHeightProduct);
            ConvertCopyList.Add(RegistryItemType20.StateDetailPanelHeightForm, RegistryItemType21.StateDetailPanelHeightForm);
            ConvertCopyList.Add(RegistryItemType20.FormListExpandedGroupExpandedChohyo, RegistryItemType21.FormListExpandedGroupExpandedChohyo);
            ConvertCopyList.Add(RegistryItemType20.FormListExpandedGroupExpandedPrice, RegistryItemType21.FormListExpandedGroupExpandedPrice);
            ConvertCopyList.Add(RegistryItemType20.FormListExpandedGroupExpandedNote, RegistryItemType21.FormListExpandedGroupExpandedNote);
            // Initialize runs once per RegistryConvert call and only appends entries, without
            // clearing anything the inherited list already holds.
            ConvertCopyList.Add(RegistryItemType20.FormListExpandedGroupExpandedMeisai, RegistryItemType21.FormListExpandedGroupExpandedMeisai);
        }
    }
}
