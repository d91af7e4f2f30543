/*
 * The program's settings as the exports read them. The defaults give a comma delimiter, UTF-8
 * text and no proxy.
 */
namespace TelegramChatBot.Model
{
    public class Settings
    {
        /// <summary>
        /// Index into ExportManager's delimiters: 0 is a comma, 1 a semicolon.
        /// </summary>
        public int CSVDelimiter = 0;
        /// <summary>
        /// 0 selects ASCII, 1 UTF-7 and 2 UTF-8.
        /// </summary>
        public int CSVEncoding = 2;
        /// <summary>
        /// Host of the proxy that pictures are downloaded through; null means no proxy.
        /// </summary>
        public string ProxyServer = null;
        public int ProxyPort;
        public bool ProxyAuthentification;
        public string ProxyAuthLogin;
        public string ProxyAuthPassword;
    }
}
