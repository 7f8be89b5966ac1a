/*
 * Marks an object as edible. OnEat only flags it as eaten, and since it is virtual, subclasses can
 * extend it.
 */
using UnityEngine;

public class Food : MonoBehaviour
{
    public int NutritionalValue = 1;

    public GameObject EatEffect;
    public bool MustBeUpsideDown = false;

    public GameObject Replacable;
    public GameObject ReplaceWith;

    bool Eaten;

    public bool IsEaten { get { return Eaten; } }

    public virtual void OnEat()
    {
        Eaten = true;
    }
}
