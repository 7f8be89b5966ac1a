/*
 * Spawns at most one randomly chosen prop as a child during Awake, with position, rotation and
 * scale drawn from per-axis ranges. With AllowNoProp, every prop whose chance meets a single roll
 * becomes a candidate, so nothing may spawn. Otherwise the chances act as relative weights. Start
 * then destroys the whole object, spawned prop included, when it stands in front of the elevator
 * and that is not allowed.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomProp : MonoBehaviour
{
    [System.Serializable]
    public class Prop
    {
        public GameObject PropToSpawn;
        /// <summary>
        /// An absolute probability from 0 to 1 in AllowNoProp mode; otherwise a relative weight.
        /// </summary>
        public float ChanceToSpawn = 1.0f;
    }

    public bool AllowInFrontOfElevator = true;
    public bool AllowNoProp;

    public Vector3 LocalPosMin = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 LocalPosMax = new Vector3(0.0f, 0.0f, 0.0f);

    public Vector3 LocalRotMin = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 LocalRotMax = new Vector3(0.0f, 0.0f, 0.0f);

    public Vector3 LocalScaleMin = new Vector3(1.0f, 1.0f, 1.0f);
    public Vector3 LocalScaleMax = new Vector3(1.0f, 1.0f, 1.0f);

    public Prop[] Props;

    public float LocalRotationRoundToNearest;

    void Awake()
    {
        if (this.Props == null)
        {
            Debug.Log("No props to spawn ...");
            return;
        }

        if (this.AllowNoProp)
        {
            // One roll is shared by all props: with chances 0.2 and 0.6, a roll of 0.4 makes only
            // the second a candidate, a roll of 0.1 makes both candidates with one picked
            // uniformly, and a roll above 0.6 spawns nothing.
            float DesiredValue = Random.value;

            List<GameObject> ValidProps = new List<GameObject>();

            foreach (Prop CurrentProp in this.Props)
            {
                if (DesiredValue <= CurrentProp.ChanceToSpawn)
                {
                    ValidProps.Add(CurrentProp.PropToSpawn);
                }
            }

            if (ValidProps.Count > 0)
            {
                this.SpawnIn(ValidProps[Random.Range(0, ValidProps.Count)]);
                return;
            }
        }
        else
        {
            float TotalChance = 0.0f;
            foreach (Prop CurrentProp in this.Props)
            {
                TotalChance += CurrentProp.ChanceToSpawn;
            }

            if (TotalChance <= 0.0f)
            {
                Debug.Log("No chance to spawn any props ...");
                return;
            }

            // Weighted pick: weights 1 and 3 give a total of 4, and a roll of 0.5 scales to 2,
            // which passes the running sum 1 but falls below 4, so the second prop spawns.
            float DesiredValue = Random.value * TotalChance;

            {
                float TotalChanceProcessed = 0.0f;
                foreach (Prop CurrentProp in this.Props)
                {
                    TotalChanceProcessed += CurrentProp.ChanceToSpawn;
                    if (DesiredValue < TotalChanceProcessed)
                    {
                        this.SpawnIn(CurrentProp.PropToSpawn);
                        return;
                    }
                }
            }
        }
    }

    void Start()
    {
        // Runs in Start, after Awake has spawned the prop, so destroying this object also removes
        // the child prop.
        if (!AllowInFrontOfElevator && Singleton<GlobalGameInfo>.Instance.Map.IsInFrontOfElevator(transform.position))
        {
            Destroy(this.gameObject);
        }
    }

    void SpawnIn(GameObject prefab)
    {
        // A prop entry without a prefab spawns nothing.
        if (prefab == null)
        {
            return;
        }

        GameObject ObjectSpawned = Instantiate(prefab);
        ObjectSpawned.transform.parent = this.transform;
        // Each axis is drawn independently, and equal minimum and maximum give a fixed value, so
        // the defaults leave the prop at the local origin, unrotated, at scale 1.
        ObjectSpawned.transform.localPosition = new Vector3(Random.Range(this.LocalPosMin.x, this.LocalPosMax.x),
                                                            Random.Range(this.LocalPosMin.y, this.LocalPosMax.y),
                                                            Random.Range(this.LocalPosMin.z, this.LocalPosMax.z));
        ObjectSpawned.transform.localEulerAngles = new Vector3(Random.Range(this.LocalRotMin.x, this.LocalRotMax.x),
                                                                Random.Range(this.LocalRotMin.y, this.LocalRotMax.y),
                                                                Random.Range(this.LocalRotMin.z, this.LocalRotMax.z));
        ObjectSpawned.transform.localScale = new Vector3(Random.Range(this.LocalScaleMin.x, this.LocalScaleMax.x),
                                                                Random.Range(this.LocalScaleMin.y, this.LocalScaleMax.y),
                                                                Random.Range(this.LocalScaleMin.z, this.LocalScaleMax.z));
        // Zero disables rounding; with a step of 15, an angle of 37 becomes round(2.47) * 15 = 30.
        if (this.LocalRotationRoundToNearest != 0)
        {
            // Angles are read back from the transform, so they are in the engine's 0 to 360 form
            // rather than the raw values drawn from the ranges.
            Vector3 EulerToAdjust = ObjectSpawned.transform.localEulerAngles;

            EulerToAdjust.x = Mathf.Round(EulerToAdjust.x / this.LocalRotationRoundToNearest) * this.LocalRotationRoundToNearest;
            EulerToAdjust.y = Mathf.Round(EulerToAdjust.y / this.LocalRotationRoundToNearest) * this.LocalRotationRoundToNearest;
            EulerToAdjust.z = Mathf.Round(EulerToAdjust.z / this.LocalRotationRoundToNearest) * this.LocalRotationRoundToNearest;

            ObjectSpawned.transform.localEulerAngles = EulerToAdjust;
        }
    }
}
