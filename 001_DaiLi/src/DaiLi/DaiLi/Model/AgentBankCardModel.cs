/*
 * An agent's bank card record: account holder, bank and branch, province and city, a status, and
 * company account fields.
 */
using System;
using DaiLi.Enum;

namespace DaiLi.Model
{
    /// <summary>
    /// 代理银行卡
    /// </summary>
    public class AgentBankCardModel
    {
        public string CardNo { get; set; }
        public string UserName { get; set; }
        public string BankName { get; set; }
        /// <summary>
        /// 开户行
        /// </summary>
        public string BankOfDeposit { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        /// <summary>
        /// Status is an enum here, unlike the text statuses in the record models.
        /// </summary>
        public AgentBankCardStatus Status { get; set; }
        public string CompanyAccount { get; set; }
        public string CompanyName { get; set; }
    }
}
