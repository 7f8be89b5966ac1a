/*
 * While a collider stays in this trigger, this looks for Food on the collider or its parents. It
 * eats the food unless the owner is dead, the food is already eaten, or an upside-down requirement
 * fails. Eating heals the owner by the food's nutritional value and spawns its eat effect. The
 * food then either swaps Replacable for ReplaceWith or has its whole object destroyed.
 */
using System;
using UnityEngine;

public class Mouth : MonoBehaviour
{
    public Damageable MouthOwner;
    GameObject EatEffect;


    private void OnTriggerStay(Collider other)
    {
        if(MouthOwner != null && MouthOwner.IsDead())
        {
            return;
        }

        Food food = other.GetComponent<Food>();
        if(food == null)
        {
            food = other.GetComponentInParent<Food>();
        }
        if(food == null)
        {
            return;
        }
        if(food.IsEaten) {
            return;
        }
        // The food's forward axis must point mostly downward, with a dot product against straight
        // down of at least 0.3, which is within about 72.5 degrees.
        if(food.MustBeUpsideDown && Vector3.Dot(other.transform.forward, Vector3.down) < 0.3f)
        {
            return;
        }
        // The food is released from the hand only when its whole object is about to be destroyed,
        // and a replaceable food stays grabbed.
        if(food.ReplaceWith == null || food.Replacable == null)
        {
            Grabbable grabbable = food.GetComponent<Grabbable>();
            if(grabbable != null)
            {
                if(grabbable.Release != null)
                {
                    grabbable.Release();
                }
            }
        }

        food.OnEat();

        // Burgers are counted by the food object's name prefix.
        if(food.name.StartsWith("Burger"))
        {
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddBurgerEaten();
        }

        if(MouthOwner != null)
        {
            MouthOwner.ChangeHealth(food.NutritionalValue);

        if(food.EatEffect != null)
        {
            // Only one eat effect exists at a time, and the previous one is destroyed before the
            // new one is parented at the mouth facing forward.
            if(EatEffect != null)
            {
                Destroy(EatEffect);
            }
            EatEffect = Instantiate(food.EatEffect);
            EatEffect.transform.parent = transform;
            EatEffect.transform.localPosition = new Vector3(0,0,0);
            EatEffect.transform.forward = transform.forward;
        }
        }

        if(food.ReplaceWith != null && food.Replacable != null)
        {
            food.Replacable.SetActive(false);
            food.ReplaceWith.SetActive(true);
            // Only the Food component is removed here, so the swapped object remains but can no
            // longer be eaten.
            Destroy(food);
        }
        else
        {
            Destroy(food.gameObject);
        }
    }

}
