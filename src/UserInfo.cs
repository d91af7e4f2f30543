namespace TelegramChatBot.Model
{
    /// <summary>
    /// A collected group member: the user and the group it was found in.
    /// </summary>
    public class UserInfo
    {
        public TL.User user;
        public string groupid;
        public string groupname;
    }
}
