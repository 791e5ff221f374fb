/*
 * Converts the Seikyu16 application settings into the Seikyu17 database in a single ExecuteAction
 * call. The first settings row is copied by ConverModel, then four parts are replaced inside the
 * action: form options and user info by explicit mapping, the reduction settings by a fresh
 * default object, and the menu by ConvertMenuList. ConvertMenuList drops one category type, adds
 * two fixed items to the data management category and may split surplus custom items into a new
 * category. The result is written with Update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu16.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu17;
using Obtato.Seikyu.Converter.Utilities;
using ConverterException = Obtato.Seikyu.PresentationCore.DataConvert.ConverterException;

namespace Obtato.Seikyu.Converter.DataConvert.To17
{
    internal class ConvertSetting : To17ConvertBasicBase
    {
        #region Methods
        internal override void Convert()
        {
            // Only the first settings row is read, and FirstOrDefault runs here, outside the try.
            var settingModel16 = Seikyu16DataAccess.GetQuery<Seikyu16.Model.Setting, ISettingDao>(Seikyu16DBConnection).
                 FirstOrDefault();

            try
            {
                // The generic copy runs before the action; the assignments inside the action then
                // overwrite the parts it produced for those properties.
                var settingModel17 = ConversionModelType.ConverModel<Seikyu18.Model.Setting, Seikyu16.Model.Setting>(settingModel16);
                Seikyu17DataAccess.ExecuteAction(Seikyu17DBConnection,
                    x =>
                        {
                            var settingDao = x.GetDao<Seikyu18.Data.DataSource.ISettingDao>();
                            settingModel17.FormOption = ConvertFormOption(settingModel16.FormOption);
                            settingModel17.UserInfo = ConvertUserInfo(settingModel16.UserInfo);
                            settingModel17.ReduceSetting = new Seikyu18.Model.ReduceSetting();
                            // ConvertMenuList dereferences UserSetting.Menu on both models, so the
                            // copied 17 model must already carry a UserSetting with a Menu.
                            ConvertMenuList(settingModel17, settingModel16);
                            settingDao.Update(settingModel17);
                        });
            }
            catch (Exception ex)
            {
                throw new ConverterException(ex.Message, ex);
            }

        }

        /// <summary>
        /// Throws ArgumentNullException when the 16 settings lack form options. Enum values are
        /// cast by their underlying number, so a 16 value of 2 becomes whichever 18 member has
        /// value 2, whatever its name. ShowTaxBySubtotal is not read from the source and is always
        /// false.
        /// </summary>
        private Seikyu18.Model.FormOption ConvertFormOption(Seikyu16.Model.FormOption formOption16)
        {
            if (formOption16 == null)
            {
                throw new ArgumentNullException("formOption16");
            }

            return new Seikyu18.Model.FormOption
                       {
                           DefaultFormDate = (Seikyu18.Model.DefaultFormDate)formOption16.DefaultFormDate,
                           BasicFractionHandling = (Seikyu18.Model.FractionHandling)formOption16.BasicFractionHandling,
                           TaxFractionHandling = (Seikyu18.Model.FractionHandling)formOption16.TaxFractionHandling,
                           Era = (Seikyu18.Model.Era)formOption16.Era,
                           DefaultTaxCounting = (Seikyu18.Model.TaxCounting)formOption16.DefaultTaxCounting,
                           FormSerialNo = formOption16.FormSerialNo,
                           PrintPreviewPageCount = (Seikyu18.Model.PrintPreviewPageCount)formOption16.PrintPreviewPageCount,
                           CustomerAutoSave = formOption16.CustomerAutoSave,
                           ProductAutoSave = formOption16.ProductAutoSave,
                           ShowFormTotal = formOption16.ShowFormTotal,
                           ShowTaxWarning = formOption16.ShowTaxWarning,
                           ShowCandidateTab = formOption16.ShowCandidateTab,
                           ShowTaxBySubtotal = false
                       };
        }

        /// <summary>
        /// Throws ArgumentNullException on missing user info; BusinessNumber is always an empty
        /// string.
        /// </summary>
        private Seikyu18.Model.UserInfo ConvertUserInfo(Seikyu16.Model.UserInfo userInfo16)
        {
            if (userInfo16 == null)
            {
                throw new ArgumentNullException("userInfo16");
            }

            return new Seikyu18.Model.UserInfo
                       {
                           Address1 = userInfo16.Address1,
                           Address2 = userInfo16.Address2,
                           BusinessName = userInfo16.BusinessName,
                           Fax = userInfo16.Fax,
                           Tel = userInfo16.Tel,
                           Zip = userInfo16.Zip,
                           BusinessNumber = string.Empty
                       };
        }


        /// <summary>
        /// Rebuilds the category list in the 16 order: SupportAndService categories are dropped,
        /// other categories are converted, and a DataManagement category gets the items from
        /// InsertNewMenuItem. If that category has more than 18 items, Custom items move into
        /// menuData, which is appended after every other category.
        /// </summary>
        private void ConvertMenuList(Seikyu18.Model.Setting setting17, Seikyu16.Model.Setting setting16)
        {
            setting17.UserSetting.Menu.MenuCategories = new ObservableCollection<Seikyu18.Model.MenuCategoryBase>();

            // Set once a DataManagement category has been split; only then is menuData added to
            // the list.
            bool reNameCategory = false;
            var menuData = new Seikyu18.Model.CommandMenuCategory();
            for (var index = 0; index < setting16.UserSetting.Menu.MenuCategories.Count; index++)
            {
                var c = setting16.UserSetting.Menu.MenuCategories[index];
                if (c.CategoryType != Seikyu16.Model.MenuCategoryType.SupportAndService)
                {
                    var category = ConversionModelType.ConverModel<Seikyu18.Model.MenuCategoryBase, Seikyu16.Model.MenuCategoryBase>(c);
                    if (c.CategoryType == Seikyu16.Model.MenuCategoryType.DataManagement)
                    {
                        // The as cast requires the converted category to be a CommandMenuCategory;
                        // otherwise it yields null and Count throws NullReferenceException.
                        if ((category as Seikyu18.Model.CommandMenuCategory).MenuItems.Count > 18)
                        {
                            menuData.Name = "事業所データ";
                            menuData.CategoryType = Seikyu18.Model.MenuCategoryType.Custom;
                            menuData.MenuItems = new ObservableCollection<Seikyu18.Model.MenuItem>();
                            menuData.MenuItems = new ObservableCollection<Seikyu18.Model.MenuItem>();
                            // Walks backward, moving only Custom items; removing the current item
                            // leaves lower indexes unchanged, so the walk stays valid.
                            for (var indexMenuItem = (category as Seikyu18.Model.CommandMenuCategory).MenuItems.Count; indexMenuItem > 0; indexMenuItem--)
                            {
                                if ((category as Seikyu18.Model.CommandMenuCategory).MenuItems[indexMenuItem - 1].ItemType == Seikyu18.Model.MenuItemType.Custom)
                                {
                                    menuData.MenuItems.Add((category as Seikyu18.Model.CommandMenuCategory).MenuItems[indexMenuItem - 1]);
                                    (category as Seikyu18.Model.CommandMenuCategory).MenuItems.Remove((category as Seikyu18.Model.CommandMenuCategory).MenuItems[indexMenuItem - 1]);
                                    // Stops once 18 or fewer remain. Example: 20 items with the
                                    // last two Custom; the 20th moves and 19 remain, the 19th
                                    // moves and 18 remain, so the loop breaks.
                                    if ((category as Seikyu18.Model.CommandMenuCategory).MenuItems.Count < 19)
                                    {
                                        // Items were collected in reverse, so with exactly two the
                                        // Move restores their order; three or more stay reversed.
                                        if (menuData.MenuItems.Count == 2)
                                        {
                                            menuData.MenuItems.Move(1, 0);
                                        }
                                        break;
                                    }
                                }
                            }
                            // In the example, 18 items plus these 2 give 20. If the walk runs out
                            // of Custom items first, more than 18 stay, and reNameCategory is
                            // still set.
                            InsertNewMenuItem(category);
                            setting17.UserSetting.Menu.MenuCategories.Add(category);
                            reNameCategory = true;
                        }
                        else
                        {
                            InsertNewMenuItem(category);
                            setting17.UserSetting.Menu.MenuCategories.Add(category);
                        }
                    }
                    else
                    {
                        setting17.UserSetting.Menu.MenuCategories.Add(category);
                    }
                }
            }

            if (reNameCategory)
            {
                setting17.UserSetting.Menu.MenuCategories.Add(menuData);
            }
        }


        /// <summary>
        /// Appends a VersionInfo item and then an InvokeObtatoDrive item at the end of the
        /// category, each with its own new ActionArgument; the same CommandMenuCategory cast
        /// applies.
        /// </summary>
        private void InsertNewMenuItem(Seikyu18.Model.MenuCategoryBase category)
        {
            var menuItemCount = (category as Seikyu18.Model.CommandMenuCategory).MenuItems.Count;
            var model = new Seikyu18.Model.MenuItem
                            {
                                ActionType = Seikyu18.Model.MenuActionType.VersionInfo,
                                IconType = Seikyu18.Model.MenuIconType.VersionInfo,
                                Name = "バージョン情報",
                                ItemType = Seikyu18.Model.MenuItemType.VersionInfo,
                                Args = new Seikyu18.Model.ActionArgument()
                            };
            var subModel = new Seikyu18.Model.MenuItem
                            {
                                ActionType = Seikyu18.Model.MenuActionType.InvokeObtatoDrive,
                                IconType = Seikyu18.Model.MenuIconType.InvokeObtatoDrive,
                                Name = "弥生ドライブを開く",
                                ItemType = Seikyu18.Model.MenuItemType.InvokeObtatoDrive,
                                Args = new Seikyu18.Model.ActionArgument()
                            };

            (category as Seikyu18.Model.CommandMenuCategory).MenuItems.Add(model);
            (category as Seikyu18.Model.CommandMenuCategory).MenuItems.Add(subModel);
        }
        #endregion
        
    }
}
