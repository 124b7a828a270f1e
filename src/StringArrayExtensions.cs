/// <summary>
/// Joins a string array with commas and no spaces; for example, {"a", "b"} gives "a,b".
/// </summary>
public static class StringArrayExtensions {

	public static string ToCommaSeparateList(this string[] array) {
		return string.Join(",", array);
	}
}
