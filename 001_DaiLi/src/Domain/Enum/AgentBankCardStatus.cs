/*
 * Bank card states. None is negative, so a default value reads Submit.
 */
using System;

namespace DaiLi.Enum
{
    public enum AgentBankCardStatus
    {
        None = -10,
        Submit = 0,
        Success = 10,
        Reject = 20
    
    }
}
