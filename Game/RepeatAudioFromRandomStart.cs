/*
 * Starts the sibling AudioSource at a random point anywhere within its clip's length.
 */
using UnityEngine;

public class RepeatAudioFromRandomStart : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        AudioSource ToRotate = this.GetComponent<AudioSource>();
        ToRotate.time = ToRotate.clip.length * Random.value;
    }

}
