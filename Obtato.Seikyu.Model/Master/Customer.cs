/*
 * Holds one customer ledger record as a serializable object whose property setters compare the new
 * value with the old one and raise PropertyChanged only when it differs, so bound views refresh
 * once per real change. Besides contact details it keeps the usage statistics UsedCount,
 * UsedDates, FrecencyScore, Rating and UserDefined, which FrecencyManager.SetFrecencyWithRating
 * reads and writes back through IFrecencyWithRating. The change event is excluded from
 * serialization, so a deserialized instance starts with no subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 得意先(台帳)。データ層がシリアライズして保存する。
    /// </summary>
    [Serializable]
    public class Customer : IFrecencyWithRating
    {
        private Guid _id;
        private string _customerCode;
        private string _customerName;
        private string _customerKana;
        private string _zip;
        private string _address1;
        private string _address2;
        private string _tel;
        private string _fax;
        private string _department;
        private string _position;
        private string _contactPerson;
        private string _title;
        private string _memo;
        private DateTime _dateCreated;
        private DateTime _dateUpdated;
        /// <summary>
        /// Starts at 0, the unrated value, until set by hand or by FrecencyManager's automatic
        /// rating.
        /// </summary>
        private int _rating;
        private bool _userDefined;
        private int _frecencyScore;
        private int _usedCount;
        /// <summary>
        /// Never null after construction, but the setter accepts null; FrecencyManager then scores
        /// the item as having no recorded dates.
        /// </summary>
        private List<DateTime> _usedDates;

        public Customer()
        {
            // Each new instance gets its own random ID and an empty usage list, so callers can
            // append to UsedDates without a null check.
            _id = Guid.NewGuid();
            _usedDates = new List<DateTime>();
        }

        /// <summary>プロパティの変更通知(保存対象外)</summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>ID</summary>
        public Guid ID
        {
            get { return _id; }
            set
            {
                // Static object.Equals compares the boxed Guids by value, so assigning the same ID
                // again raises no event.
                if (Equals(_id, value))
                {
                    return;
                }
                _id = value;
                // The string must match the property name exactly, since bindings match change
                // notifications by this name; a rename must update it too.
                OnPropertyChanged("ID");
            }
        }

        /// <summary>得意先コード</summary>
        public string CustomerCode
        {
            get { return _customerCode; }
            set
            {
                // String comparison here is ordinal and case-sensitive: a change only in letter
                // case or width still notifies, and null and an empty string count as different
                // values.
                if (Equals(_customerCode, value))
                {
                    return;
                }
                _customerCode = value;
                OnPropertyChanged("CustomerCode");
            }
        }

        /// <summary>得意先名</summary>
        public string CustomerName
        {
            get { return _customerName; }
            set
            {
                if (Equals(_customerName, value))
                {
                    return;
                }
                _customerName = value;
                OnPropertyChanged("CustomerName");
            }
        }

        /// <summary>得意先名のフリガナ</summary>
        public string CustomerKana
        {
            get { return _customerKana; }
            set
            {
                if (Equals(_customerKana, value))
                {
                    return;
                }
                _customerKana = value;
                OnPropertyChanged("CustomerKana");
            }
        }

        /// <summary>郵便番号</summary>
        public string Zip
        {
            get { return _zip; }
            set
            {
                if (Equals(_zip, value))
                {
                    return;
                }
                _zip = value;
                OnPropertyChanged("Zip");
            }
        }

        /// <summary>住所1</summary>
        public string Address1
        {
            get { return _address1; }
            set
            {
                if (Equals(_address1, value))
                {
                    return;
                }
                _address1 = value;
                OnPropertyChanged("Address1");
            }
        }

        /// <summary>住所2</summary>
        public string Address2
        {
            get { return _address2; }
            set
            {
                if (Equals(_address2, value))
                {
                    return;
                }
                _address2 = value;
                OnPropertyChanged("Address2");
            }
        }

        /// <summary>電話番号</summary>
        public string Tel
        {
            get { return _tel; }
            set
            {
                if (Equals(_tel, value))
                {
                    return;
                }
                _tel = value;
                OnPropertyChanged("Tel");
            }
        }

        /// <summary>FAX番号</summary>
        public string Fax
        {
            get { return _fax; }
            set
            {
                if (Equals(_fax, value))
                {
                    return;
                }
                _fax = value;
                OnPropertyChanged("Fax");
            }
        }

        /// <summary>部署</summary>
        public string Department
        {
            get { return _department; }
            set
            {
                if (Equals(_department, value))
                {
                    return;
                }
                _department = value;
                OnPropertyChanged("Department");
            }
        }

        /// <summary>役職</summary>
        public string Position
        {
            get { return _position; }
            set
            {
                if (Equals(_position, value))
                {
                    return;
                }
                _position = value;
                OnPropertyChanged("Position");
            }
        }

        /// <summary>担当者</summary>
        public string ContactPerson
        {
            get { return _contactPerson; }
            set
            {
                if (Equals(_contactPerson, value))
                {
                    return;
                }
                _contactPerson = value;
                OnPropertyChanged("ContactPerson");
            }
        }

        /// <summary>敬称</summary>
        public string Title
        {
            get { return _title; }
            set
            {
                if (Equals(_title, value))
                {
                    return;
                }
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>メモ</summary>
        public string Memo
        {
            get { return _memo; }
            set
            {
                if (Equals(_memo, value))
                {
                    return;
                }
                _memo = value;
                OnPropertyChanged("Memo");
            }
        }

        /// <summary>作成日時</summary>
        public DateTime DateCreated
        {
            // Not set by the constructor, so it reads as DateTime.MinValue until a caller assigns
            // it.
            get { return _dateCreated; }
            set
            {
                // DateTime equality compares ticks only, so a value that differs just in Kind
                // (local versus UTC) is not treated as a change.
                if (Equals(_dateCreated, value))
                {
                    return;
                }
                _dateCreated = value;
                OnPropertyChanged("DateCreated");
            }
        }

        /// <summary>更新日時</summary>
        public DateTime DateUpdated
        {
            get { return _dateUpdated; }
            set
            {
                if (Equals(_dateUpdated, value))
                {
                    return;
                }
                _dateUpdated = value;
                OnPropertyChanged("DateUpdated");
            }
        }

        /// <summary>評価(星 1～5、0 は未評価)</summary>
        public int Rating
        {
            get { return _rating; }
            set
            {
                // No range check is made here; values outside 1 to 5 are stored as given, and
                // FrecencyManager adds no rating bonus for them.
                if (Equals(_rating, value))
                {
                    return;
                }
                _rating = value;
                OnPropertyChanged("Rating");
            }
        }

        /// <summary>評価を手動で付けたかどうか</summary>
        public bool UserDefined
        {
            get { return _userDefined; }
            set
            {
                // While true, SetFrecencyWithRating leaves Rating untouched and only recomputes
                // FrecencyScore.
                if (Equals(_userDefined, value))
                {
                    return;
                }
                _userDefined = value;
                OnPropertyChanged("UserDefined");
            }
        }

        /// <summary>頻度スコア</summary>
        public int FrecencyScore
        {
            get { return _frecencyScore; }
            set
            {
                if (Equals(_frecencyScore, value))
                {
                    return;
                }
                // Written by SetFrecencyWithRating after it recomputes the score; it is stored
                // rather than derived on read, so it stays stale until that runs again.
                _frecencyScore = value;
                OnPropertyChanged("FrecencyScore");
            }
        }

        /// <summary>使用回数</summary>
        public int UsedCount
        {
            get { return _usedCount; }
            set
            {
                // Negative counts are stored as given; the frecency calculation reads them as 0
                // and caps the count at 1,000,000.
                if (Equals(_usedCount, value))
                {
                    return;
                }
                _usedCount = value;
                OnPropertyChanged("UsedCount");
            }
        }

        /// <summary>直近の使用日時(古い順、最大10件)</summary>
        public List<DateTime> UsedDates
        {
            get { return _usedDates; }
            set
            {
                // Equality here is by reference: assigning a different list with the same dates
                // still notifies, while adding to or removing from the current list raises
                // nothing.
                if (Equals(_usedDates, value))
                {
                    return;
                }
                _usedDates = value;
                OnPropertyChanged("UsedDates");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null dereference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                // Handlers run synchronously on the setter's thread, after the backing field
                // already holds the new value.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
