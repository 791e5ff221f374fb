/*
 * Copies user settings from the version 18 registry root into a newly created version 19 root, one
 * value for each entry of a source-to-destination item map. RegistryConvert calls Initialize to
 * fill the inherited ConvertCopyList, resolves IRegistryAccess from ConvertUnityContainer, creates
 * the version 19 root, and opens it together with the version 18 root. It then calls
 * CopyRegistryValue once per map entry. An error during that sequence deletes the version 19 root,
 * is rethrown as ConverterException, and both key handles are closed on the way out.
 */
using System;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Unity;

namespace Obtato.Seikyu.Converter.RegistryConvert {
    /// <summary>
    /// Works entirely on inherited state: ConvertCopyList holds the item map, and
    /// BaseRegistryRootKey and NewRegistryRootKey hold the open source and target keys between the
    /// steps of RegistryConvert.
    /// </summary>
    class RegistryConvertTo19 : RegistryConvertBase {
        
        /// <summary>
        /// レジストリ設定のコンバートを行います。
        /// </summary>
        internal void RegistryConvert() {

            // Called outside the try block, so an error here happens before any registry change
            // and is neither cleaned up nor wrapped in ConverterException. Each call appends the
            // full set of pairs to ConvertCopyList again.
            Initialize();

            // Outside the try block as well; the catch handler uses this instance to remove the
            // version 19 root, so it must exist before any registry work starts.
            IRegistryAccess registry = ConvertUnityContainer.Resolve<IRegistryAccess>();

            // Creating the target root comes first, then both roots are opened, and only then does
            // copying start, because CopyRegistryValue receives both open keys.
            try {
                // 新しいレジストリキー配下にコンバート元のレジストリを上書きコピーする
                registry.CreateRootKey(RegistryAccess.VERSION_19);

                // コンバート前のレジストリキー取得
                BaseRegistryRootKey = registry.OpenBaseRootKey(RegistryAccess.VERSION_18);

                // コンバート先のレジストリキー
                NewRegistryRootKey = registry.OpenRootKey(RegistryAccess.VERSION_19);

                // コンバートを行う
                foreach (RegistryItem convertItem in ConvertCopyList.Keys) {
                    // Looks up the destination item for each source key. For example, the
                    // DataFolder entry becomes CopyRegistryValue(base key, new key,
                    // RegistryItemType18.DataFolder, RegistryItemType19.DataFolder). Settings
                    // under the version 18 root that have no entry in the map are not copied by
                    // this loop.
                    registry.CopyRegistryValue(BaseRegistryRootKey, NewRegistryRootKey, convertItem, ConvertCopyList[convertItem]);
                }

            } catch (System.Exception ex) {
                // Reached for a failure in CreateRootKey, either OpenBaseRootKey or OpenRootKey,
                // or any single CopyRegistryValue call; one failed item stops the remaining
                // copies.
                Logger.Error(ex, "レジストリが書き込めませんでした。");
                try {
                    // Deletes the version 19 root so an interrupted conversion leaves no partly
                    // copied target tree. If the delete itself throws, that error is only logged,
                    // and the original exception is still the one rethrown.
                    registry.DeleteRootKey(RegistryAccess.VERSION_19);
                } catch (System.Exception exD) {
                    Logger.Error(exD, "レジストリが書き込めませんでした。");
                }

                // Rethrows as ConverterException with the original message and the original
                // exception as inner exception; the finally block runs after this throw and closes
                // the keys.
                throw new ConverterException(ex.Message, ex);

            } finally {
                // A key field can still be null here when the failure came before it was opened,
                // e.g. when CreateRootKey throws before either key is assigned in this call.
                if (BaseRegistryRootKey != null) {
                    BaseRegistryRootKey.Close();
                }
                if (NewRegistryRootKey != null) {
                    NewRegistryRootKey.Close();
                }
            }
        }

