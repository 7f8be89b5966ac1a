/*
 * A lever that deletes save data in two steps: engaging arms it, and a later disengage clears the
 * save and shows the disengage text.
 */
using UnityEngine;

public class SaveDataDeleteLever : Lever
{
    public GameObject TopLevelObject;

    private bool Confirm = false;

    protected void Start()
    {
        // Without save data, the whole lever object is hidden and base.Start is skipped, so no
        // handlers are attached.
        if(!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsSaveDataAvailable)
        {
            TopLevelObject.SetActive(false);
            return;
        }
        base.Start();
        OnEngage += Engage;
        OnDisengage += Disengage;

    }

    private void Engage()
    {
        Confirm = true;
    }

    private void Disengage()
    {
        if(Confirm)
        {
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.ClearSaveData();
            EngageText = DisengageText;
        }
    }
}
