using TelegramChatBot.Model;

namespace TelegramChatBot
{
    /// <summary>
    /// Holds the settings that the whole program shares. The program that hosts the forms starts
    /// itself, so there is no Main in this library.
    /// </summary>
    public static class Program
    {
        public static Settings AppSettings = new Settings();
    }
}
