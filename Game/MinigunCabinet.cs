/*
 * Keeps both minigun grabbables disabled every frame until the trophy pie is fully complete or the
 * settings force an unlock. It then destroys the glass case, enables both grabbables and removes
 * this component, so the check stops.
 */
using UnityEngine;

public class MinigunCabinet : MonoBehaviour
{
    public GameObject GlassCase;
    public Grabbable MinigunGrabbable;
    public Grabbable MinigunGrabbable2;
    public ProgressPie TrophyProgressPie;
    // Update is called once per frame
    void Update()
    {
        if(TrophyProgressPie.GetFullCompletion() || Singleton<GlobalGameInfo>.Instance.GameSettings.ForceMinigunUnlocked)
        {
            Destroy(GlassCase);
            MinigunGrabbable.Disabled = false;
            MinigunGrabbable2.Disabled = false;
            Destroy(this);
            return;
        }
        MinigunGrabbable.Disabled = true;
        MinigunGrabbable2.Disabled = true;
    }
}
