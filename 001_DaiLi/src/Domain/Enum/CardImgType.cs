/*
 * Image states Submit, Success and Fail are spaced ten apart from zero.
 */
using System;

namespace DaiLi.Enum
{
    public enum CardImgType
    {
        Submit = 0,
        Success = 10,
        Fail = 20
    }
}
