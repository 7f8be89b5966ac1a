using System;
using UnityEngine;

/// <summary>
/// Drives a dropped item until collected: grows its last child from zero to full size, spins it,
/// lifts it 1.2 above its start, and under some mutators, or when it is not grabbable, drifts it to
/// the player.
/// </summary>
public class VisiblePickup : MonoBehaviour
{
    GameObject DropData;
    Grabbable grabbable;
    Rigidbody rb;

    float scale;
    public bool GrabbalePickup = true;
    float rotation;

    Vector3 StartPosition;

    bool IsFood;
    Loadable PickupAmmo;

    void Start()
    {
        UpdateData();
        StartPosition = transform.position;
    }

    void UpdateData()
    {
        // The last child is taken as the visual drop. With no children GetChild throws rather than
        // returning null, so the null check does not cover that case.
        var supposedDropDataTransform = gameObject.transform.GetChild(gameObject.transform.childCount - 1);
        if (supposedDropDataTransform == null)
            return;

        DropData = supposedDropDataTransform.gameObject;
        grabbable = GetComponent<Grabbable>();
        rb = GetComponent<Rigidbody>();
        // Food and ammo are looked up once here, so a child added later is not seen unless
        // UpdateData runs again.
        IsFood = GetComponentInChildren<Food>() != null;
        PickupAmmo = GetComponentInChildren<Loadable>();
    }

    bool DataAvailable
    {
        get
        {
            return DropData != null
            && grabbable != null
            && rb != null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (GrabbalePickup)
        {
            if (!DataAvailable)
            {
                UpdateData();
            }

            //If the data's still not available, you can just skip this shast.
            if (!DataAvailable)
                return;
        }

        // While the item is not grabbed, grow, spin and float it;
        // otherwise its scale and rotation are reset
        if (!GrabbalePickup || !grabbable.IsGrabbed)
        {
            // Only drops sitting directly under the map's drop container animate. Something
            // parented elsewhere keeps its current scale and pose.
            if (Singleton<GlobalGameInfo>.Instance.Map == null
            || transform.parent == Singleton<GlobalGameInfo>.Instance.Map.DropContainer.transform)
            {
                // Increment the scale each cycle until the cap is reached.
                // The stored value was divided by the root's x scale last frame, so restore it first.
                scale *= transform.localScale.x;
                scale += Time.deltaTime * 2;
                if (scale > 1.0f)
                {
                    scale = 1.0f;
                }
                // Divides by the root's own x scale so the visual child ends near unit world size.
                // With a root scale of 2, the cap of 1 becomes 0.5. A zero x scale would give
                // infinity.
                scale *= 1 / transform.localScale.x;
                // Likewise, update the rotation each cycle
                if (GrabbalePickup)
                {
                    rotation += Time.deltaTime * 180.0f;
                    Vector3 rot = transform.rotation.eulerAngles;
                    // The lerp weight is the growing scale, so the tilt settles toward -28 degrees
                    // and the spin takes over as the item reaches full size.
                    transform.rotation = Quaternion.Euler(new Vector3(Mathf.LerpAngle(rot.x, -28.0f, scale), Mathf.LerpAngle(rot.y, rotation, scale), Mathf.LerpAngle(rot.z, 0.0f, scale)));
                }

                // Float into the air
                if (Singleton<GlobalGameInfo>.Instance.Map != null && Singleton<GlobalGameInfo>.Instance.Map.GetType() == typeof(MapGenerator))
                {
                    // On a MapGenerator map the height target is an absolute local y of 1.2.
                    // Otherwise it is 1.2 above the world y recorded in Start.
                    transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Lerp(
                transform.localPosition.y, 1.2f, scale), transform.localPosition.z);
                }
                else
                {
                    transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Lerp(
                transform.localPosition.y, StartPosition.y + 1.2f, scale), transform.localPosition.z);
                }
            }
        }
        else
        {
            // Grabbing resets growth, so a released item shrinks to zero and grows again from
            // nothing.
            scale = 0.0f;
            rotation = 0.0f;
        }

        // Update the drop's scale
        DropData.transform.localScale = new Vector3(scale, scale, scale);

        // Non-grabbable power-ups always home in. Grabbable drops home in only under the
        // OldSchooler or ExtraArms mutators.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.OldSchooler
            || Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms
            || !GrabbalePickup)
        {
            // If the item is still dropped, check the player's distance to the item
            if (!GrabbalePickup || (IsFood && !Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.DamageableComponent.IsAtMaxHealth()) // need this to make sure we don't pick up food when we don't want to
                || (PickupAmmo != null && !Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.IsMaxAmmo(PickupAmmo.UsedAmmoType)))
            {
                Vector3 dif = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position - transform.position;
                // Height is ignored, so only horizontal distance decides homing and collection.
                dif.y = 0;
                float dist = dif.magnitude;

                // Speed of movement towards the player
                float speed = GrabbalePickup ? 5 : 2;
                // If you're close to the player, go ahead and add it to your inventory
                if (dist < 0.3f)
                {
                    // Power-ups are matched by the start of the object name. Renaming the prefab
                    // turns off its effect, but the object is still destroyed.
                    if (!GrabbalePickup)
                    {
                        if (gameObject.name.StartsWith("FreeReload"))
                        {
                            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.FreeReloadPowerupEffect.SetActive(true);
                        }
                        else if (gameObject.name.StartsWith("Helmet"))
                        {
                            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ShieldPowerupEffect.SetActive(true);
                        }
                        Destroy(gameObject);
                    }
                    else if (!IsFood)
                    {
                        // Food never reaches this branch. Everything else that is grabbable is
                        // treated as ammo, even when PickupAmmo is null.
                        Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.MoveToInventory(PickupAmmo, false);

                        // Play the pickup sound on the right hand
                        if (Singleton<GlobalGameInfo>.Instance.RightController != null)
                        {
                            Grabber rGrabber = Singleton<GlobalGameInfo>.Instance.RightController
                                                    .GetComponentInChildren<Grabber>();

                            if (rGrabber != null)
                            {
                                rGrabber.PlayPickupSound();
                            }
                        }

                        // If the item is in the hand, call its release event - just in case we're picking up disconnected ammo
                        Grabbable attachGrabbable = gameObject.GetComponentInChildren<Grabbable>();
                        if (attachGrabbable != null && attachGrabbable.Release != null)
                        {
                            attachGrabbable.Release();
                        }

                        Destroy(gameObject);
                    }
                    else
                    {
                        // gross
                        transform.position = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.MouthTransform.position;
                    }
                }
                else if (dist < speed) // If you're close to the player, start moving towards them
                {
                    // Speed rises as the item nears: with speed 5 at dist 4 it moves 5 units/s,
                    // and at dist 1 it moves 20 units/s. It is always positive inside the dist <
                    // speed range.
                    float adjustedSpeed = (speed * speed) - (speed * dist);
                    transform.position = Vector3.MoveTowards(transform.position, transform.position + dif, Time.deltaTime * adjustedSpeed);
                }
            }
        }

        // Floaty momentum effect
        if (GrabbalePickup)
        {
            // Without a Rigidbody this component removes itself rather than erroring every frame.
            if (rb == null)
            {
                Destroy(this);
                return;
            }
            // Drag follows the growth, so a fully grown drop (15) hangs in the air and one just
            // released falls freely.
            rb.drag = scale * 15;
            rb.angularDrag = (scale * 15) + 0.05f;
        }
    }
}
