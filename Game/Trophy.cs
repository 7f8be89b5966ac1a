/*
 * Either shows a trophy or swaps it for a placeholder. Islocked returns true here and is
 * overridden by subclasses. When it is true, Start spawns MissingTrophyPrefab with this object's
 * transform values and parent, gives it HintText as its description, and destroys this object.
 * Otherwise Start runs StaticTrophy's setup.
 */
using UnityEngine;

public class Trophy : StaticTrophy {
    public GameObject MissingTrophyPrefab;

    [TextArea]
    public string HintText;

    protected override void Start() {
        if (Islocked()) {
            GameObject missingTrophy = Instantiate(MissingTrophyPrefab);
            missingTrophy.transform.position = transform.position;
            missingTrophy.transform.rotation = transform.rotation;
            missingTrophy.transform.parent = transform.parent;
            missingTrophy.transform.localScale = transform.localScale;

            missingTrophy.GetComponent<StaticTrophy>().DescriptionText = HintText;

            // Colliders are turned off at once because Destroy only takes effect at the end of the
            // frame.
            foreach (Collider collider in GetComponentsInChildren<Collider>()) {
                collider.enabled = false;
            }

            Destroy(gameObject);
        } else {
            base.Start();
        }
    }

    public virtual bool Islocked() {
        return true;
    }
}
