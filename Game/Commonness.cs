/*
 * Stores a single inspector-set float, CommonnessFactor, with a default of 1.0.
 */
using UnityEngine;

public class Commonness : MonoBehaviour
{
    public float CommonnessFactor = 1.0f;
}
