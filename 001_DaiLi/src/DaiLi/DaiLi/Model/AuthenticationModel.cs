/*
 * Three shapes for identity checks. The first holds references to the front, back and hand-held ID
 * photos with a review status. The second is the real-name form with bank and SMS code fields, and
 * the third is a record row of a past check with its fee.
 */
using System;
using DaiLi.Enum;

namespace DaiLi.Model
{
    /// <summary>
    /// 身份证照片认证
    /// </summary>
    public class IDCardAuthModel
    {
        /// <summary>
        /// 正面
        /// </summary>
        public string CardFront { get; set; }
        /// <summary>
        /// 背面
        /// </summary>
        public string CardBack { get; set; }
        /// <summary>
        /// 手持
        /// </summary>
        public string CardBody { get; set; }
        /// <summary>
        /// Status is typed here, while AuthenRecordModel keeps its Status as text.
        /// </summary>
        public IdentityCardImgStatus Status { get; set; }
    }

    /// <summary>
    /// 实名认证
    /// </summary>
    public class RealNameAuthModel
    {
        public string RealName { get; set; }
        public string IdentityNo { get; set; }
        public string BankNo { get; set; }
        public string Mobile { get; set; }
        public string Code { get; set; }
        public string CodeId { get; set; }
        public string BankName { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
    }

    /// <summary>
    /// 认证记录
    /// </summary>
    public class AuthenRecordModel
    {
        public string RealName { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// CreateTime is kept as the text received and is not parsed into a date.
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 手续费
        /// </summary>
        public decimal Cost { get; set; }
    }
}
