/*
 * Copies user settings from the version 15 registry root into a newly created version 16 root, one
 * value for each entry of a source-to-destination item map. RegistryConvert first has Initialize
 * fill the inherited ConvertCopyList. It then resolves the registry accessor from
 * ConvertUnityContainer, creates and opens the two roots, and calls CopyRegistryValue for each map
 * entry. A failure inside that sequence deletes the version 16 root again and surfaces as a
 * ConverterException, and both opened keys are closed however the try block ends.
 */
using Obtato.Seikyu.PresentationCore.DataConvert;
using System;
using Unity;

namespace Obtato.Seikyu.Converter.RegistryConvert {
    /// <summary>
    /// Uses the inherited ConvertCopyList, BaseRegistryRootKey and NewRegistryRootKey members, so
    /// the map and both key handles are held on the instance rather than in locals.
    /// </summary>
    class RegistryConvertTo16 : RegistryConvertBase {

        /// <summary>
        /// レジストリ設定のコンバートを行います。
        /// </summary>
        internal void RegistryConvert() {

            // Runs before the try block, so an exception while filling the map leaves the registry
            // untouched: no version 16 root exists yet, nothing is deleted, and the exception is
            // not wrapped in ConverterException. Initialize only adds entries, so it adds every
            // pair again each time RegistryConvert runs on the same instance.
            Initialize();

            // Resolved outside the try block too, so a resolution failure propagates unchanged;
            // the catch below needs this same accessor to delete the new root.
            IRegistryAccess registry = ConvertUnityContainer.Resolve<IRegistryAccess>();

            // The target root is created before it is opened, and both keys are opened before the
            // loop hands them to CopyRegistryValue.
            try {
                // 新しいレジストリキー配下にコンバート元のレジストリを上書きコピーする
                registry.CreateRootKey(RegistryAccess.VERSION_16);

                // コンバート前のレジストリキー取得
                BaseRegistryRootKey = registry.OpenBaseRootKey(RegistryAccess.VERSION_15);

                // コンバート先のレジストリキー
                NewRegistryRootKey = registry.OpenRootKey(RegistryAccess.VERSION_16);

                // コンバートを行う
                foreach (RegistryItem convertItem in ConvertCopyList.Keys) {
                    // Each entry pairs a version 15 item with the version 16 item of the same
                    // name. For example, the GeneralWindowPosX entry becomes
                    // CopyRegistryValue(base key, new key, RegistryItemType15.GeneralWindowPosX,
                    // RegistryItemType16.GeneralWindowPosX). Only items listed in Initialize are
                    // copied by this loop.
                    registry.CopyRegistryValue(BaseRegistryRootKey, NewRegistryRootKey, convertItem, ConvertCopyList[convertItem]);
                }

            } catch (System.Exception ex) {
                // Every exception from creating, opening or copying lands here, including one
                // thrown by CreateRootKey itself, so the delete below can also run for a root that
                // was never created.
                Logger.Error(ex, "レジストリが書き込めませんでした。");
                try {
                    // Removes the partly written version 16 root so a failed run does not leave a
                    // half-filled settings tree behind. A failure of the delete is only logged, so
                    // the original error is the one that propagates.
                    registry.DeleteRootKey(RegistryAccess.VERSION_16);
                } catch (System.Exception exD) {
                    Logger.Error(exD, "レジストリが書き込めませんでした。");
                }

                // Keeps the original message and passes the exception on as the inner exception,
                // so callers get one exception type for any copy failure. The finally block still
                // runs after this throw.
                throw new ConverterException(ex.Message, ex);

            } finally {
                // The null checks cover failures before a key was opened; for example, if
                // CreateRootKey throws, this call has assigned neither field.
                if (BaseRegistryRootKey != null) {
                    BaseRegistryRootKey.Close();
                }
                if (NewRegistryRootKey != null) {
                    NewRegistryRootKey.Close();
                }
            }
        }

