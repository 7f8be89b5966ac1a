/*
 * Plays Meshes as a looping flipbook, moving the MeshFilter to the next mesh each time more than
 * framelength seconds have built up.
 */
using UnityEngine;

[SelectionBase]
public class MeshAnimator : MonoBehaviour
{
    public Mesh[] Meshes;
    public float framelength = 0.1f;
    private float TimeSinceFrameChange;
    private MeshFilter MainMesh;
    private int FrameCount;
    private int CurrentFrameIndex;

    // Start is called before the first frame update
    void Start()
    {
        MainMesh = GetComponent<MeshFilter>();
        if(MainMesh == null)    {MainMesh = gameObject.AddComponent<MeshFilter>();}
        // A null array counts as zero frames, which stops the animation in Update.
        FrameCount = (Meshes == null) ? 0 : Meshes.Length;

    }

    // Update is called once per frame
    void Update()
    {
        TimeSinceFrameChange += Time.deltaTime;
        if(FrameCount == 0) {return;}
        if(TimeSinceFrameChange > framelength)
        {
            // The remainder is carried over: with framelength 0.1 and 0.13 built up, 0.03 is kept.
            // At most one frame advances per Update.
            TimeSinceFrameChange %= framelength;
            CurrentFrameIndex = (CurrentFrameIndex < FrameCount - 1) ? CurrentFrameIndex + 1 : 0;
            MainMesh.mesh = Meshes[CurrentFrameIndex];
        }
        
    }
}
