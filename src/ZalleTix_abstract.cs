/// <summary>
/// Declares, as abstract members only, the whole control surface of a sound engine that a concrete
/// subclass must supply. It covers system start-up and shutdown, adding and updating tables,
/// loading labels and stages, and playback. It also covers stop, pause, volume, pan and pitch
/// control, and lookup utilities. Most operations come twice, once keyed by a numeric id and once
/// by a name string, and most report an int result rather than a value object. Play calls hand back
/// an instance id, which Stop, OnPause, OffPause, IsPlaying, GetInstanceStatus and the SetInstance
/// setters take. Each download request is paired with a Get...Status query that takes the same
/// loadInfoId.
/// </summary>
public abstract class ZalleTix_abstract
{
    // とりあえず
    public abstract void OutputDebugLog(string path, bool addCreateTime);

    //-----------------------
    // システム
    //-----------------------
    // テーブル無
    public abstract int InitSystem(int tableId, string tableFilePath, string soundPath);
    // テーブル有(ダウンロード環境用)
    public abstract int InitSystemOption(int tableId, string tableFilePath, string soundPath, string downloadPath);
    /// <summary>
    /// Counterpart to InitSystem and InitSystemOption, declared like them to return an int code.
    /// </summary>
    public abstract int End();
    public abstract int GetSystemStatus();
    /// <summary>
    /// Suspend and Resume take no arguments, so they act on the engine as a whole rather than on
    /// one instance, label or category.
    /// </summary>
    public abstract int Suspend();
    public abstract int Resume();

    //-----------------------
    // ダウンロード関係
    //-----------------------
    //テーブルデータ追加
    public abstract int AddTable(int tableId, string tableFilePath, string soundPath, int loadInfoId, bool isSDCard);
    //テーブルデータ追加状態取得
    public abstract int GetAddTableStatus(int loadInfoId);
    //テーブルデータ更新
    public abstract int UpdateTable(string tableFilePath, int loadInfoId, bool isSDCard);
    //テーブルデータ更新状態取得
    public abstract int GetUpdateTableStatus(int loadInfoId);
    // テーブルデータ再設定
    public abstract int ReloadTable(int loadInfoId, int tableId, string tableFilePath, string soundPath, string downloadPath);
    // テーブルデータ再設定状態取得
    public abstract int GetReloadTableStatus(int loadInfoId);
    // 追加、更新したデータの破棄（：ダウンロードを中断したデータを破棄する時に使用）
    public abstract int RemoveAddTable();


    //-----------------------
    // ロード/アンロード
    //-----------------------
    // ラベル
    public abstract int LoadLabel(int labelId);
    /// <summary>
    /// Name-keyed twin of LoadLabel. This id/name pairing recurs through the whole class, so an id
    /// operation added here usually needs a WithName sibling to keep both forms in step.
    /// </summary>
    public abstract int LoadLabelWithName(string labelName);
    public abstract int UnloadLabel(int labelId);
    public abstract int UnloadLabelWithName(string name);
    // まとめてラベルロード
    public abstract int LoadAll();
    // まとめてラベルアンロード
    public abstract int UnloadAll();

    /// <summary>
    /// Returns bool rather than an int code, so the result can only be loaded or not loaded, with
    /// no separate error value.
    /// </summary>
    public abstract bool IsLoadedLabel(int labelId);
    public abstract bool IsLoadedLabelWithName(string labelName);
    /// <summary>
    /// Takes no id, so it reports one figure covering all labels rather than one per label.
    /// </summary>
    public abstract int GetLoadWaitLabelNum();

    // ステージ
    public abstract int LoadStage(int stageId);
    /// <summary>
    /// Stage operations mirror the label ones with id and name forms, but this class declares no
    /// IsLoaded or load-all counterpart for stages.
    /// </summary>
    public abstract int LoadStageWithName(string stageName);
    public abstract int UnloadStage(int stageId);
    public abstract int UnloadStageWithName(string stageName);

    // ストリーミングラベル
    public abstract int LoadStreamLabel();

    //スタティックメモリラベル
    public abstract int LoadStaticMemoryLabel();

    // ラベルキャッシュデータ破棄
    public abstract int CleanCache();

    // テーブルロード
    public abstract int LoadTable(int tableId);
    /// <summary>
    /// Pairs with LoadTable and takes the same tableId parameter that InitSystem and AddTable
    /// receive.
    /// </summary>
    public abstract int UnloadTable(int tableId);

    //-----------------------
    // 再生
    //-----------------------

