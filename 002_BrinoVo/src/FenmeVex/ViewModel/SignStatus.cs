using VellaLix.Module.RestAPI;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 主持人互动(签到/答题)状态的名字，取值是 HostInteractionStatus 的 VoteQuizStatus
    /// </summary>
    public static class SignStatus
    {
        public const VoteQuizStatus stateNoInteractivity = VoteQuizStatus.None;
        public const VoteQuizStatus stateSignIniting = VoteQuizStatus.MaintainOriginal;
        public const VoteQuizStatus stateSigning = VoteQuizStatus.LaunchSign;
        public const VoteQuizStatus stateSignSignaled = VoteQuizStatus.SignSuccess;
        public const VoteQuizStatus stateSignOver = VoteQuizStatus.StartQuiz;
        public const VoteQuizStatus stateSignCollected = VoteQuizStatus.PublishQuizResultStart;
        public const VoteQuizStatus stateSignEnded = VoteQuizStatus.StopQuiz;
        public const VoteQuizStatus stateSignCanceled = VoteQuizStatus.PublishQuizResultStop;
    }
}
