/*
 * Stores editable chat phrases in PlayerPrefs under one key per index, falling back to built-in
 * defaults.
 */
using UnityEngine;

/// <summary>
/// チャットの定型文 (Work.config). PlayerPrefs に保存する.
/// </summary>
public struct ChatConfig
{
	private const string kPhraseKey = "ChatConfig.phrase";

	/// <summary>
	/// 初期の定型文
	/// </summary>
	private static readonly string[] kDefaultPhrase = {
		"よろしく！", "ありがとう！", "がんばろう！", "ナイス！", "回復して！", "おつかれさま！",
	};

	public string[] chatPhrase;

	public void Load()
	{
		chatPhrase = new string[kDefaultPhrase.Length];
		for (int i = 0; i < chatPhrase.Length; ++i) {
			// Keys are kPhraseKey plus the index, for example "ChatConfig.phrase2". A missing key
			// yields the default for that slot.
			chatPhrase[i] = PlayerPrefs.GetString(kPhraseKey + i, kDefaultPhrase[i]);
		}
	}

	public void SavePhrase(int id, string phrase)
	{
		// Load must run first so that chatPhrase exists, and id must be below its length.
		chatPhrase[id] = phrase;
		PlayerPrefs.SetString(kPhraseKey + id, phrase);
	}

	/// <summary>
	/// 全ての定型文を初期に戻す.
	/// </summary>
	public void InitPhraseAll()
	{
		for (int i = 0; i < kDefaultPhrase.Length; ++i) {
			SavePhrase(i, kDefaultPhrase[i]);
		}
	}
}