        /// <summary>
        /// Fills ConvertCopyList with 83 pairs, each mapping a RegistryItemType18 item to the
        /// RegistryItemType19 item of the same name. The map keys drive the copy loop in
        /// RegistryConvert, so a setting reaches version 19 only if it has a pair here.
        /// </summary>
        private void Initialize() {
            ConvertCopyList.Add(RegistryItemType18.SettingIme, RegistryItemType19.SettingIme);
            ConvertCopyList.Add(RegistryItemType18.SettingBackup, RegistryItemType19.SettingBackup);
            ConvertCopyList.Add(RegistryItemType18.SettingBackupDirectory, RegistryItemType19.SettingBackupDirectory);
            ConvertCopyList.Add(RegistryItemType18.SettingBackupToDbs, RegistryItemType19.SettingBackupToDbs);
            ConvertCopyList.Add(RegistryItemType18.StateShowProductDetail, RegistryItemType19.StateShowProductDetail);
            ConvertCopyList.Add(RegistryItemType18.StateShowCustomerDetail, RegistryItemType19.StateShowCustomerDetail);
            ConvertCopyList.Add(RegistryItemType18.StateFormListDisplayType, RegistryItemType19.StateFormListDisplayType);
            ConvertCopyList.Add(RegistryItemType18.StateShowFormDetail, RegistryItemType19.StateShowFormDetail);
            ConvertCopyList.Add(RegistryItemType18.StateFormOrder, RegistryItemType19.StateFormOrder);
            ConvertCopyList.Add(RegistryItemType18.StateCustomerOrder, RegistryItemType19.StateCustomerOrder);
            ConvertCopyList.Add(RegistryItemType18.StateProductOrder, RegistryItemType19.StateProductOrder);
            ConvertCopyList.Add(RegistryItemType18.StateShowFrameOption, RegistryItemType19.StateShowFrameOption);
            ConvertCopyList.Add(RegistryItemType18.StateShowGridLine, RegistryItemType19.StateShowGridLine);
            ConvertCopyList.Add(RegistryItemType18.StateSnapGridLine, RegistryItemType19.StateSnapGridLine);
            ConvertCopyList.Add(RegistryItemType18.StateShowProductSearch, RegistryItemType19.StateShowProductSearch);
            ConvertCopyList.Add(RegistryItemType18.StateShowCustomerSearch, RegistryItemType19.StateShowCustomerSearch);
            ConvertCopyList.Add(RegistryItemType18.FormTemplateShowCustomerName, RegistryItemType19.FormTemplateShowCustomerName);
            ConvertCopyList.Add(RegistryItemType18.FormTemplateShowContactPerson, RegistryItemType19.FormTemplateShowContactPerson);
            ConvertCopyList.Add(RegistryItemType18.FormTemplateShowFormType, RegistryItemType19.FormTemplateShowFormType);
            ConvertCopyList.Add(RegistryItemType18.FormTemplateShowTotal, RegistryItemType19.FormTemplateShowTotal);
            ConvertCopyList.Add(RegistryItemType18.FormTemplateShowDateUpdated, RegistryItemType19.FormTemplateShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType18.FormTemplateShowDateCreated, RegistryItemType19.FormTemplateShowDateCreated);
            ConvertCopyList.Add(RegistryItemType18.FavoriteSearchShowSearchCriteria, RegistryItemType19.FavoriteSearchShowSearchCriteria);
            ConvertCopyList.Add(RegistryItemType18.FavoriteSearchShowDateUpdated, RegistryItemType19.FavoriteSearchShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType18.FavoriteSearchShowDateCreated, RegistryItemType19.FavoriteSearchShowDateCreated);
            ConvertCopyList.Add(RegistryItemType18.ProductShowProductNameKana, RegistryItemType19.ProductShowProductNameKana);
            ConvertCopyList.Add(RegistryItemType18.ProductShowUnit, RegistryItemType19.ProductShowUnit);
            ConvertCopyList.Add(RegistryItemType18.ProductShowEachWithTax, RegistryItemType19.ProductShowEachWithTax);
            ConvertCopyList.Add(RegistryItemType18.ProductShowEachWithoutTax, RegistryItemType19.ProductShowEachWithoutTax);
            ConvertCopyList.Add(RegistryItemType18.ProductShowTaxClass, RegistryItemType19.ProductShowTaxClass);
            ConvertCopyList.Add(RegistryItemType18.ProductShowRating, RegistryItemType19.ProductShowRating);
            ConvertCopyList.Add(RegistryItemType18.ProductShowMemo, RegistryItemType19.ProductShowMemo);
            ConvertCopyList.Add(RegistryItemType18.ProductShowDateUpdated, RegistryItemType19.ProductShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType18.ProductShowDateCreated, RegistryItemType19.ProductShowDateCreated);
            ConvertCopyList.Add(RegistryItemType18.CustomerShowCustomerNameKana, RegistryItemType19.CustomerShowCustomerNameKana);
            ConvertCopyList.Add(RegistryItemType18.CustomerShowZip, RegistryItemType19.CustomerShowZip);
            ConvertCopyList.Add(RegistryItemType18.CustomerShowAddress1, RegistryItemType19.CustomerShowAddress1);
            ConvertCopyList.Add(RegistryItemType18.CustomerShowAddress2, RegistryItemType19.CustomerShowAddress2);
            ConvertCopyList.Add(RegistryItemType18.CustomerShowTel, RegistryItemType19.CustomerShowTel);
            ConvertCopyList.Add(RegistryItemType18.CustomerShowFax, RegistryItemType19.CustomerShowFax);
            ConvertCopyList.Add(RegistryItemType18.CustomerShowPosition, RegistryItemType19.CustomerShowPosition);
            ConvertCopyList.Add(RegistryItemType18.CustomerShowDepartment, RegistryItemType19.CustomerShowDepartment);
            ConvertCopyList.Add(RegistryItemType18.CustomerShowContactPerson, RegistryItemType19.CustomerShowContactPerson);
            ConvertCopyList.Add(RegistryItemType18.CustomerShowTitle, RegistryItemType19.CustomerShowTitle);
            ConvertCopyList.Add(RegistryItemType18.CustomerShowRating, RegistryItemType19.CustomerShowRating);
            ConvertCopyList.Add(RegistryItemType18.CustomerShowMemo, RegistryItemType19.CustomerShowMemo);
            ConvertCopyList.Add(RegistryItemType18.CustomerShowDateUpdated, RegistryItemType19.CustomerShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType18.CustomerShowDateCreated, RegistryItemType19.CustomerShowDateCreated);
            ConvertCopyList.Add(RegistryItemType18.FormHistoryShowCustomer, RegistryItemType19.FormHistoryShowCustomer);
            ConvertCopyList.Add(RegistryItemType18.FormHistoryShowFormDate, RegistryItemType19.FormHistoryShowFormDate);
            ConvertCopyList.Add(RegistryItemType18.FormHistoryShowFormType, RegistryItemType19.FormHistoryShowFormType);
            ConvertCopyList.Add(RegistryItemType18.FormHistoryShowFormNo, RegistryItemType19.FormHistoryShowFormNo);
            ConvertCopyList.Add(RegistryItemType18.FormHistoryShowTotal, RegistryItemType19.FormHistoryShowTotal);
            ConvertCopyList.Add(RegistryItemType18.FormListShowCustomerName, RegistryItemType19.FormListShowCustomerName);
            ConvertCopyList.Add(RegistryItemType18.FormListShowContactPerson, RegistryItemType19.FormListShowContactPerson);
            ConvertCopyList.Add(RegistryItemType18.FormListShowFormDate, RegistryItemType19.FormListShowFormDate);
            ConvertCopyList.Add(RegistryItemType18.FormListShowFormNo, RegistryItemType19.FormListShowFormNo);
            ConvertCopyList.Add(RegistryItemType18.FormListShowTotal, RegistryItemType19.FormListShowTotal);
            ConvertCopyList.Add(RegistryItemType18.FormListShowFormType, RegistryItemType19.FormListShowFormType);
            ConvertCopyList.Add(RegistryItemType18.FormListShowDateUpdated, RegistryItemType19.FormListShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType18.FormListShowDateCreated, RegistryItemType19.FormListShowDateCreated);
            ConvertCopyList.Add(RegistryItemType18.FormListShowPrinted, RegistryItemType19.FormListShowPrinted);
            ConvertCopyList.Add(RegistryItemType18.FormListShowPaid, RegistryItemType19.FormListShowPaid);
            ConvertCopyList.Add(RegistryItemType18.FormListShowLayoutName, RegistryItemType19.FormListShowLayoutName);
            ConvertCopyList.Add(RegistryItemType18.FormListShowMemo, RegistryItemType19.FormListShowMemo);
            // The window geometry and state entries are copied item by item like the others; this
            // method makes no change to their values.
            ConvertCopyList.Add(RegistryItemType18.GeneralWindowPosX, RegistryItemType19.GeneralWindowPosX);
            ConvertCopyList.Add(RegistryItemType18.GeneralWindowPosY, RegistryItemType19.GeneralWindowPosY);
            ConvertCopyList.Add(RegistryItemType18.GeneralWindowHeight, RegistryItemType19.GeneralWindowHeight);
            ConvertCopyList.Add(RegistryItemType18.GeneralWindowWidth, RegistryItemType19.GeneralWindowWidth);
            ConvertCopyList.Add(RegistryItemType18.GeneralWindowState, RegistryItemType19.GeneralWindowState);
            ConvertCopyList.Add(RegistryItemType18.DataKind, RegistryItemType19.DataKind);
            ConvertCopyList.Add(RegistryItemType18.DataFolder, RegistryItemType19.DataFolder);
            ConvertCopyList.Add(RegistryItemType18.DataDataSource, RegistryItemType19.DataDataSource);
            ConvertCopyList.Add(RegistryItemType18.SettingImeRomanMode, RegistryItemType19.SettingImeRomanMode);
            ConvertCopyList.Add(RegistryItemType18.StateExchangePath, RegistryItemType19.StateExchangePath);
            ConvertCopyList.Add(RegistryItemType18.StateShowAllLayout, RegistryItemType19.StateShowAllLayout);
            // These final seven pairs, the three detail panel heights and the four form list group
            // expansion states, are what this map has beyond the 76 items the version 15 to 16
            // conversion copies.
            ConvertCopyList.Add(RegistryItemType18.StateDetailPanelHeightCustomer, RegistryItemType19.StateDetailPanelHeightCustomer);
            ConvertCopyList.Add(RegistryItemType18.StateDetailPanelHeightProduct, RegistryItemType19.StateDetailPanelHeightProduct);
            ConvertCopyList.Add(RegistryItemType18.StateDetailPanelHeightForm, RegistryItemType19.StateDetailPanelHeightForm);
            // The four group expansion entries are keyed one per group, so each one is a separate
            // CopyRegistryValue call and a separate point where the conversion can fail.
            ConvertCopyList.Add(RegistryItemType18.FormListExpandedGroupExpandedChohyo, RegistryItemType19.FormListExpandedGroupExpandedChohyo);
            ConvertCopyList.Add(RegistryItemType18.FormListExpandedGroupExpandedPrice, RegistryItemType19.FormListExpandedGroupExpandedPrice);
            ConvertCopyList.Add(RegistryItemType18.FormListExpandedGroupExpandedNote, RegistryItemType19.FormListExpandedGroupExpandedNote);
            ConvertCopyList.Add(RegistryItemType18.FormListExpandedGroupExpandedMeisai, RegistryItemType19.FormListExpandedGroupExpandedMeisai);
        }
    }
}