    // 基本の再生 任意ラベルをフェードパラメータで再生する
    // 戻り値 : 正：インスタンスid／負：エラー値
    public abstract int Play(
        int labelId,   // ラベルid
        int fadeTime,   // 再生開始時のフェードイン時間
        int volume,    // 初期ボリューム　※デシベル値の±24000 x100  例：デシベル値-120.00dBは、-12000になる。
        bool duckingTrigger,   // ダッキングのトリガフラグ（真：ダッキングを発動する／偽：ダッキングを発動しない）
        bool resetPosition    // 再生開始位置を先頭にするかどうか
        );
    /// <summary>
    /// Same parameters as Play, with the label picked by name. By the x100 volume rule, -6.50 dB is
    /// passed as -650.
    /// </summary>
    public abstract int PlayWithName(
        string labelName,   // ラベル名
        int fadeTime,   // 再生開始時のフェードイン時間
        int volume,    // 初期ボリューム　※デシベル値の±24000 x100  例：デシベル値-120.00dBは、-12000になる。
        bool duckingTrigger,   // ダッキングのトリガフラグ（真：ダッキングを発動する／偽：ダッキングを発動しない）
        bool resetPosition    // 再生開始位置を先頭にするかどうか

        );
    /// <summary>
    /// Extends Play with a start and a target value for pan and for pitch, plus the time to move
    /// between them. For example, pan -1000 with panTo 1000 asks for a move across the whole
    /// documented pan range over movePanTime.
    /// </summary>
    public abstract int PlayOption(
        int labelId,                // ラベルid
        int fadeTime,                // 再生開始時のフェードイン時間
        int volume,                 // 初期ボリューム　※デシベル値の±24000 x100  例：デシベル値-120.00dBは、-12000になる。
        int pan,                    // 初期パン　※-1000～1000
        int panTo,                  // 目標パン　※-1000～1000
        int movePanTime,            // パンを変更する間隔時間
        int pitch,                  // 初期ピッチ　※0～3000
        int pitchTo,                // 目標ピッチ　※0～3000
        int movePitchTime,          // ピッチを変更する間隔時間
        bool duckingTrigger,   // ダッキングのトリガフラグ（真：ダッキングを発動する／偽：ダッキングを発動しない）
        bool resetPosition    // 再生開始位置を先頭にするかどうか

        );
    /// <summary>
    /// Name-keyed twin of PlayOption with identical parameter order, so switching forms changes
    /// only the first argument.
    /// </summary>
    public abstract int PlayOptionWithName(
        string labelName,          // ラベル名
        int fadeTime,               // 再生開始時のフェードイン時間
        int volume,                 // 初期ボリューム　※デシベル値の±24000 x100  例：デシベル値-120.00dBは、-12000になる。
        int pan,                    // 初期パン　※-1000～1000
        int panTo,                  // 目標パン　※-1000～1000
        int movePanTime,            // パンを変更する間隔時間
        int pitch,                  // 初期ピッチ　※0～3000
        int pitchTo,                // 目標ピッチ　※0～3000
        int movePitchTime, // ピッチを変更する間隔時間
        bool duckingTrigger,   // ダッキングのトリガフラグ（真：ダッキングを発動する／偽：ダッキングを発動しない）
        bool resetPosition    // 再生開始位置を先頭にするかどうか

        );

    // ダッキングの終了指示
    // 再生instanceのダッキング(+ダッキング音量)をフェードで終了指示する。
    // 戻り値 : 0：成功／負：エラー値
    public abstract int DuckingEnd(
        int labelId,   // ラベルid
        int fadeTime   // ダッキング終了時にフェードする時間
        );
    /// <summary>
    /// Name-keyed form of DuckingEnd, with fadeTime carrying the same meaning.
    /// </summary>
    public abstract int DuckingEndWithName(
        string labelName,   // ラベル名
        int fadeTime   // ダッキング終了時にフェードする時間
        );

    // 再生開始位置変更
    // 戻り値 : 0：成功／負：エラー値
    public abstract int ResetPlayStartPosition(
     int labelId          // ラベルid
     );
    /// <summary>
    /// Name-keyed form of ResetPlayStartPosition, returning the same 0-or-negative code.
    /// </summary>
    public abstract int ResetPlayStartPositionWithName(
     string labelName          // ラベル名
     );
    /// <summary>
    /// Takes no label argument, unlike the two single-label reset methods above.
    /// </summary>
    public abstract int ResetAllPlayStartPosition();

