using UnityEngine;

/// <summary>
/// Moves this object's height toward the player's height; MatchFactor 0 keeps the parent's height,
/// and 1 uses the player's height.
/// </summary>
public class MatchYToPlayerHead : MonoBehaviour
{
    public float MatchFactor = 1.0f;
    /// <summary>
    /// Stored but not read by the shown code.
    /// </summary>
    private float StartY;
    // Start is called before the first frame update
    void Start()
    {
        StartY = transform.position.y;
    }

    // Update is called once per frame
   void Update()
    {
        var YMatchValue = Mathf.Lerp(transform.parent.position.y, Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position.y, MatchFactor);
        transform.position = new Vector3(transform.position.x, YMatchValue, transform.position.z);

    }
}
