/*
 * Each frame, finds the entry in Foods closest to the non-dominant controller. One marker, created
 * from the prefab when first needed, is parented to this object and moved onto that food. The
 * marker is destroyed once no food remains.
 */
using UnityEngine;

public class FoodEatIndicator : MonoBehaviour
{
    public Food[] Foods;

    public GameObject EatThisObjectPrefab;

    GameObject EatThisObject = null;

    // Update is called once per frame
    void Update()
    {
        if (Foods == null) { return; }

        // need to get distance from non dominant controller
        Food nearestFood = null;
        float nearestDistance = Mathf.Infinity;

        foreach (Food f in Foods)
        {
            // Skips null entries, including destroyed foods; if every entry is null, the marker is
            // removed.
            if (f == null) { continue; }
            
            float distance = (f.transform.position - GlobalGameInfo.Instance.NonDominantController.transform.position).magnitude;
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearestFood = f;
            }
        }

        if (nearestFood != null)
        {
            if (EatThisObject == null)
            {
                EatThisObject = Instantiate(EatThisObjectPrefab);
            }
            EatThisObject.transform.parent = transform;
            EatThisObject.transform.position = nearestFood.transform.position;
        }
        else
        {
            Destroy(EatThisObject);
        }
    }
}
