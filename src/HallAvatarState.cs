/*
 * Base for avatar behaviour states in the hall. Each state has a name and gets the avatar's
 * transform and AvatarBase in its OnEnter, Update and OnExit hooks. IsEnd returns false unless
 * overridden, so a state runs until a subclass reports it is finished.
 */
using UnityEngine;

public abstract class HallAvatarState {
    public abstract string GetName();

    /// <summary>
    /// HallAvatarStateを開始する前に通る（音を読み込むタイミングに使われたりする）
    /// </summary>
    public virtual void OnEnter(Transform transform, AvatarBase avatar) { }

    /// <summary>
    /// HallAvatarStateが終わった後に通る
    /// </summary>
    public virtual void OnExit(Transform transform, AvatarBase avatar) { }

    /// <summary>
    /// HallAvatarStateが実行されている間、毎ターンここが叩かれる
    /// </summary>
    public virtual void Update(Transform transform, AvatarBase avatar) { }

    /// <summary>
    /// HallAvatarStateの終了判定
    /// </summary>
    public virtual bool IsEnd() { return false; }
}
