/*
 * Holds one product ledger record as a serializable object with change-notifying properties: each
 * setter stores the value and raises PropertyChanged only when it differs from the current one.
 * Either unit price may be null; ProductHelper.CalucDisplayPrice picks one according to the tax
 * counting mode and derives it from the other when missing. The usage fields are maintained by
 * FrecencyManager through IFrecencyWithRating, and the change event is left out of serialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 商品(台帳)。データ層がシリアライズして保存する。
    /// </summary>
    [Serializable]
    public class Product : IFrecencyWithRating
    {
        private Guid _id;
        private string _productCode;
        private string _productName;
        private string _productKana;
        private string _unit;
        private decimal? _eachWithTax;
        private decimal? _eachWithoutTax;
        private Guid _taxTypeID;
        private string _memo;
        private DateTime _dateCreated;
        private DateTime _dateUpdated;
        private int _rating;
        private bool _userDefined;
        private int _frecencyScore;
        private int _usedCount;
        /// <summary>
        /// Created empty by the constructor, so an unused product has a non-null, empty list.
        /// </summary>
        private List<DateTime> _usedDates;

        public Product()
        {
            // Each new product gets a random ID and an empty usage list; TaxTypeID, prices and
            // dates keep their defaults (Guid.Empty, null, DateTime.MinValue).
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
                // Static Equals compares the boxed Guids by value, so reassigning the same ID
                // raises nothing.
                if (Equals(_id, value))
                {
                    return;
                }
                _id = value;
                // The literal must match the property name; bindings pick up changes by this exact
                // string.
                OnPropertyChanged("ID");
            }
        }

        /// <summary>商品コード</summary>
        public string ProductCode
        {
            get { return _productCode; }
            set
            {
                // Ordinal, case-sensitive comparison: a change only in case or width counts as a
                // change, and null differs from an empty string.
                if (Equals(_productCode, value))
                {
                    return;
                }
                _productCode = value;
                OnPropertyChanged("ProductCode");
            }
        }

        /// <summary>商品名</summary>
        public string ProductName
        {
            get { return _productName; }
            set
            {
                if (Equals(_productName, value))
                {
                    return;
                }
                _productName = value;
                OnPropertyChanged("ProductName");
            }
        }

        /// <summary>商品名のフリガナ</summary>
        public string ProductKana
        {
            get { return _productKana; }
            set
            {
                if (Equals(_productKana, value))
                {
                    return;
                }
                _productKana = value;
                OnPropertyChanged("ProductKana");
            }
        }

        /// <summary>単位</summary>
        public string Unit
        {
            get { return _unit; }
            set
            {
                // Stored as free text; nothing here restricts it to a fixed set of units.
                if (Equals(_unit, value))
                {
                    return;
                }
                _unit = value;
                OnPropertyChanged("Unit");
            }
        }

        /// <summary>税込単価</summary>
        public decimal? EachWithTax
        {
            get { return _eachWithTax; }
            set
            {
                // Nullable decimals compare by numeric value, so 100 and 100.00 count as equal and
                // the new scale is not stored.
                if (Equals(_eachWithTax, value))
                {
                    return;
                }
                // Null means no tax-included price is registered, which lets the display price be
                // derived from EachWithoutTax instead.
                _eachWithTax = value;
                OnPropertyChanged("EachWithTax");
            }
        }

        /// <summary>税抜単価</summary>
        public decimal? EachWithoutTax
        {
            get { return _eachWithoutTax; }
            set
            {
                if (Equals(_eachWithoutTax, value))
                {
                    return;
                }
                _eachWithoutTax = value;
                OnPropertyChanged("EachWithoutTax");
            }
        }

        /// <summary>税区分のID</summary>
        public Guid TaxTypeID
        {
            get { return _taxTypeID; }
            set
            {
                if (Equals(_taxTypeID, value))
                {
                    return;
                }
                // No lookup is made here to confirm that a tax type with this ID exists.
                _taxTypeID = value;
                OnPropertyChanged("TaxTypeID");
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
            get { return _dateCreated; }
            set
            {
                // DateTime equality ignores Kind, so switching a value between local and UTC with
                // the same ticks raises no change.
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
                // Not range-checked; FrecencyManager gives a bonus only for 1 to 5 and overwrites
                // this unless UserDefined is true.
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
                // Stored rather than computed on read; it reflects the last SetFrecencyWithRating
                // call.
                if (Equals(_frecencyScore, value))
                {
                    return;
                }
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
                // Changing this does not update FrecencyScore; the score changes only when
                // FrecencyManager recalculates.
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
                // Compared by reference: replacing the list notifies even with equal contents, but
                // editing the list in place raises no event.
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
            // Reading the delegate into a local first keeps a concurrent unsubscribe from nulling
            // it between the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
