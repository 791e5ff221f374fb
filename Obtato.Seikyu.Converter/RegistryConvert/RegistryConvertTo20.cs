/*
 * Builds a new version-20 registry root key from the version-19 settings. Initialize fills the
 * inherited ConvertCopyList with pairs of same-named items from RegistryItemType19 and
 * RegistryItemType20. RegistryConvert creates the 20 root key and opens the 19 source key and the
 * new target key into the inherited BaseRegistryRootKey and NewRegistryRootKey fields. It then
 * copies every listed value. Unlike the 17-to-18 conversion, there is no step that creates new
 * items, so the 20 key receives only what the copy list maps. Any failure deletes the partial 20
 * key and is rethrown as ConverterException, and both handles are closed in every outcome.
 */
using Unity;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.RegistryConvert
{
    /// <summary>
    /// 請求19.0 のレジストリ設定を新しく作る請求20.0 のキーへコンバートします。
    /// </summary>
    internal class RegistryConvertTo20 : RegistryConvertBase
    {
        /// <summary>
        /// レジストリ設定のコンバートを行います。
        /// </summary>
        internal void RegistryConvert()
        {
            // 必要な情報の設定を行います
            Initialize();

            // The accessor is resolved outside the try block. A resolution failure, like a failure
            // in Initialize, therefore propagates as it is, and no log entry, wrapping or key
            // deletion follows.
            var access = ConvertUnityContainer.Resolve<IRegistryAccess>();
            // Key creation, both opens and the whole copy loop share one failure path. Any throw
            // abandons the remaining work and leads to removal of the entire 20 root key.
            try
            {
                // コンバート先キーの新規作成
                access.CreateRootKey(RegistryAccess.VERSION_20);

                // ルートキーの取得
                BaseRegistryRootKey = access.OpenBaseRootKey(RegistryAccess.VERSION_19);
                // The target can only be opened once CreateRootKey has made it. The source is
                // opened through OpenBaseRootKey and the target through OpenRootKey. Both are
                // stored in inherited fields for the finally block to close.
                NewRegistryRootKey = access.OpenRootKey(RegistryAccess.VERSION_20);

                // コンバート元とコンバート先のコピーリストにあるパラメータのコピー
                foreach (RegistryItem key in ConvertCopyList.Keys)
                {
                    // The entry's key names the 19 item to read, and its value names the 20 item
                    // to write. For example, the StateDetailPanelHeightForm pair reads
                    // RegistryItemType19.StateDetailPanelHeightForm and writes
                    // RegistryItemType20.StateDetailPanelHeightForm. A throw on one entry ends the
                    // loop, so the entries after it are never copied before rollback.
                    access.CopyRegistryValue(BaseRegistryRootKey, NewRegistryRootKey, key, ConvertCopyList[key]);
                }
            }
            catch (System.Exception ex)
            {
                // The original exception is logged before cleanup so its details are recorded even
                // if the delete below fails as well.
                Logger.Error(ex, "レジストリが書き込めませんでした。");
                // 書きかけのキーを削除する
                try
                {
                    // The partial key is deleted here, before the finally block closes the
                    // handles, so NewRegistryRootKey may still be open when deletion is attempted.
                    access.DeleteRootKey(RegistryAccess.VERSION_20);
                }
                catch (System.Exception innerEx)
                {
                    // A failing delete is logged and swallowed so that the original error, not the
                    // cleanup error, is what reaches the caller. In that case the partial 20 key
                    // may remain.
                    Logger.Error(innerEx, "レジストリが書き込めませんでした。");
                }
                // The original message is carried over and the original exception becomes the
                // inner exception, so the underlying registry error stays reachable through
                // ConverterException.
                throw new ConverterException(ex.Message, ex);
            }
            finally
            {
                // The null check covers a throw that happened before this field was assigned, for
                // example when CreateRootKey failed.
                if (BaseRegistryRootKey != null)
                {
                    // This runs whether the try block completed or the catch block threw
                    // ConverterException.
                    BaseRegistryRootKey.Close();
                }

                // The target is checked separately because the source open can succeed while the
                // target open fails, which leaves only the source handle to close.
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
            ConvertCopyList.Add(RegistryItemType19.SettingIme, RegistryItemType20.SettingIme);
            // Each pair maps an item to the same-named member of the next version's type, with the
            // 19 item first. The list holds 83 pairs in all, and RegistryConvert copies them in
            // one loop, so carrying another setting forward means adding one pair here.
            ConvertCopyList.Add(RegistryItemType19.SettingBackup, RegistryItemType20.SettingBackup);
            ConvertCopyList.Add(RegistryItemType19.SettingBackupDirectory, RegistryItemType20.SettingBackupDirectory);
            ConvertCopyList.Add(RegistryItemType19.SettingBackupToDbs, RegistryItemType20.SettingBackupToDbs);
            ConvertCopyList.Add(RegistryItemType19.StateShowProductDetail, RegistryItemType20.StateShowProductDetail);
            ConvertCopyList.Add(RegistryItemType19.StateShowCustomerDetail, RegistryItemType20.StateShowCustomerDetail);
            ConvertCopyList.Add(RegistryItemType19.StateFormListDisplayType, RegistryItemType20.StateFormListDisplayType);
            ConvertCopyList.Add(RegistryItemType19.StateShowFormDetail, RegistryItemType20.StateShowFormDetail);
            ConvertCopyList.Add(RegistryItemType19.StateFormOrder, RegistryItemType20.StateFormOrder);
            ConvertCopyList.Add(RegistryItemType19.StateCustomerOrder, RegistryItemType20.StateCustomerOrder);
            ConvertCopyList.Add(RegistryItemType19.StateProductOrder, RegistryItemType20.StateProductOrder);
            ConvertCopyList.Add(RegistryItemType19.StateShowFrameOption, RegistryItemType20.StateShowFrameOption);
            ConvertCopyList.Add(RegistryItemType19.StateShowGridLine, RegistryItemType20.StateShowGridLine);
            ConvertCopyList.Add(RegistryItemType19.StateSnapGridLine, RegistryItemType20.StateSnapGridLine);
            ConvertCopyList.Add(RegistryItemType19.StateShowProductSearch, RegistryItemType20.StateShowProductSearch);
            ConvertCopyList.Add(RegistryItemType19.StateShowCustomerSearch, RegistryItemType20.StateShowCustomerSearch);
            ConvertCopyList.Add(RegistryItemType19.FormTemplateShowCustomerName, RegistryItemType20.FormTemplateShowCustomerName);
            ConvertCopyList.Add(RegistryItemType19.FormTemplateShowContactPerson, RegistryItemType20.FormTemplateShowContactPerson);
            ConvertCopyList.Add(RegistryItemType19.FormTemplateShowFormType, RegistryItemType20.FormTemplateShowFormType);
            ConvertCopyList.Add(RegistryItemType19.FormTemplateShowTotal, RegistryItemType20.FormTemplateShowTotal);
            ConvertCopyList.Add(RegistryItemType19.FormTemplateShowDateUpdated, RegistryItemType20.FormTemplateShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType19.FormTemplateShowDateCreated, RegistryItemType20.FormTemplateShowDateCreated);
            ConvertCopyList.Add(RegistryItemType19.FavoriteSearchShowSearchCriteria, RegistryItemType20.FavoriteSearchShowSearchCriteria);
            ConvertCopyList.Add(RegistryItemType19.FavoriteSearchShowDateUpdated, RegistryItemType20.FavoriteSearchShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType19.FavoriteSearchShowDateCreated, RegistryItemType20.FavoriteSearchShowDateCreated);
            ConvertCopyList.Add(RegistryItemType19.ProductShowProductNameKana, RegistryItemType20.ProductShowProductNameKana);
            ConvertCopyList.Add(RegistryItemType19.ProductShowUnit, RegistryItemType20.ProductShowUnit);
            ConvertCopyList.Add(RegistryItemType19.ProductShowEachWithTax, RegistryItemType20.ProductShowEachWithTax);
            ConvertCopyList.Add(RegistryItemType19.ProductShowEachWithoutTax, RegistryItemType20.ProductShowEachWithoutTax);
            ConvertCopyList.Add(RegistryItemType19.ProductShowTaxClass, RegistryItemType20.ProductShowTaxClass);
            ConvertCopyList.Add(RegistryItemType19.ProductShowRating, RegistryItemType20.ProductShowRating);
            ConvertCopyList.Add(RegistryItemType19.ProductShowMemo, RegistryItemType20.ProductShowMemo);
            ConvertCopyList.Add(RegistryItemType19.ProductShowDateUpdated, RegistryItemType20.ProductShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType19.ProductShowDateCreated, RegistryItemType20.ProductShowDateCreated);
            ConvertCopyList.Add(RegistryItemType19.CustomerShowCustomerNameKana, RegistryItemType20.CustomerShowCustomerNameKana);
            ConvertCopyList.Add(RegistryItemType19.CustomerShowZip, RegistryItemType20.CustomerShowZip);
            ConvertCopyList.Add(RegistryItemType19.CustomerShowAddress1, RegistryItemType20.CustomerShowAddress1);
            ConvertCopyList.Add(RegistryItemType19.CustomerShowAddress2, RegistryItemType20.CustomerShowAddress2);
            ConvertCopyList.Add(RegistryItemType19.CustomerShowTel, RegistryItemType20.CustomerShowTel);
            ConvertCopyList.Add(RegistryItemType19.CustomerShowFax, RegistryItemType20.CustomerShowFax);
            ConvertCopyList.Add(RegistryItemType19.CustomerShowPosition, RegistryItemType20.CustomerShowPosition);
            ConvertCopyList.Add(RegistryItemType19.CustomerShowDepartment, RegistryItemType20.CustomerShowDepartment);
            ConvertCopyList.Add(RegistryItemType19.CustomerShowContactPerson, RegistryItemType20.CustomerShowContactPerson);
            ConvertCopyList.Add(RegistryItemType19.CustomerShowTitle, RegistryItemType20.CustomerShowTitle);
            ConvertCopyList.Add(RegistryItemType19.CustomerShowRating, RegistryItemType20.CustomerShowRating);
            ConvertCopyList.Add(RegistryItemType19.CustomerShowMemo, RegistryItemType20.CustomerShowMemo);
            ConvertCopyList.Add(RegistryItemType19.CustomerShowDateUpdated, RegistryItemType20.CustomerShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType19.CustomerShowDateCreated, RegistryItemType20.CustomerShowDateCreated);
            ConvertCopyList.Add(RegistryItemType19.FormHistoryShowCustomer, RegistryItemType20.FormHistoryShowCustomer);
            ConvertCopyList.Add(RegistryItemType19.FormHistoryShowFormDate, RegistryItemType20.FormHistoryShowFormDate);
            ConvertCopyList.Add(RegistryItemType19.FormHistoryShowFormType, RegistryItemType20.FormHistoryShowFormType);
            ConvertCopyList.Add(RegistryItemType19.FormHistoryShowFormNo, RegistryItemType20.FormHistoryShowFormNo);
            ConvertCopyList.Add(RegistryItemType19.FormHistoryShowTotal, RegistryItemType20.FormHistoryShowTotal);
            ConvertCopyList.Add(RegistryItemType19.FormListShowCustomerName, RegistryItemType20.FormListShowCustomerName);
            ConvertCopyList.Add(RegistryItemType19.FormListShowContactPerson, RegistryItemType20.FormListShowContactPerson);
            ConvertCopyList.Add(RegistryItemType19.FormListShowFormDate, RegistryItemType20.FormListShowFormDate);
            ConvertCopyList.Add(RegistryItemType19.FormListShowFormNo, RegistryItemType20.FormListShowFormNo);
            ConvertCopyList.Add(RegistryItemType19.FormListShowTotal, RegistryItemType20.FormListShowTotal);
            ConvertCopyList.Add(RegistryItemType19.FormListShowFormType, RegistryItemType20.FormListShowFormType);
            ConvertCopyList.Add(RegistryItemType19.FormListShowDateUpdated, RegistryItemType20.FormListShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType19.FormListShowDateCreated, RegistryItemType20.FormListShowDateCreated);
            ConvertCopyList.Add(RegistryItemType19.FormListShowPrinted, RegistryItemType20.FormListShowPrinted);
            ConvertCopyList.Add(RegistryItemType19.FormListShowPaid, RegistryItemType20.FormListShowPaid);
            ConvertCopyList.Add(RegistryItemType19.FormListShowLayoutName, RegistryItemType20.FormListShowLayoutName);
            ConvertCopyList.Add(RegistryItemType19.FormListShowMemo, RegistryItemType20.FormListShowMemo);
            ConvertCopyList.Add(RegistryItemType19.GeneralWindowPosX, RegistryItemType20.GeneralWindowPosX);
            ConvertCopyList.Add(RegistryItemType19.GeneralWindowPosY, RegistryItemType20.GeneralWindowPosY);
            ConvertCopyList.Add(RegistryItemType19.GeneralWindowHeight, RegistryItemType20.GeneralWindowHeight);
            ConvertCopyList.Add(RegistryItemType19.GeneralWindowWidth, RegistryItemType20.GeneralWindowWidth);
            ConvertCopyList.Add(RegistryItemType19.GeneralWindowState, RegistryItemType20.GeneralWindowState);
            ConvertCopyList.Add(RegistryItemType19.DataKind, RegistryItemType20.DataKind);
            ConvertCopyList.Add(RegistryItemType19.DataFolder, RegistryItemType20.DataFolder);
            ConvertCopyList.Add(RegistryItemType19.DataDataSource, RegistryItemType20.DataDataSource);
            ConvertCopyList.Add(RegistryItemType19.SettingImeRomanMode, RegistryItemType20.SettingImeRomanMode);
            ConvertCopyList.Add(RegistryItemType19.StateExchangePath, RegistryItemType20.StateExchangePath);
            // A 19 item that is missing from this list is not written to the 20 key at all, since
            // the copy loop only visits ConvertCopyList entries.
            ConvertCopyList.Add(RegistryItemType19.StateShowAllLayout, RegistryItemType20.StateShowAllLayout);
            // The seven detail-panel and expanded-group items, which the 17-to-18 conversion
            // creates with initial values, are copied here like any other pair. That raises the
            // count from 76 to 83.
            ConvertCopyList.Add(RegistryItemType19.StateDetailPanelHeightCustomer, RegistryItemType20.StateDetailPanelHeightCustomer);
            ConvertCopyList.Add(RegistryItemType19.StateDetailPanelHeightProduct, RegistryItemType20.StateDetailPanelHeightProduct);
            ConvertCopyList.Add(RegistryItemType19.StateDetailPanelHeightForm, RegistryItemType20.StateDetailPanelHeightForm);
            ConvertCopyList.Add(RegistryItemType19.FormListExpandedGroupExpandedChohyo, RegistryItemType20.FormListExpandedGroupExpandedChohyo);
            ConvertCopyList.Add(RegistryItemType19.FormListExpandedGroupExpandedPrice, RegistryItemType20.FormListExpandedGroupExpandedPrice);
            ConvertCopyList.Add(RegistryItemType19.FormListExpandedGroupExpandedNote, RegistryItemType20.FormListExpandedGroupExpandedNote);
            // Initialize runs once per RegistryConvert call and only adds entries, without
            // clearing anything the inherited list already holds.
            ConvertCopyList.Add(RegistryItemType19.FormListExpandedGroupExpandedMeisai, RegistryItemType20.FormListExpandedGroupExpandedMeisai);
        }
    }
}
