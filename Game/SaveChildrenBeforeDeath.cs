using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves the listed children out from under this object when it is disabled so they outlive it.
/// </summary>
public class SaveChildrenBeforeDeath : MonoBehaviour
{
    public GameObject[] ChildrenToSave;        //  set manually in prefab editor

    public bool EnableColliders;
    public bool MakeParentless;

    //-------------------------------------------------------------------------

    void        OnDisable() //	keep this off OnApplicationQuit()	
    {
        SaveChildren();
    }

    void        SaveChildren()
    {

        if(ChildrenToSave == null) { return; }

        foreach( GameObject go in ChildrenToSave )
        {
            // A null entry is skipped. An inactive parent ends the whole loop, not just that item, and
            // ChildrenToSave is then left as it was.
            if(go == null) { continue; }

            // Activation has to happen while the child is still under its old parent.
            go.SetActive( true );   //  call before async!

            GameObject oldSceneParent = go.transform.parent.gameObject;

            if( !oldSceneParent.activeInHierarchy ) { return; }

            if( MakeParentless )
            {
                go.transform.parent = null;    // detach child from parent.
            }
            else
            {
                go.transform.parent = transform.parent;
            }   


            // move to destination scene:
            // must happen after SetParent(), since the game object has to have a parent in the scene it was previously in.
            // If go.transform.parent moved instead another scene, this might cause trouble:
            if( go.transform.parent == null )
                SceneManager.MoveGameObjectToScene( go, oldSceneParent.scene );

            //	relatively expensive, but it's done on scene change or suicide, so it's OK
            if( EnableColliders )
            {
                var cs = go.GetComponentsInChildren<Collider>(true);
                foreach( Collider c in cs )
                {
                    c.enabled = true;
                }
                if( go.GetComponent<Rigidbody>() == null )
                {
                    go.AddComponent<Rigidbody>();
                }
            }
        }

        // Cleared so a second disable does not try to move the same children again.
        ChildrenToSave = null;
    }
}
