/*
 * Hides banned words in player text. UpdateWords fetches a word list for each MatchType from the
 * server into the static s_words, then removes its own component and runs the callback. mask
 * replaces each listed word with asterisks of the same length. Until a fetch succeeds, mask
 * returns text unchanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// NGワード. UpdateWords でサーバ(db.GetNgWordList)から種類ごとの単語を取り、mask で伏せ字にする。
/// 応答: ng_word_list = { "name": [単語...], "chat": [単語...] }
/// </summary>
public class NgWord : MonoBehaviour
{
	public enum MatchType
	{
		NAME,		// 名前
		CHAT,		// 発言・コメント
	}

	const char kMaskChar = '*';

	static Dictionary<MatchType, string[]> s_words = new Dictionary<MatchType, string[]>();

	public static bool IsSetup { get; private set; }

	/// owner に付けて返す. 通信もこのオブジェクトで行う
	public static NgWord Instantiate(GameObject owner)
	{
		return owner.AddComponent<NgWord>();
	}

	/// <summary>
	/// 単語を取り直す. 失敗しても callback は呼ぶ(単語はそのまま)。
	/// </summary>
	public void UpdateWords(Action callback)
	{
		ApiCommand.Create(gameObject, "db.GetNgWordList", (result, error) =>
		{
			var list = (result != null) ? result.GetChild("ng_word_list") : null;
			if (list != null) {
				foreach (MatchType type in Enum.GetValues(typeof(MatchType)))
					s_words[type] = Array.ConvertAll(list.GetArray<object>(type.ToString().ToLower()), Convert.ToString);
				IsSetup = true;
			}
			// The component removes itself after one answer, whether it succeeded or failed.
			Destroy(this);
			if (callback != null) callback();
		}).hideIndicator();
	}

	/// <summary>
	/// text の中の type の NGワードを伏せ字にして返す.
	/// </summary>
	/// <param name="partial">単語が文字列の一部でも一致させる(false なら空白で区切られた語だけ)</param>
	/// <param name="ignoreCase">大文字小文字を区別しない</param>
	public static string mask(string text, MatchType type, bool partial, bool ignoreCase)
	{
		string[] words;
		if (string.IsNullOrEmpty(text) || !s_words.TryGetValue(type, out words))
			return text;
		var options = ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
		foreach (var word in words) {
			if (string.IsNullOrEmpty(word))
				continue;
			// Whole-word mode needs whitespace or a string end on both sides: "ab" matches in "x
			// ab y" but not in "xaby".
			var pattern = partial ? Regex.Escape(word) : @"(?<!\S)" + Regex.Escape(word) + @"(?!\S)";
			// Words are applied in order, so a later word sees the asterisks left by earlier ones.
			text = Regex.Replace(text, pattern, m => new string(kMaskChar, m.Length), options);
		}
		return text;
	}
}
