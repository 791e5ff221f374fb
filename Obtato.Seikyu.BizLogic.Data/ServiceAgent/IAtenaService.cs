namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 宛名出力モジュール(宛名、住所録の印刷)を呼び出すサービス。The module reads the XML files it
    /// is given; the calls return when it has closed, so the caller may delete them afterwards.
    /// </summary>
    public interface IAtenaService
    {
        /// <summary> 住所録(得意先の XML)を宛名出力モジュールに渡す </summary>
        void RunAddressBook(string addressBookFile);

        /// <summary> 住所録と請求情報(帳票の XML)を宛名出力モジュールに渡す </summary>
        void RunInvoice(string addressBookFile, string invoiceInfoFile);
    }
}