    // ストップ系
    public abstract int Stop(int instanceId, int fadeTime);
    /// <summary>
    /// The stop family widens in scope, from one instance to a label, a category, a master and
    /// finally everything. Each member takes a fadeTime.
    /// </summary>
    public abstract int StopLabel(int labelId, int fadeTime);
    public abstract int StopLabelWithName(string labelName, int fadeTime);
    public abstract int StopCategory(int categoryId, int fadeTime);
    public abstract int StopCategoryWithName(string categoryName, int fadeTime);
    public abstract int StopMaster(int masterId, int fadeTime);
    public abstract int StopMasterWithName(string masterName, int fadeTime);
    /// <summary>
    /// Takes only fadeTime, since it targets all playback rather than a chosen id or name.
    /// </summary>
    public abstract int StopAll(int fadeTime);

    // ポーズ系
    public abstract int OnPause(int instanceId, int fadeTime);
    /// <summary>
    /// The pause family mirrors the stop family scope by scope. Each OnPause member has an OffPause
    /// counterpart with the same arguments.
    /// </summary>
    public abstract int OnPauseLabel(int labelId, int fadeTime);
    public abstract int OnPauseLabelWithName(string labelName, int fadeTime);
    public abstract int OnPauseCategory(int categoryId, int fadeTime);
    public abstract int OnPauseCategoryWithName(string categoryName, int fadeTime);
    public abstract int OnPauseMaster(int masterId, int fadeTime);
    public abstract int OnPauseMasterWithName(string masterName, int fadeTime);   
    public abstract int OnPauseAll(int fadeTime);
    /// <summary>
    /// OffPause members also take fadeTime, matching their OnPause counterparts one for one.
    /// </summary>
    public abstract int OffPause(int instanceId, int fadeTime);
    public abstract int OffPauseLabel(int labelId, int fadeTime);
    public abstract int OffPauseLabelWithName(string labelName, int fadeTime);
    public abstract int OffPauseCategory(int categoryId, int fadeTime);
    public abstract int OffPauseCategoryWithName(string categoryName, int fadeTime);
    public abstract int OffPauseMaster(int masterId, int fadeTime);
    public abstract int OffPauseMasterWithName(string masterName, int fadeTime);
    public abstract int OffPauseAll(int fadeTime);

    // インスタンスステータス取得
    // 戻り値 : 偽：再生中でない／真：再生中(ダッキング中、ポーズ中も含む)
    public abstract bool IsPlaying(
        int instanceId   // インスタンスid
        );
    // 戻り値 :
    //  0：インスタンス無し(再生終了or存在しない）
    //  1：ビューティサウンド制作ソフトで設定されたリリースモードに沿ったフェードアウト状態
    //  2：再生中
    //  9：ポーズ中
    public abstract int GetInstanceStatus(
        int instanceId   // インスタンスid
        );


    //-----------------------
    // ボリューム操作
    //-----------------------
    // 戻り値 : 0：正常変更／-1：エラー（ソフトで設定された最大値/最小値の外）
    public abstract int SetInstanceVolume(
    int instanceId,				// インスタンスid
    int volume,						// 変更ボリューム　※デシベル値 -120.00dB～0.00dB＆-2415.00dB：無限
    int moveTime
    );			// ボリュームを変更する時間

    // ラベル単位で変更
    // ソフトで付けたラベルが対象
    public abstract int SetLabelVolume(
        int labelId,
        int volume,
        int moveTime
        );	// 変更ボリューム　※デシベル値 -120.00dB～0.00dB＆-2415.00dB：無限

    /// <summary>
    /// Name-keyed form of SetLabelVolume, with the same volume range and moveTime.
    /// </summary>
    public abstract int SetLabelVolumeWithName(
        string labelName,
        int volume,
        int moveTime
        );	// 変更ボリューム　※デシベル値 -120.00dB～0.00dB＆-2415.00dB：無限

    /// <summary>
    /// Returns the label's volume itself as the int result, not the 0-or-negative code that
    /// SetInstanceVolume documents.
    /// </summary>
    public abstract int GetLabelVolume(
        int labelId   // ラベルid
        );   // ラベルのボリューム

    /// <summary>
    /// Name-keyed form of GetLabelVolume.
    /// </summary>
    public abstract int GetLabelVolumeWithName(
        string labelName   // ラベル名
        );   // ラベルのボリューム

    // カテゴリ単位で変更
    // ソフトで付けたカテゴリが対象
    public abstract int SetCategoryVolume(
        int categoryId,
        int volume,
        int moveTime
        );   // 変更ボリューム　※デシベル値 -120.00dB～0.00dB＆-2415.00dB：無限

