/*
 * Stand-in for the WTelegramClient package, which the package registry here does not serve. It
 * holds only what ExportManager uses: TL.User with the members SaveToCSV_all reads, the offline
 * status, and an empty WTelegram namespace for its using directive. It talks to no server.
 */
using System;

namespace TL
{
    public class User
    {
        public long ID;
        public long access_hash;
        public string first_name;
        public string last_name;
        public string MainUsername;
        /// <summary>
        /// Null when the status is not known.
        /// </summary>
        public UserStatus status;

        /// <summary>
        /// For an offline user, the time since it was last online; otherwise zero.
        /// </summary>
        public TimeSpan LastSeenAgo
        {
            get
            {
                UserStatusOffline offline = status as UserStatusOffline;
                return offline == null ? TimeSpan.Zero : DateTime.UtcNow - offline.was_online;
            }
        }
    }

    /// <summary>
    /// Its text is the class's full name, such as TL.UserStatusOffline.
    /// </summary>
    public abstract class UserStatus { }

    public class UserStatusOffline : UserStatus
    {
        /// <summary>
        /// When the user was last online, in UTC.
        /// </summary>
        public DateTime was_online;
    }
}

namespace WTelegram { }
