/*
 * Supplies autocomplete candidates for free-text layout fields. GetCandidates picks a data source
 * from the control type given at construction, then filters and ranks its rows and keeps up to
 * eight in a list. It returns popup items built from their text. SelectedItem reads that same list
 * by the base class's SelectedIndex, so it reflects the most recent GetCandidates call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using System.Globalization;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    public class GeneralInputCandidateViewModel : CandidateViewModel
    {
        private List<GeneralInput> _generalInputCandidateList = new List<GeneralInput>();
        /// <summary>
        /// The control type is set once in the constructor and also passed to the base constructor;
        /// GetCandidates uses it to choose which DAO's query to read.
        /// </summary>
        private Obtato.Seikyu.Model.LayoutControlType _cType;

        public GeneralInputCandidateViewModel(Model.LayoutControlType type)
            : base(type)
        {
            _cType = type;
        }

        /// <summary>
        /// 選択された文言
        /// </summary>
        public GeneralInput SelectedItem
        {
            get
            {
                // When SelectedIndex is past the end of the list, the first candidate is returned
                // instead, so either path needs at least one candidate from the last search.
                if (_generalInputCandidateList.Count > SelectedIndex)
                {
                    return _generalInputCandidateList[SelectedIndex];
                }
                return _generalInputCandidateList[0];
            }
        }

        public override IEnumerable<CandidatePopupItem> GetCandidates(string searchText)
        {
            //比較オプション
            CompareInfo ci = CultureInfo.CurrentCulture.CompareInfo;
            // With these options a search for "abc" matches both "ABC" and full-width "ＡＢＣ", and
            // hiragana and katakana spellings of the same word match each other.
            CompareOptions option = CompareOptions.IgnoreCase |
                                    CompareOptions.IgnoreKanaType |
                                    CompareOptions.IgnoreWidth;

            //取得クエリーを絞る
            IDaoManager daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            IQueryable<GeneralInput> query;
            // Each supported control type maps to one DAO whose query yields GeneralInput rows.
            // Any other type throws NotSupportedException, so only these seven types can be
            // searched.
            switch (_cType)
            {
                case Model.LayoutControlType.Abstract:
                    query = daoManager.GetDao<IAbstractDao>().GetQuery();
                    break;
                case Model.LayoutControlType.SalesPerson:
                    query = daoManager.GetDao<ISalesPersonDao>().GetQuery();
                    break;
                case Model.LayoutControlType.QuoteSubject:
                    query = daoManager.GetDao<IQuoteSubjectDao>().GetQuery();
                    break;
                case Model.LayoutControlType.QuoteDeliveryDueDate:
                    query = daoManager.GetDao<IQuoteDeliveryDueDateDao>().GetQuery();
                    break;
                case Model.LayoutControlType.QuoteDealProcess:
                    query = daoManager.GetDao<IQuoteDealProcessDao>().GetQuery();
                    break;
                case Model.LayoutControlType.QuoteDeliveryPlace:
                    query = daoManager.GetDao<IQuoteDeliveryPlaceDao>().GetQuery();
                    break;
                case Model.LayoutControlType.QuoteExpirationDate:
                    query = daoManager.GetDao<IQuoteExpirationDateDao>().GetQuery();
                    break;
                default:
                    throw new NotSupportedException();
            }

            // The culture-aware match runs in memory after ToList over every non-empty row,
            // ignoring case, kana type and width. Rows are sorted by frecency, then by text,
            // before the first eight matches are kept.
            _generalInputCandidateList.Clear();

            //Frecency最大8行表示用
            _generalInputCandidateList = query.Where(x => x.Text != string.Empty)
                                              .OrderByDescending(x => x.FrecencyScore)
                                              .ThenBy(x => x.Text)
                                              .ToList().FindAll(x => ci.IndexOf(x.Text, searchText, option) >= 0)
                                              .Take(8).ToList();


            // Each popup item gets a new Guid on every call, so an item ID does not identify a row
            // across searches; the chosen row is found by position through SelectedItem instead.
            return _generalInputCandidateList.Select(x => new CandidatePopupItem(Guid.NewGuid(), x.Text)).ToList();
        }
    }
}
