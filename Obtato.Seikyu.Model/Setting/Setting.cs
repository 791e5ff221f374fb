/*
 * Groups the five parts of one data set's settings into one serializable object and creates every
 * part up front, so a new Setting never has a null part. The UserSetting part fills in its default
 * menu in its own constructor.
 */
using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 設定(データ 1 件に 1 行)。データ層がシリアライズして保存する。
    /// 新しく作ると各部分は空の状態で、メニューは既定のメニューになる。
    /// </summary>
    [Serializable]
    public class Setting
    {
        public Setting()
        {
            FormOption = new FormOption();
            UserInfo = new UserInfo();
            AccountInfo = new AccountInfo();
            UserSetting = new UserSetting();
            DataManagement = new DataManagement();
        }

        /// <summary>帳票の設定</summary>
        public FormOption FormOption { get; set; }

        /// <summary>自社情報</summary>
        public UserInfo UserInfo { get; set; }

        /// <summary>振込先口座</summary>
        public AccountInfo AccountInfo { get; set; }

        /// <summary>利用者の設定(メニュー)</summary>
        public UserSetting UserSetting { get; set; }

        /// <summary>事業所データの管理情報</summary>
        public DataManagement DataManagement { get; set; }
    }
}
