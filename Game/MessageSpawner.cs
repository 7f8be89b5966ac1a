/*
 * On Start, this spawns MessagePrefab, puts Message into its first ASCIIText, and parents it to
 * the VR camera eye at zero local offset and rotation, so it follows the view.
 */
using UnityEngine;

public class MessageSpawner : MonoBehaviour
{
    public string Message;
    public GameObject MessagePrefab;
    // Start is called before the first frame update
    void Start()
    {
        GameObject Spawned = Instantiate(MessagePrefab);
        Spawned.GetComponentInChildren<ASCIIText>().DisplayText = Message;
        Spawned.transform.parent = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform;
        Spawned.transform.localPosition = Vector3.zero;
        Spawned.transform.localEulerAngles = Vector3.zero;
    }
}
