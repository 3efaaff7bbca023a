/*
 * Form for applying as a service center. The no-login subclass adds an SMS code and a country
 * code, so its JSON carries every base field plus those two.
 */
using System;

namespace DaiLi.Model
{
    /// <summary>
    /// 申请服务中心
    /// </summary>
    public class DirectorUpgradeModel
    {
        public string Moboile { get; set; }
        public string UserName { get; set; }
        public string CardNO { get; set; }
        public string Area { get; set; }
        public string Address { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>
    /// 未登录申请服务中心
    /// </summary>
    public class DirectorUpgradeNoLoginModel : DirectorUpgradeModel
    {
        public string Code { get; set; }
        public string CountryCode { get; set; }
    }
}
