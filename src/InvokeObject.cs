/*
 * Calls a named method on a MonoBehaviour through Invoke with no delay, doing nothing when the
 * target or the method name is missing.
 */
using UnityEngine;

[System.Serializable]
public struct InvokeObject {
    public MonoBehaviour target;
    public string methodName;
    public void Invoke() {
        if (target && !string.IsNullOrEmpty(methodName)) {
            target.Invoke(methodName, 0f);
        }
    }
}
