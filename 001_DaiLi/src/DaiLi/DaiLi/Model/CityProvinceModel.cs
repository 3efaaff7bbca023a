/*
 * Groups one province with its city names, built from flat BankCardCityResultModel rows that are
 * linked by Id and FatherId.
 */
using System;
using System.Collections.Generic;

namespace DaiLi.Model
{
    /// <summary>
    /// 省份及其城市
    /// </summary>
    public class CityProvinceModel
    {
        public string Province { get; set; }
        public BankCardCityResultModel model { get; set; }
        /// <summary>
        /// Starts as an empty list, so cities can be added without a null check.
        /// </summary>
        public List<string> Citys { get; set; } = new List<string>();
    }

    /// <summary>
    /// 省市数据，FatherId 为空的是省份
    /// </summary>
    public class BankCardCityResultModel
    {
        public Guid Id { get; set; }
        public Guid FatherId { get; set; }
        public string Name { get; set; }
    }
}
