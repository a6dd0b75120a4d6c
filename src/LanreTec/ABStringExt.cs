/*
 * Replaces only the first or the last match of a substring, and returns the text unchanged when
 * there is none.
 */
namespace LanreTec
{
	public static class ABStringExt
	{
		public static string ReplaceFirst(this string text, string search, string replace)
		{
			int index = text.IndexOf(search);
			if(index < 0)
				return text;
			// ReplaceFirst("a-b-c", "-", "+") finds index 1 and joins "a", "+" and "b-c" into
			// "a+b-c".
			return text.Substring(0, index) + replace + text.Substring(index + search.Length);
		}
		public static string ReplaceLast(this string text, string search, string replace)
		{
			int index = text.LastIndexOf(search);
			if(index < 0)
				return text;
			return text.Substring(0, index) + replace + text.Substring(index + search.Length);
		}
	}
}
