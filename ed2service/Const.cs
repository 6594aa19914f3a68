/*
 * Holds the application name and runtime-resolved paths: the executable's base directory, the
 * user's application-data folder and a settings folder inside it.
 */
using System;
using System.IO;

namespace ed2service
{
    public static class Const
    {
        public struct App
        {
            public const string NAME = "ed2sender";
            public readonly static string EXEPATH = AppDomain.CurrentDomain.BaseDirectory;
            public readonly static string PATH = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            /// <summary>
            /// Joins the application-data folder with NAME; this only builds the path and does not
            /// create the folder.
            /// </summary>
            public readonly static string SETTINGS_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), NAME);

        }
    }
}
