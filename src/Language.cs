/*
 * Builds a Language by reading a text asset and setting the public string field whose name matches
 * each line's key; an unknown key, or a line without a key before '=', is ignored. A missing
 * language file falls back to the English file.
 */
using System.Reflection;
using UnityEngine;

// The strings of one language, read from Resources/lang/<name>: one "key=value" a line.
public class Language {

	public string banner, challenge_success, connect_to_see_challenges, connect_to_see_leaderboard,
		connection_required_DC, connection_required_challenges, connection_required_leaderboard,
		disconnect_success, enter_player_name, error_internet, facebook_required_DC, facebook_required_Multi,
		feedback_success, finding_opponent, hours, minutes, no_challenges, no_my_challenges, not_connected,
		preparing_match, publish_permission_required, request_success, share_success, signin_challenge,
		thankyou_like, thankyou_rate, update_required, write_something, youre_not_connected;

	public static Language load(string name) {
		TextAsset file = Resources.Load<TextAsset>("lang/" + name) ?? Resources.Load<TextAsset>("lang/English");
		Language l = new Language();
		foreach (string line in file.text.Split('\n')) {
			int eq = line.IndexOf('=');
			// eq > 0 skips lines with no '=' or with '=' first. Key and value are trimmed, which
			// also drops a trailing carriage return.
			FieldInfo f = eq > 0 ? typeof(Language).GetField(line.Substring(0, eq).Trim()) : null;
			if (f != null) {
				// A literal backslash-n in the file becomes a line break; for example, the text
				// a\nb gives two lines.
				f.SetValue(l, line.Substring(eq + 1).Trim().Replace("\\n", "\n"));
			}
		}
		return l;
	}
}