    /// <summary>
    /// Name-keyed form of SetCategoryVolume.
    /// </summary>
    public abstract int SetCategoryVolumeWithName(
        string categoryName,
        int volume,
        int moveTime
        );   // 変更ボリューム　※デシベル値 -120.00dB～0.00dB＆-2415.00dB：無限
    /// <summary>
    /// Reads the category volume as the int result, mirroring GetLabelVolume one level up.
    /// </summary>
    public abstract int GetCategoryVolume(
        int categoryId   // カテゴリid
        );   // カテゴリのボリューム

    /// <summary>
    /// Name-keyed form of GetCategoryVolume.
    /// </summary>
    public abstract int GetCategoryVolumeWithName(
        string categoryName   // カテゴリの名前
        );   // カテゴリのボリューム

    // マスター単位で変更
    // ソフトで付けたマスターが対象
    public abstract int SetMasterVolume(
        int masterId,
        int volume,
        int moveTime
    );   // 変更ボリューム　※デシベル値 -120.00dB～0.00dB＆-2415.00dB：無限

    /// <summary>
    /// Name-keyed form of SetMasterVolume, the widest of the three volume scopes here.
    /// </summary>
    public abstract int SetMasterVolumeWithName(
    string masterName,
    int volume,
    int moveTime
    );   // 変更ボリューム　※デシベル値 -120.00dB～0.00dB＆-2415.00dB：無限

    /// <summary>
    /// Reads the master volume as the int result, like the label and category getters.
    /// </summary>
    public abstract int GetMasterVolume(
        int masterId   // マスターid
    );   // マスターのボリューム

    /// <summary>
    /// Name-keyed form of GetMasterVolume.
    /// </summary>
    public abstract int GetMasterVolumeWithName(
        string masterName   // マスター名
        );   // マスターのボリューム

    //-----------------------
    // パン操作
    //-----------------------
    public abstract int SetInstancePan(
        int instanceId,    // インスタンスid
        int pan,    // パンを変更する値   ※-1000～1000 (0：変更無し)
        int moveTime    // パンを変更する時間
        );

    /// <summary>
    /// Counterpart of SetInstancePan, with the result in the same -1000 to 1000 range. Pan has only
    /// an instance-level setter and getter, with no label, category or master form.
    /// </summary>
    public abstract int GetInstancePan(
        int instanceId    // インスタンスid                    
        );// パンの値  ※-1000～1000 (0：変更無し)

    //-----------------------
    // ピッチ操作
    //-----------------------
    public abstract int SetInstancePitch(
        int instanceId,    // インスタンスid
        int pitch,    // ピッチを変更する値　※0～3000 パーセント表記で設定する。標準/通常値は1000
        int moveTime    // ピッチを変更する時間
    );

    /// <summary>
    /// Counterpart of SetInstancePitch. Because 1000 is the standard value, 500 lies below normal
    /// and 1500 above it, within the 0 to 3000 range.
    /// </summary>
    public abstract int GetInstancePitch(
        int instanceId    // インスタンスid                    
        );// ピッチの値 ※0～3000 パーセント表記で設定する。標準/通常値は1000

    //-----------------------
    // ユーティリティ系
    //-----------------------
    // ラベル数取得
    public abstract int GetLabelNum();
    // 表示名(id)取得
    public abstract string GetLabelName(int labelId);
    // カテゴリ数取得　
    public abstract int GetCategoryNum();
    // 表示名(id)取得　
    public abstract string GetCategoryName(int categoryId);
    // マスター数取得　
    public abstract int GetMasterNum();
    // 表示名(id)取得　
    public abstract string GetMasterName(int masterId);
    // ステージ数取得　
    public abstract int GetStageNum();

    /// <summary>
    /// Both memory queries take no argument and return a size as int, so a subclass must keep the
    /// reported value within int range.
    /// </summary>
    public abstract int GetCacheMemSize();
    public abstract int GetNormalMemSize();

    // ラベルファイルの有無
    public abstract bool IsExistLabelFile(int labelId);
    /// <summary>
    /// Name-keyed form of IsExistLabelFile, returning bool like IsLoadedLabelWithName.
    /// </summary>
    public abstract bool IsExistLabelFileWithName(string labelName);

    // ZalleTixのサウンド以外が再生しているか
    // true:鳴っている フォアを再生できない
    public abstract bool IsOtherAudioPlaying();
}
