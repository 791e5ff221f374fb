/*
 * Starts the address module with a command switch, passing either the address book file alone or
 * the address book file followed by the invoice information file. Each path goes through
 * ProgramModule.Quote before the pieces are joined with spaces.
 */
namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 宛名出力モジュール(YmAtena.exe)を呼び出すサービス。
    /// </summary>
    public class AtenaService : IAtenaService
    {
        private const string ATENA_EXE = "YmAtena.exe";

        public void RunAddressBook(string addressBookFile)
        {
            ProgramModule.Run(ATENA_EXE, "/AddressBook " + ProgramModule.Quote(addressBookFile), true);
        }

        public void RunInvoice(string addressBookFile, string invoiceInfoFile)
        {
            ProgramModule.Run(ATENA_EXE, "/Invoice " + ProgramModule.Quote(addressBookFile) + " " + ProgramModule.Quote(invoiceInfoFile), true);
        }
    }
}
