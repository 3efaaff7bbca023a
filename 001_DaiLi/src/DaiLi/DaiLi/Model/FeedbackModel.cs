/*
 * Feedback body: free text plus an integer feedback type.
 */
using System;

namespace DaiLi.Model
{
    /// <summary>
    /// 意见反馈
    /// </summary>
    public class FeedbackModel
    {
        public string Content { get; set; }
        public int FeedbackType { get; set; }
    }
}
