/*
 * Builds a new version-18 registry root key from the version-17 settings. Initialize fills the
 * inherited ConvertCopyList with pairs of same-named items from RegistryItemType17 and
 * RegistryItemType18. It also fills ConvertNewList with items that exist only in the 18 layout.
 * RegistryConvert creates the 18 root key and opens the 17 source key and the new target key into
 * the inherited BaseRegistryRootKey and NewRegistryRootKey fields. It then copies every listed
 * value and creates every new item. Any failure deletes the half-written 18 key and surfaces as
 * ConverterException, and both handles are closed on success and on failure.
 */
using Unity;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.RegistryConvert
{
    /// <summary>
    /// 請求17.0 のレジストリ設定を新しく作る請求18.0 のキーへコンバートします。
    /// </summary>
    internal class RegistryConvertTo18 : RegistryConvertBase
    {
        /// <summary>
        /// レジストリ設定のコンバートを行います。
        /// </summary>
        internal void RegistryConvert()
        {
            // 必要な情報の設定を行います
            Initialize();

            // The accessor is resolved before the try block. A failure to resolve it therefore
            // propagates unchanged, without logging, wrapping or any attempt to delete the 18 key.
            // The same holds for a failure inside Initialize above.
            var access = ConvertUnityContainer.Resolve<IRegistryAccess>();
            // Every step from key creation through the last new item shares one failure path.
            // Whichever step throws, the work already done is abandoned, and the catch block
            // removes the whole 18 root key rather than undoing single values.
            try
            {
                // コンバート先キーの新規作成
                access.CreateRootKey(RegistryAccess.VERSION_18);

                // ルートキーの取得
                BaseRegistryRootKey = access.OpenBaseRootKey(RegistryAccess.VERSION_17);
                // The target key can only be opened after CreateRootKey has made it. The source
                // uses OpenBaseRootKey and the target uses OpenRootKey. Both handles are kept in
                // inherited fields so the finally block can close them.
                NewRegistryRootKey = access.OpenRootKey(RegistryAccess.VERSION_18);

                // コンバート元とコンバート先のコピーリストにあるパラメータのコピー
                foreach (RegistryItem key in ConvertCopyList.Keys)
                {
                    // Each entry's key is the 17 item to read, and its value is the 18 item to
                    // write, as paired in Initialize. For example, the SettingIme entry reads
                    // RegistryItemType17.SettingIme from the source key and writes
                    // RegistryItemType18.SettingIme into the new key. A throw on any entry stops
                    // the loop, so later entries are left uncopied before rollback.
                    access.CopyRegistryValue(BaseRegistryRootKey, NewRegistryRootKey, key, ConvertCopyList[key]);
                }

                // 新しいバージョンで追加されたパラメータの作成(値が null の場合は初期値)
                foreach (RegistryItem key in ConvertNewList.Keys)
                {
                    // New items are created only after every copy has succeeded, and they are
                    // written to the target key only, since they have no source in 17. A failure
                    // here still deletes the 18 key, which discards the values already copied.
                    access.CreateRegistry(NewRegistryRootKey, key, ConvertNewList[key]);
                }
            }
            catch (System.Exception ex)
            {
                // The original exception is logged first so that its details are kept even if the
                // cleanup below also fails.
                Logger.Error(ex, "レジストリが書き込めませんでした。");
                // 書きかけのキーを削除する
                try
                {
                    // Deletion runs inside the catch block, before the finally block closes the
                    // handles, so the key is removed while NewRegistryRootKey may still be open.
                    access.DeleteRootKey(RegistryAccess.VERSION_18);
                }
                catch (System.Exception innerEx)
                {
                    // A failed delete is logged and swallowed so that it cannot replace the
                    // original error. The caller then sees the copy or create failure rather than
                    // the cleanup failure, and the partial 18 key may remain in place.
                    Logger.Error(innerEx, "レジストリが書き込めませんでした。");
                }
                // The original message is reused, and the original exception is kept as the inner
                // exception. Callers catching ConverterException can therefore still reach the
                // underlying registry error.
                throw new ConverterException(ex.Message, ex);
            }
            finally
            {
                // The null check lets the finally block run when an earlier step threw before this
                // field was assigned, for example when CreateRootKey itself failed.
                if (BaseRegistryRootKey != null)
                {
                    // Closing runs on success and on failure, including after the
                    // ConverterException has been thrown from the catch block.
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
            ConvertCopyList.Add(RegistryItemType17.SettingIme, RegistryItemType18.SettingIme);
            // Every copy pair maps an item to the member of the same name in the next version's
            // type, with the 17 item first. The list holds 76 pairs, from SettingIme through
            // StateShowAllLayout. RegistryConvert walks them in a single loop, so carrying another
            // setting across means adding one pair here.
            ConvertCopyList.Add(RegistryItemType17.SettingBackup, RegistryItemType18.SettingBackup);
            ConvertCopyList.Add(RegistryItemType17.SettingBackupDirectory, RegistryItemType18.SettingBackupDirectory);
            ConvertCopyList.Add(RegistryItemType17.SettingBackupToDbs, RegistryItemType18.SettingBackupToDbs);
            ConvertCopyList.Add(RegistryItemType17.StateShowProductDetail, RegistryItemType18.StateShowProductDetail);
            ConvertCopyList.Add(RegistryItemType17.StateShowCustomerDetail, RegistryItemType18.StateShowCustomerDetail);
            ConvertCopyList.Add(RegistryItemType17.StateFormListDisplayType, RegistryItemType18.StateFormListDisplayType);
            ConvertCopyList.Add(RegistryItemType17.StateShowFormDetail, RegistryItemType18.StateShowFormDetail);
            ConvertCopyList.Add(RegistryItemType17.StateFormOrder, RegistryItemType18.StateFormOrder);
            ConvertCopyList.Add(RegistryItemType17.StateCustomerOrder, RegistryItemType18.StateCustomerOrder);
            ConvertCopyList.Add(RegistryItemType17.StateProductOrder, RegistryItemType18.StateProductOrder);
            ConvertCopyList.Add(RegistryItemType17.StateShowFrameOption, RegistryItemType18.StateShowFrameOption);
            ConvertCopyList.Add(RegistryItemType17.StateShowGridLine, RegistryItemType18.StateShowGridLine);
            ConvertCopyList.Add(RegistryItemType17.StateSnapGridLine, RegistryItemType18.StateSnapGridLine);
            ConvertCopyList.Add(RegistryItemType17.StateShowProductSearch, RegistryItemType18.StateShowProductSearch);
            ConvertCopyList.Add(RegistryItemType17.StateShowCustomerSearch, RegistryItemType18.StateShowCustomerSearch);
            ConvertCopyList.Add(RegistryItemType17.FormTemplateShowCustomerName, RegistryItemType18.FormTemplateShowCustomerName);
            ConvertCopyList.Add(RegistryItemType17.FormTemplateShowContactPerson, RegistryItemType18.FormTemplateShowContactPerson);
            ConvertCopyList.Add(RegistryItemType17.FormTemplateShowFormType, RegistryItemType18.FormTemplateShowFormType);
            ConvertCopyList.Add(RegistryItemType17.FormTemplateShowTotal, RegistryItemType18.FormTemplateShowTotal);
            ConvertCopyList.Add(RegistryItemType17.FormTemplateShowDateUpdated, RegistryItemType18.FormTemplateShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType17.FormTemplateShowDateCreated, RegistryItemType18.FormTemplateShowDateCreated);
            ConvertCopyList.Add(RegistryItemType17.FavoriteSearchShowSearchCriteria, RegistryItemType18.FavoriteSearchShowSearchCriteria);
            ConvertCopyList.Add(RegistryItemType17.FavoriteSearchShowDateUpdated, RegistryItemType18.FavoriteSearchShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType17.FavoriteSearchShowDateCreated, RegistryItemType18.FavoriteSearchShowDateCreated);
            ConvertCopyList.Add(RegistryItemType17.ProductShowProductNameKana, RegistryItemType18.ProductShowProductNameKana);
            ConvertCopyList.Add(RegistryItemType17.ProductShowUnit, RegistryItemType18.ProductShowUnit);
            ConvertCopyList.Add(RegistryItemType17.ProductShowEachWithTax, RegistryItemType18.ProductShowEachWithTax);
            ConvertCopyList.Add(RegistryItemType17.ProductShowEachWithoutTax, RegistryItemType18.ProductShowEachWithoutTax);
            ConvertCopyList.Add(RegistryItemType17.ProductShowTaxClass, RegistryItemType18.ProductShowTaxClass);
            ConvertCopyList.Add(RegistryItemType17.ProductShowRating, RegistryItemType18.ProductShowRating);
            ConvertCopyList.Add(RegistryItemType17.ProductShowMemo, RegistryItemType18.ProductShowMemo);
            ConvertCopyList.Add(RegistryItemType17.ProductShowDateUpdated, RegistryItemType18.ProductShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType17.ProductShowDateCreated, RegistryItemType18.ProductShowDateCreated);
            ConvertCopyList.Add(RegistryItemType17.CustomerShowCustomerNameKana, RegistryItemType18.CustomerShowCustomerNameKana);
            ConvertCopyList.Add(RegistryItemType17.CustomerShowZip, RegistryItemType18.CustomerShowZip);
            ConvertCopyList.Add(RegistryItemType17.CustomerShowAddress1, RegistryItemType18.CustomerShowAddress1);
            ConvertCopyList.Add(RegistryItemType17.CustomerShowAddress2, RegistryItemType18.CustomerShowAddress2);
            ConvertCopyList.Add(RegistryItemType17.CustomerShowTel, RegistryItemType18.CustomerShowTel);
            ConvertCopyList.Add(RegistryItemType17.CustomerShowFax, RegistryItemType18.CustomerShowFax);
            ConvertCopyList.Add(RegistryItemType17.CustomerShowPosition, RegistryItemType18.CustomerShowPosition);
            ConvertCopyList.Add(RegistryItemType17.CustomerShowDepartment, RegistryItemType18.CustomerShowDepartment);
            ConvertCopyList.Add(RegistryItemType17.CustomerShowContactPerson, RegistryItemType18.CustomerShowContactPerson);
            ConvertCopyList.Add(RegistryItemType17.CustomerShowTitle, RegistryItemType18.CustomerShowTitle);
            ConvertCopyList.Add(RegistryItemType17.CustomerShowRating, RegistryItemType18.CustomerShowRating);
            ConvertCopyList.Add(RegistryItemType17.CustomerShowMemo, RegistryItemType18.CustomerShowMemo);
            ConvertCopyList.Add(RegistryItemType17.CustomerShowDateUpdated, RegistryItemType18.CustomerShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType17.CustomerShowDateCreated, RegistryItemType18.CustomerShowDateCreated);
            ConvertCopyList.Add(RegistryItemType17.FormHistoryShowCustomer, RegistryItemType18.FormHistoryShowCustomer);
            ConvertCopyList.Add(RegistryItemType17.FormHistoryShowFormDate, RegistryItemType18.FormHistoryShowFormDate);
            ConvertCopyList.Add(RegistryItemType17.FormHistoryShowFormType, RegistryItemType18.FormHistoryShowFormType);
            ConvertCopyList.Add(RegistryItemType17.FormHistoryShowFormNo, RegistryItemType18.FormHistoryShowFormNo);
            ConvertCopyList.Add(RegistryItemType17.FormHistoryShowTotal, RegistryItemType18.FormHistoryShowTotal);
            ConvertCopyList.Add(RegistryItemType17.FormListShowCustomerName, RegistryItemType18.FormListShowCustomerName);
            ConvertCopyList.Add(RegistryItemType17.FormListShowContactPerson, RegistryItemType18.FormListShowContactPerson);
            ConvertCopyList.Add(RegistryItemType17.FormListShowFormDate, RegistryItemType18.FormListShowFormDate);
            ConvertCopyList.Add(RegistryItemType17.FormListShowFormNo, RegistryItemType18.FormListShowFormNo);
            ConvertCopyList.Add(RegistryItemType17.FormListShowTotal, RegistryItemType18.FormListShowTotal);
            ConvertCopyList.Add(RegistryItemType17.FormListShowFormType, RegistryItemType18.FormListShowFormType);
            ConvertCopyList.Add(RegistryItemType17.FormListShowDateUpdated, RegistryItemType18.FormListShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType17.FormListShowDateCreated, RegistryItemType18.FormListShowDateCreated);
            ConvertCopyList.Add(RegistryItemType17.FormListShowPrinted, RegistryItemType18.FormListShowPrinted);
            ConvertCopyList.Add(RegistryItemType17.FormListShowPaid, RegistryItemType18.FormListShowPaid);
            ConvertCopyList.Add(RegistryItemType17.FormListShowLayoutName, RegistryItemType18.FormListShowLayoutName);
            ConvertCopyList.Add(RegistryItemType17.FormListShowMemo, RegistryItemType18.FormListShowMemo);
            ConvertCopyList.Add(RegistryItemType17.GeneralWindowPosX, RegistryItemType18.GeneralWindowPosX);
            ConvertCopyList.Add(RegistryItemType17.GeneralWindowPosY, RegistryItemType18.GeneralWindowPosY);
            ConvertCopyList.Add(RegistryItemType17.GeneralWindowHeight, RegistryItemType18.GeneralWindowHeight);
            ConvertCopyList.Add(RegistryItemType17.GeneralWindowWidth, RegistryItemType18.GeneralWindowWidth);
            ConvertCopyList.Add(RegistryItemType17.GeneralWindowState, RegistryItemType18.GeneralWindowState);
            ConvertCopyList.Add(RegistryItemType17.DataKind, RegistryItemType18.DataKind);
            ConvertCopyList.Add(RegistryItemType17.DataFolder, RegistryItemType18.DataFolder);
            ConvertCopyList.Add(RegistryItemType17.DataDataSource, RegistryItemType18.DataDataSource);
            ConvertCopyList.Add(RegistryItemType17.SettingImeRomanMode, RegistryItemType18.SettingImeRomanMode);
            ConvertCopyList.Add(RegistryItemType17.StateExchangePath, RegistryItemType18.StateExchangePath);
            // A 17 item that is not listed here is not carried into the 18 key, because the copy
            // loop only touches the entries of ConvertCopyList.
            ConvertCopyList.Add(RegistryItemType17.StateShowAllLayout, RegistryItemType18.StateShowAllLayout);

            //============================================
            // 作成パラメータ(18.0 で追加された項目。初期値で作成する)
            //============================================
            ConvertNewList.Add(RegistryItemType18.StateDetailPanelHeightCustomer, null);
            // Each new item is paired with null instead of a source item. These seven entries,
            // added to the 76 copies, bring the number of items written to 83. That matches the 83
            // pairs copied by the 19-to-20 and 20-to-21 conversions.
            ConvertNewList.Add(RegistryItemType18.StateDetailPanelHeightProduct, null);
            ConvertNewList.Add(RegistryItemType18.StateDetailPanelHeightForm, null);
            ConvertNewList.Add(RegistryItemType18.FormListExpandedGroupExpandedChohyo, null);
            ConvertNewList.Add(RegistryItemType18.FormListExpandedGroupExpandedPrice, null);
            ConvertNewList.Add(RegistryItemType18.FormListExpandedGroupExpandedNote, null);
            // Initialize runs once at the start of each RegistryConvert call. It only adds entries
            // and never clears what the inherited lists already hold.
            ConvertNewList.Add(RegistryItemType18.FormListExpandedGroupExpandedMeisai, null);
        }
    }
}
