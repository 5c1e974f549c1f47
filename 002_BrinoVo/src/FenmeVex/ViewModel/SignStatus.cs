/*
 * Gives readable names to the VoteQuizStatus values of the host's sign-in and quiz interaction;
 * because they are constants, they can also be used as switch case labels.
 */
using VellaLix.Module.RestAPI;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 主持人互动(签到/答题)状态的名字，取值是程序设给 HostInteractionStatus 的 VoteQuizStatus(签到中、已签到、答题窗口已打开、结果窗口已打开、答题结束、互动关闭)
    /// </summary>
    public static class SignStatus
    {
        public const VoteQuizStatus stateNoInteractivity = VoteQuizStatus.None;
        /// <summary>
        /// The initializing name stands for MaintainOriginal, not for a value of its own.
        /// </summary>
        public const VoteQuizStatus stateSignIniting = VoteQuizStatus.MaintainOriginal;
        public const VoteQuizStatus stateSigning = VoteQuizStatus.SignStarted;
        public const VoteQuizStatus stateSignSignaled = VoteQuizStatus.Sign;
        public const VoteQuizStatus stateSignOver = VoteQuizStatus.Voted;
        public const VoteQuizStatus stateSignCollected = VoteQuizStatus.ViewResulted;
        public const VoteQuizStatus stateSignEnded = VoteQuizStatus.EndQuiz;
        public const VoteQuizStatus stateSignCanceled = VoteQuizStatus.InteractEnd;
    }
}
