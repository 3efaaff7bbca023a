/*
 * One page of team members: the overall member count plus that page's rows, each with id, name,
 * avatar, phone and level.
 */
using System;
using System.Collections.ObjectModel;
using DaiLi.Enum;

namespace DaiLi.Model
{
    /// <summary>
    /// 团队成员列表
    /// </summary>
    public class UserInfoResultModel
    {
        /// <summary>
        /// 总人数
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// Observable, so list views bound to it refresh when rows are appended.
        /// </summary>
        public ObservableCollection<UserInfoResultItem> Items { get; set; }
    }

    /// <summary>
    /// 团队成员
    /// </summary>
    public class UserInfoResultItem
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string HeadImage { get; set; }
        public string Mobile { get; set; }
        public UserLevel UserLevel { get; set; }
    }
}
