/*
 * Destroys its object at start with probability ChanceToRemove, so 0.5 removes it half the time.
 */
using UnityEngine;

public class RandomlyRemove : MonoBehaviour
{
    public float ChanceToRemove = 0.5f;

    void Start()
    {
        if (Random.value < this.ChanceToRemove)
        {
            Destroy(this.gameObject);
        }
    }
}
