using UnityEngine;
using System.Collections;

/// <summary>
/// タイトル画面(シーン StartUp).
/// 起動時と、引き継ぎ・メンテナンス・セッションエラーの後に読み込まれ、GameManager の
/// Init(接続先) → Auth(登録・サインイン) → Setup(データ、マスターデータ、定数) を順に済ませて MainMenu へ進む。
/// 新しいプレイヤーをチュートリアルへ送るのは SceneManager.Load が問い合わせる TutorialManager.
/// </summary>
public class StartUp : MonoBehaviour
{
	IEnumerator Start()
	{
		var manager = SingletonMonoBehaviour<GameManager>.Instance;

		// 起動処理(サインイン、サウンド、設定の読み込み)の終了待ち
		while (!manager.isBoot)
			yield return null;

		// 接続先の取得. 二度目からは何もしない
		manager.Init();
		while (!manager.isInit)
			yield return null;

		// 読み込み直しでは引き継いだトークンで認証し直す.
		// メンテナンスやセッションエラーのポップアップが認証を消したら(ClearAuth)、その通信が終わってからやり直す
		manager.ClearAuth();
		for (int idle = 2; !manager.isAuth; idle = manager.isLock ? 0 : idle + 1)
		{
			// 認証中に通信が途切れるのは次の通信を始めるまでの1フレームだけ
			if (idle > 1)
				manager.Auth();
			yield return null;
		}

		// データの準備. ダウンロードに失敗したら確認してやり直す
		while (true)
		{
			var wait = new WaitCounter();
			wait.Ref();
			manager.Setup(delegate { wait.Unref(); });
			while (0 < wait.Count)
				yield return null;
			if (manager.isSetup)
				break;

			var popup = MessagePopup.Check(Lang.Get(Lang.Error.NetRespErrorRetry));
			while (popup)
				yield return null;
		}

		SceneManager.Load("MainMenu");
	}
}
