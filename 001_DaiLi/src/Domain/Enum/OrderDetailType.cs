/*
 * Ranges run All, Today, Week, Month, the reverse of OrderQueryType's numbering.
 */
using System;

namespace DaiLi.Enum
{
    public enum OrderDetailType
    {
        All = 0,
        Today = 1,
        Week = 2,
        Month = 3
    }
}
