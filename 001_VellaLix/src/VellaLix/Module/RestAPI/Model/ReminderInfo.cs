namespace VellaLix.Module.RestAPI.Model
{
    /// <summary>
    /// 会中进出提醒的一项 (InOutReminderManaged.reminderUserList): 谁 (remotename), 进或出 (reminderType "in"/"out")
    /// </summary>
    public class ReminderInfo
    {
        public string remotename;
        public string reminderType;
    }
}
