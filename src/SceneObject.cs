/*
 * Marks objects that move under the current scene root in Start, so SceneManager's call to
 * DestroyAll removes them, including inactive ones, on a scene change.
 */
using UnityEngine;

public class SceneObject : MonoBehaviour
{
    public static void DestroyAll( GameObject parent )
    {
        SceneObject[] sceneObjects = parent.GetComponentsInChildren<SceneObject>(true);
        foreach( SceneObject i in sceneObjects ) {
            if(i) {
                Destroy(i.gameObject);
            }
        }
    }

    public virtual void Start()
    {
        GameObject currentScene = SceneManager.sceneObject;
        if( currentScene ) {
            this.transform.parent = currentScene.transform;
        }
    }
}
