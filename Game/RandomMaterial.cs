/*
 * At start, picks one material at random and applies it to every renderer on this object and its
 * children, unless a roll below ChanceToNotChange keeps the originals; a chance of 0.25 keeps them
 * a quarter of the time.
 */
using UnityEngine;

public class RandomMaterial : MonoBehaviour
{
    public Material[] materials;
    public float ChanceToNotChange;
    public string MaterialToReplace = null;

    // Use this for initialization
    void Start()
    {
        if (Random.value < ChanceToNotChange)
        {
            return;
        }

        Renderer[] rend = this.GetComponentsInChildren<Renderer>();

        if (this.materials == null || this.materials.Length == 0)
        {
            return;
        }

        // choose your material

        Material NewMaterial = materials[Random.Range(0, this.materials.Length)];

        foreach (Renderer r in rend)
        {
            if (r == null)
            {
                // A null entry ends the whole loop, leaving any later renderers unchanged.
                return;
            }

            // With a name set, only slots whose material name starts with it are swapped, which
            // also matches instanced copies whose names gain a suffix. The array is assigned back
            // because editing the returned copy alone doesn't change the renderer. Without a name,
            // only the main material is replaced.
            if (this.MaterialToReplace != null && this.MaterialToReplace != "")
            {
                Material[] currentMats = r.materials;

                for (int i = 0; i < currentMats.Length; ++i)
                {
                    if (currentMats[i].name.StartsWith(this.MaterialToReplace))
                    {
                        currentMats[i] = NewMaterial;
                    }
                }

                r.materials = currentMats;
            }
            else
            {
                r.material = NewMaterial;
            }
        }
    }
}
