/*
 * Builds the version 17.0 settings key by copying a fixed list of settings out of the 16.0 key.
 * RegistryConvert first fills ConvertCopyList in Initialize and resolves IRegistryAccess from
 * ConvertUnityContainer. It then creates the 17.0 key, opens 16.0 read-only and 17.0 writable, and
 * copies each old item into its new counterpart. If any step fails, the error is logged, the 17.0
 * key is deleted so no partial conversion stays behind, and a ConverterException wrapping the
 * error is thrown. Logger and ConvertUnityContainer must be set before the call, and both opened
 * keys are closed in every case.
 */
using Unity;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.RegistryConvert
{
    internal class RegistryConvertTo17 : RegistryConvertBase
    {
        /// <summary>
        /// レジストリコンバートを行います。
        /// </summary>
        internal void RegistryConvert()
        {
            // 必要な情報の設定を行います
            Initialize();

            // Initialize runs before this line and outside the try. Dictionary.Add throws
            // ArgumentException for a key already present, so a second RegistryConvert call on the
            // same instance fails there, before any registry work and without cleanup. Resolve
            // also sits outside the try, so a failure to resolve is not logged or wrapped here.
            var access = ConvertUnityContainer.Resolve<IRegistryAccess>();
            try
            {
                // コンバート先キーの新規作成
                access.CreateRootKey(RegistryAccess.VERSION_17);

                // ルートキーの取得
                BaseRegistryRootKey = access.OpenBaseRootKey(RegistryAccess.VERSION_16);
                // CreateRootKey has just made 17.0, so this open normally returns a key.
                // BaseRegistryRootKey is null when no 16.0 key exists. In that case the first
                // CopyRegistryValue throws ArgumentNullException, and the catch below deletes the
                // new 17.0 key.
                NewRegistryRootKey = access.OpenRootKey(RegistryAccess.VERSION_17);

                // コンバート元とコンバート先のコピーリストにあるパラメータのコピー
                foreach (RegistryItem key in ConvertCopyList.Keys)
                {
                    // A single value missing from 16.0 does not stop the loop; it is written with
                    // the 17.0 item's default. A write failure, such as mismatched value kinds
                    // within a pair, aborts the remaining copies and triggers the rollback below.
                    access.CopyRegistryValue(BaseRegistryRootKey, NewRegistryRootKey, key, ConvertCopyList[key]);
                }
            }
            catch (System.Exception ex)
            {
                // The error is logged before the rollback, so it is recorded even if the delete
                // fails as well.
                Logger.Error(ex, "レジストリが書き込めませんでした。");
                // キーの削除
                try
                {
                    // Deleting the whole 17.0 key undoes every value copied so far. If the key was
                    // never created, for example because CreateRootKey threw, the delete throws
                    // too. That failure is only logged, so the original error is the one rethrown.
                    access.DeleteRootKey(RegistryAccess.VERSION_17);
                }
                catch (System.Exception innerEx)
                {
                    Logger.Error(innerEx, "レジストリが書き込めませんでした。");
                }
                // The original exception is kept as the inner exception, along with its message.
                throw new ConverterException(ex.Message, ex);
            }
            finally
            {
                // Runs after the catch, including after the rollback. The properties still refer
                // to the closed keys after the method returns.
                if (BaseRegistryRootKey != null)
                {
                    BaseRegistryRootKey.Close();
                }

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
            // 前バージョンからコピーを行うパラメータを設定してください。
            //============================================
            // IME
            ConvertCopyList.Add(RegistryItemType16.SettingIme, RegistryItemType17.SettingIme);
            // RegistryItem does not override Equals or GetHashCode, so the dictionary matches keys
            // by reference. The same item instance listed twice makes Add throw, while two
            // separate instances with equal path and name are kept as separate entries.
            ConvertCopyList.Add(RegistryItemType16.SettingBackup, RegistryItemType17.SettingBackup);
            ConvertCopyList.Add(RegistryItemType16.SettingBackupDirectory, RegistryItemType17.SettingBackupDirectory);
            ConvertCopyList.Add(RegistryItemType16.SettingBackupToDbs, RegistryItemType17.SettingBackupToDbs);
            ConvertCopyList.Add(RegistryItemType16.StateShowProductDetail, RegistryItemType17.StateShowProductDetail);
            ConvertCopyList.Add(RegistryItemType16.StateShowCustomerDetail, RegistryItemType17.StateShowCustomerDetail);
            ConvertCopyList.Add(RegistryItemType16.StateFormListDisplayType, RegistryItemType17.StateFormListDisplayType);
            ConvertCopyList.Add(RegistryItemType16.StateShowFormDetail, RegistryItemType17.StateShowFormDetail);
            ConvertCopyList.Add(RegistryItemType16.StateFormOrder, RegistryItemType17.StateFormOrder);
            ConvertCopyList.Add(RegistryItemType16.StateCustomerOrder, RegistryItemType17.StateCustomerOrder);
            ConvertCopyList.Add(RegistryItemType16.StateProductOrder, RegistryItemType17.StateProductOrder);
            ConvertCopyList.Add(RegistryItemType16.StateShowFrameOption, RegistryItemType17.StateShowFrameOption);
            ConvertCopyList.Add(RegistryItemType16.StateShowGridLine, RegistryItemType17.StateShowGridLine);
            ConvertCopyList.Add(RegistryItemType16.StateSnapGridLine, RegistryItemType17.StateSnapGridLine);
            ConvertCopyList.Add(RegistryItemType16.StateShowProductSearch, RegistryItemType17.StateShowProductSearch);
            ConvertCopyList.Add(RegistryItemType16.StateShowCustomerSearch, RegistryItemType17.StateShowCustomerSearch);
            ConvertCopyList.Add(RegistryItemType16.FormTemplateShowCustomerName, RegistryItemType17.FormTemplateShowCustomerName);
            ConvertCopyList.Add(RegistryItemType16.FormTemplateShowContactPerson, RegistryItemType17.FormTemplateShowContactPerson);
            ConvertCopyList.Add(RegistryItemType16.FormTemplateShowFormType, RegistryItemType17.FormTemplateShowFormType);
            ConvertCopyList.Add(RegistryItemType16.FormTemplateShowTotal, RegistryItemType17.FormTemplateShowTotal);
            ConvertCopyList.Add(RegistryItemType16.FormTemplateShowDateUpdated, RegistryItemType17.FormTemplateShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType16.FormTemplateShowDateCreated, RegistryItemType17.FormTemplateShowDateCreated);
            ConvertCopyList.Add(RegistryItemType16.FavoriteSearchShowSearchCriteria, RegistryItemType17.FavoriteSearchShowSearchCriteria);
            ConvertCopyList.Add(RegistryItemType16.FavoriteSearchShowDateUpdated, RegistryItemType17.FavoriteSearchShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType16.FavoriteSearchShowDateCreated, RegistryItemType17.FavoriteSearchShowDateCreated);
            ConvertCopyList.Add(RegistryItemType16.ProductShowProductNameKana, RegistryItemType17.ProductShowProductNameKana);
            ConvertCopyList.Add(RegistryItemType16.ProductShowUnit, RegistryItemType17.ProductShowUnit);
            ConvertCopyList.Add(RegistryItemType16.ProductShowEachWithTax, RegistryItemType17.ProductShowEachWithTax);
            ConvertCopyList.Add(RegistryItemType16.ProductShowEachWithoutTax, RegistryItemType17.ProductShowEachWithoutTax);
            ConvertCopyList.Add(RegistryItemType16.ProductShowTaxClass, RegistryItemType17.ProductShowTaxClass);
            ConvertCopyList.Add(RegistryItemType16.ProductShowRating, RegistryItemType17.ProductShowRating);
            ConvertCopyList.Add(RegistryItemType16.ProductShowMemo, RegistryItemType17.ProductShowMemo);
            ConvertCopyList.Add(RegistryItemType16.ProductShowDateUpdated, RegistryItemType17.ProductShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType16.ProductShowDateCreated, RegistryItemType17.ProductShowDateCreated);
            ConvertCopyList.Add(RegistryItemType16.CustomerShowCustomerNameKana, RegistryItemType17.CustomerShowCustomerNameKana);
            ConvertCopyList.Add(RegistryItemType16.CustomerShowZip, RegistryItemType17.CustomerShowZip);
            ConvertCopyList.Add(RegistryItemType16.CustomerShowAddress1, RegistryItemType17.CustomerShowAddress1);
            ConvertCopyList.Add(RegistryItemType16.CustomerShowAddress2, RegistryItemType17.CustomerShowAddress2);
            ConvertCopyList.Add(RegistryItemType16.CustomerShowTel, RegistryItemType17.CustomerShowTel);
            ConvertCopyList.Add(RegistryItemType16.CustomerShowFax, RegistryItemType17.CustomerShowFax);
            ConvertCopyList.Add(RegistryItemType16.CustomerShowPosition, RegistryItemType17.CustomerShowPosition);
            ConvertCopyList.Add(RegistryItemType16.CustomerShowDepartment, RegistryItemType17.CustomerShowDepartment);
            // To carry another setting forward, add a pair whose two items share a ValueKind. A
            // mismatch makes the write cast fail and rolls back the whole conversion.
            ConvertCopyList.Add(RegistryItemType16.CustomerShowContactPerson, RegistryItemType17.CustomerShowContactPerson);
            ConvertCopyList.Add(RegistryItemType16.CustomerShowTitle, RegistryItemType17.CustomerShowTitle);
            ConvertCopyList.Add(RegistryItemType16.CustomerShowRating, RegistryItemType17.CustomerShowRating);
            ConvertCopyList.Add(RegistryItemType16.CustomerShowMemo, RegistryItemType17.CustomerShowMemo);
            ConvertCopyList.Add(RegistryItemType16.CustomerShowDateUpdated, RegistryItemType17.CustomerShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType16.CustomerShowDateCreated, RegistryItemType17.CustomerShowDateCreated);
            ConvertCopyList.Add(RegistryItemType16.FormHistoryShowCustomer, RegistryItemType17.FormHistoryShowCustomer);
            ConvertCopyList.Add(RegistryItemType16.FormHistoryShowFormDate, RegistryItemType17.FormHistoryShowFormDate);
            ConvertCopyList.Add(RegistryItemType16.FormHistoryShowFormType, RegistryItemType17.FormHistoryShowFormType);
            ConvertCopyList.Add(RegistryItemType16.FormHistoryShowFormNo, RegistryItemType17.FormHistoryShowFormNo);
            ConvertCopyList.Add(RegistryItemType16.FormHistoryShowTotal, RegistryItemType17.FormHistoryShowTotal);
            ConvertCopyList.Add(RegistryItemType16.FormListShowCustomerName, RegistryItemType17.FormListShowCustomerName);
            ConvertCopyList.Add(RegistryItemType16.FormListShowContactPerson, RegistryItemType17.FormListShowContactPerson);
            ConvertCopyList.Add(RegistryItemType16.FormListShowFormDate, RegistryItemType17.FormListShowFormDate);
            ConvertCopyList.Add(RegistryItemType16.FormListShowFormNo, RegistryItemType17.FormListShowFormNo);
            ConvertCopyList.Add(RegistryItemType16.FormListShowTotal, RegistryItemType17.FormListShowTotal);
            ConvertCopyList.Add(RegistryItemType16.FormListShowFormType, RegistryItemType17.FormListShowFormType);
            ConvertCopyList.Add(RegistryItemType16.FormListShowDateUpdated, RegistryItemType17.FormListShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType16.FormListShowDateCreated, RegistryItemType17.FormListShowDateCreated);
            ConvertCopyList.Add(RegistryItemType16.FormListShowPrinted, RegistryItemType17.FormListShowPrinted);
            ConvertCopyList.Add(RegistryItemType16.FormListShowPaid, RegistryItemType17.FormListShowPaid);
            ConvertCopyList.Add(RegistryItemType16.FormListShowLayoutName, RegistryItemType17.FormListShowLayoutName);
            ConvertCopyList.Add(RegistryItemType16.FormListShowMemo, RegistryItemType17.FormListShowMemo);
            ConvertCopyList.Add(RegistryItemType16.GeneralWindowPosX, RegistryItemType17.GeneralWindowPosX);
            ConvertCopyList.Add(RegistryItemType16.GeneralWindowPosY, RegistryItemType17.GeneralWindowPosY);
            ConvertCopyList.Add(RegistryItemType16.GeneralWindowHeight, RegistryItemType17.GeneralWindowHeight);
            ConvertCopyList.Add(RegistryItemType16.GeneralWindowWidth, RegistryItemType17.GeneralWindowWidth);
            ConvertCopyList.Add(RegistryItemType16.GeneralWindowState, RegistryItemType17.GeneralWindowState);
            ConvertCopyList.Add(RegistryItemType16.DataKind, RegistryItemType17.DataKind);
            ConvertCopyList.Add(RegistryItemType16.DataFolder, RegistryItemType17.DataFolder);
            ConvertCopyList.Add(RegistryItemType16.DataDataSource, RegistryItemType17.DataDataSource);
            ConvertCopyList.Add(RegistryItemType16.SettingImeRomanMode, RegistryItemType17.SettingImeRomanMode);
            ConvertCopyList.Add(RegistryItemType16.StateExchangePath, RegistryItemType17.StateExchangePath);
            // Settings left out of this list are not copied into 17.0 by this method; they exist
            // there only if something else writes them.
            ConvertCopyList.Add(RegistryItemType16.StateShowAllLayout, RegistryItemType17.StateShowAllLayout);
        }
    }
}
