// Stand-in for the host framework: string helpers.
namespace torneTec.Common
{
    public static class StringExtensions
    {
        /// <summary>The string cut to at most maxLength characters.</summary>
        public static string Limit(this string text, int maxLength)
        {
            return text.Length <= maxLength ? text : text.Substring(0, maxLength);
        }
    }
}