        /// <summary>
        /// Fills ConvertCopyList with 76 pairs, each keyed by a RegistryItemType15 item and mapped
        /// to the RegistryItemType16 item of the same name. The keys are what RegistryConvert
        /// enumerates, so carrying another setting across means adding one pair here.
        /// </summary>
        private void Initialize() {
            ConvertCopyList.Add(RegistryItemType15.SettingIme, RegistryItemType16.SettingIme);
            ConvertCopyList.Add(RegistryItemType15.SettingBackup, RegistryItemType16.SettingBackup);
            ConvertCopyList.Add(RegistryItemType15.SettingBackupDirectory, RegistryItemType16.SettingBackupDirectory);
            ConvertCopyList.Add(RegistryItemType15.SettingBackupToDbs, RegistryItemType16.SettingBackupToDbs);
            ConvertCopyList.Add(RegistryItemType15.StateShowProductDetail, RegistryItemType16.StateShowProductDetail);
            ConvertCopyList.Add(RegistryItemType15.StateShowCustomerDetail, RegistryItemType16.StateShowCustomerDetail);
            ConvertCopyList.Add(RegistryItemType15.StateFormListDisplayType, RegistryItemType16.StateFormListDisplayType);
            ConvertCopyList.Add(RegistryItemType15.StateShowFormDetail, RegistryItemType16.StateShowFormDetail);
            ConvertCopyList.Add(RegistryItemType15.StateFormOrder, RegistryItemType16.StateFormOrder);
            ConvertCopyList.Add(RegistryItemType15.StateCustomerOrder, RegistryItemType16.StateCustomerOrder);
            ConvertCopyList.Add(RegistryItemType15.StateProductOrder, RegistryItemType16.StateProductOrder);
            ConvertCopyList.Add(RegistryItemType15.StateShowFrameOption, RegistryItemType16.StateShowFrameOption);
            ConvertCopyList.Add(RegistryItemType15.StateShowGridLine, RegistryItemType16.StateShowGridLine);
            ConvertCopyList.Add(RegistryItemType15.StateSnapGridLine, RegistryItemType16.StateSnapGridLine);
            ConvertCopyList.Add(RegistryItemType15.StateShowProductSearch, RegistryItemType16.StateShowProductSearch);
            ConvertCopyList.Add(RegistryItemType15.StateShowCustomerSearch, RegistryItemType16.StateShowCustomerSearch);
            ConvertCopyList.Add(RegistryItemType15.FormTemplateShowCustomerName, RegistryItemType16.FormTemplateShowCustomerName);
            ConvertCopyList.Add(RegistryItemType15.FormTemplateShowContactPerson, RegistryItemType16.FormTemplateShowContactPerson);
            ConvertCopyList.Add(RegistryItemType15.FormTemplateShowFormType, RegistryItemType16.FormTemplateShowFormType);
            ConvertCopyList.Add(RegistryItemType15.FormTemplateShowTotal, RegistryItemType16.FormTemplateShowTotal);
            ConvertCopyList.Add(RegistryItemType15.FormTemplateShowDateUpdated, RegistryItemType16.FormTemplateShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType15.FormTemplateShowDateCreated, RegistryItemType16.FormTemplateShowDateCreated);
            ConvertCopyList.Add(RegistryItemType15.FavoriteSearchShowSearchCriteria, RegistryItemType16.FavoriteSearchShowSearchCriteria);
            ConvertCopyList.Add(RegistryItemType15.FavoriteSearchShowDateUpdated, RegistryItemType16.FavoriteSearchShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType15.FavoriteSearchShowDateCreated, RegistryItemType16.FavoriteSearchShowDateCreated);
            ConvertCopyList.Add(RegistryItemType15.ProductShowProductNameKana, RegistryItemType16.ProductShowProductNameKana);
            ConvertCopyList.Add(RegistryItemType15.ProductShowUnit, RegistryItemType16.ProductShowUnit);
            ConvertCopyList.Add(RegistryItemType15.ProductShowEachWithTax, RegistryItemType16.ProductShowEachWithTax);
            ConvertCopyList.Add(RegistryItemType15.ProductShowEachWithoutTax, RegistryItemType16.ProductShowEachWithoutTax);
            ConvertCopyList.Add(RegistryItemType15.ProductShowTaxClass, RegistryItemType16.ProductShowTaxClass);
            ConvertCopyList.Add(RegistryItemType15.ProductShowRating, RegistryItemType16.ProductShowRating);
            ConvertCopyList.Add(RegistryItemType15.ProductShowMemo, RegistryItemType16.ProductShowMemo);
            ConvertCopyList.Add(RegistryItemType15.ProductShowDateUpdated, RegistryItemType16.ProductShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType15.ProductShowDateCreated, RegistryItemType16.ProductShowDateCreated);
            ConvertCopyList.Add(RegistryItemType15.CustomerShowCustomerNameKana, RegistryItemType16.CustomerShowCustomerNameKana);
            ConvertCopyList.Add(RegistryItemType15.CustomerShowZip, RegistryItemType16.CustomerShowZip);
            ConvertCopyList.Add(RegistryItemType15.CustomerShowAddress1, RegistryItemType16.CustomerShowAddress1);
            ConvertCopyList.Add(RegistryItemType15.CustomerShowAddress2, RegistryItemType16.CustomerShowAddress2);
            ConvertCopyList.Add(RegistryItemType15.CustomerShowTel, RegistryItemType16.CustomerShowTel);
            ConvertCopyList.Add(RegistryItemType15.CustomerShowFax, RegistryItemType16.CustomerShowFax);
            ConvertCopyList.Add(RegistryItemType15.CustomerShowPosition, RegistryItemType16.CustomerShowPosition);
            ConvertCopyList.Add(RegistryItemType15.CustomerShowDepartment, RegistryItemType16.CustomerShowDepartment);
            ConvertCopyList.Add(RegistryItemType15.CustomerShowContactPerson, RegistryItemType16.CustomerShowContactPerson);
            ConvertCopyList.Add(RegistryItemType15.CustomerShowTitle, RegistryItemType16.CustomerShowTitle);
            ConvertCopyList.Add(RegistryItemType15.CustomerShowRating, RegistryItemType16.CustomerShowRating);
            ConvertCopyList.Add(RegistryItemType15.CustomerShowMemo, RegistryItemType16.CustomerShowMemo);
            ConvertCopyList.Add(RegistryItemType15.CustomerShowDateUpdated, RegistryItemType16.CustomerShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType15.CustomerShowDateCreated, RegistryItemType16.CustomerShowDateCreated);
            ConvertCopyList.Add(RegistryItemType15.FormHistoryShowCustomer, RegistryItemType16.FormHistoryShowCustomer);
            ConvertCopyList.Add(RegistryItemType15.FormHistoryShowFormDate, RegistryItemType16.FormHistoryShowFormDate);
            ConvertCopyList.Add(RegistryItemType15.FormHistoryShowFormType, RegistryItemType16.FormHistoryShowFormType);
            ConvertCopyList.Add(RegistryItemType15.FormHistoryShowFormNo, RegistryItemType16.FormHistoryShowFormNo);
            ConvertCopyList.Add(RegistryItemType15.FormHistoryShowTotal, RegistryItemType16.FormHistoryShowTotal);
            ConvertCopyList.Add(RegistryItemType15.FormListShowCustomerName, RegistryItemType16.FormListShowCustomerName);
            ConvertCopyList.Add(RegistryItemType15.FormListShowContactPerson, RegistryItemType16.FormListShowContactPerson);
            ConvertCopyList.Add(RegistryItemType15.FormListShowFormDate, RegistryItemType16.FormListShowFormDate);
            ConvertCopyList.Add(RegistryItemType15.FormListShowFormNo, RegistryItemType16.FormListShowFormNo);
            ConvertCopyList.Add(RegistryItemType15.FormListShowTotal, RegistryItemType16.FormListShowTotal);
            ConvertCopyList.Add(RegistryItemType15.FormListShowFormType, RegistryItemType16.FormListShowFormType);
            ConvertCopyList.Add(RegistryItemType15.FormListShowDateUpdated, RegistryItemType16.FormListShowDateUpdated);
            ConvertCopyList.Add(RegistryItemType15.FormListShowDateCreated, RegistryItemType16.FormListShowDateCreated);
            ConvertCopyList.Add(RegistryItemType15.FormListShowPrinted, RegistryItemType16.FormListShowPrinted);
            ConvertCopyList.Add(RegistryItemType15.FormListShowPaid, RegistryItemType16.FormListShowPaid);
            ConvertCopyList.Add(RegistryItemType15.FormListShowLayoutName, RegistryItemType16.FormListShowLayoutName);
            ConvertCopyList.Add(RegistryItemType15.FormListShowMemo, RegistryItemType16.FormListShowMemo);
            ConvertCopyList.Add(RegistryItemType15.GeneralWindowPosX, RegistryItemType16.GeneralWindowPosX);
            ConvertCopyList.Add(RegistryItemType15.GeneralWindowPosY, RegistryItemType16.GeneralWindowPosY);
            ConvertCopyList.Add(RegistryItemType15.GeneralWindowHeight, RegistryItemType16.GeneralWindowHeight);
            ConvertCopyList.Add(RegistryItemType15.GeneralWindowWidth, RegistryItemType16.GeneralWindowWidth);
            ConvertCopyList.Add(RegistryItemType15.GeneralWindowState, RegistryItemType16.GeneralWindowState);
            // The data location settings go through the same map, so a failed copy of any one of
            // them aborts the whole conversion through the catch in RegistryConvert.
            ConvertCopyList.Add(RegistryItemType15.DataKind, RegistryItemType16.DataKind);
            ConvertCopyList.Add(RegistryItemType15.DataFolder, RegistryItemType16.DataFolder);
            ConvertCopyList.Add(RegistryItemType15.DataDataSource, RegistryItemType16.DataDataSource);
            // Pairs are added in this order, but the loop walks ConvertCopyList.Keys, so the copy
            // order is whatever order that collection yields.
            ConvertCopyList.Add(RegistryItemType15.SettingImeRomanMode, RegistryItemType16.SettingImeRomanMode);
            ConvertCopyList.Add(RegistryItemType15.StateExchangePath, RegistryItemType16.StateExchangePath);
            ConvertCopyList.Add(RegistryItemType15.StateShowAllLayout, RegistryItemType16.StateShowAllLayout);
        }
    }
}
