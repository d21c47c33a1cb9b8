/*
 * Declares the asynchronous wallet operations, and every method takes a token string as its last
 * parameter. Reads return wallet view models, transactions, vendors or saved bank accounts.
 * GetMainWallet and GetWalletsById also take an area string. Activation, confirmation, top-up,
 * withdrawal and banking changes each take a command object and return a response object, a
 * ValidationViewModel, a bool or a string.
 */
using Module.Core.Models;
using Module.Wallet.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Module.Wallet.Services
{
    public interface IWalletService
    {
        Task<WalletViewModel> GetMainWallet(string id, string area, string token);
        Task<WalletViewModel> GetCompanyWallet(string id, string token);
        Task<IEnumerable<WalletViewModel>> GetWalletsById(string id, string area, string token);
        Task<FinnetActivationResponse> FinnetActivation(FinnetActivationCommand cmd, string token);
        Task<ValidationViewModel> DorvenorActivation(BankDKIActivationCommand cmd, string token);
        Task<IEnumerable<Transaction>> GetWalletHistory(string id, string token);
        Task<bool> FinnetConfirmation(FinnetConfirmationCommand cmd, string token);
        Task<Transaction> GetTransactionDetailsById(string id, string token);
        /// <summary>
        /// Unlike the other request methods, this one returns a string rather than a bool or a
        /// ValidationViewModel.
        /// </summary>
        Task<string> RequestTopup(WalletTopupCommand cmd, string token);
        Task<bool> RequestAuditTopup(WalletRequestTopupAuditCommand cmd, string token);
        Task<ValidationViewModel> RequestWithdrawal(WalletWithdrawalCommand cmd, string token);

        //User Bankings
        Task<IEnumerable<Vendor>> GetAllBankingVendors(string token);
        Task<IEnumerable<UserBanking>> GetAllUserBanking(string id, string token);
        Task<ValidationViewModel> AddNewUserBanking(AddNewBankingCommand cmd, string token);
        Task<ValidationViewModel> RemoveUserBanking(RemoveBankingCommand cmd, string token);
    }
}
