using System.Windows.Forms;
using LumiSoft.Net.MIME;
using SourceGrid2.Cells;

namespace ed2sender
{
	/// <summary>
	/// Для глобальных переменных приложения
	/// </summary>
	public static class GlobalVar
	{
		/// <summary>
		/// Appended to every gateway request as the apikey parameter.
		/// </summary>
		public const string SMS_KEY = "YOUR_SMSPILOT_API_KEY";
	}
}
