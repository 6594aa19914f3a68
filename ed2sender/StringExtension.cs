namespace ed2sender
{
    static class StringExtension
    {
        /// <summary>
        /// "Адрес сервера: {0}".FormatWith(url) gives the text with its arguments put in.
        /// </summary>
        public static string FormatWith(this string text, params object[] args)
        {
            return string.Format(text, args);
        }
    }
}
