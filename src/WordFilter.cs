using System.Text.RegularExpressions;

/// <summary>
/// Each word of the list, whatever its case, becomes as many asterisks.
/// </summary>
public class WordFilter {
	static readonly string[] words = { "fuck", "fucker", "shit", "bitch", "cunt", "dick", "asshole", "whore" };
	static readonly Regex regex = new Regex(@"\b(" + string.Join("|", words) + @")\b", RegexOptions.IgnoreCase);
	
	public static string Filter(string text){
		return regex.Replace(text, m => new string('*', m.Length));
	}
}
