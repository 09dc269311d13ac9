/*
 * On Awake, loads the Common scene additively if no Common object exists, then registers itself as
 * the current scene.
 */
using UnityEngine;

public class SceneRoot : MonoBehaviour
{
    protected virtual void Awake ()
    {
        if( GameObject.Find("Common") == null ) {
            Application.LoadLevelAdditive("Common");
        }

        SceneManager.SetCurrentScene( this.gameObject );
    }
}
