/*
 * Paged team member query by key and member id. The time range and level are nullable so they can
 * be left out.
 */
using System;
using DaiLi.Enum;

namespace DaiLi.Model
{
    /// <summary>
    /// 查询团队成员，时间段、等级为空时查全部
    /// </summary>
    public class SearchUserInfoModel
    {
        public string Key { get; set; }
        public string QueryUserId { get; set; }
        public int PageIndex { get; set; }
        public UserInfoQueryType? UserInfoQueryType { get; set; }
        public UserLevel? UserLevel { get; set; }
    }
}
