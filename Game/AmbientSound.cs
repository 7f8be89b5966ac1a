/*
 * Plays an ambient clip at random intervals from a randomly chosen point on a circle, so one
 * source seems to come from varying directions. Start records the object's horizontal distance and
 * height relative to its parent. Each play then moves the object to that radius and height around
 * the parent or, in player sound space, around the player.
 */
using UnityEngine;

public class AmbientSound : MonoBehaviour {
  public float MinRepeatTime = 5.0f;
  public float MaxRepeatTime = 10.0f;

  private float TimeDifference;
  private float Distance;
  private float RelativeHeight;
  private float TimeUntilNextPlay;

  public SoundSpace AmbientSoundSpace = SoundSpace.WorldSoundSpace;

  AudioSource AmbientSoundSource;
  PitchRandomizer PR;

  void Start() {
    Vector2 SelfVector = new Vector2(transform.position.x, transform.position.z);
    Vector2 ParentVector = new Vector2(transform.parent.position.x, transform.parent.position.z);
    Distance = (SelfVector - ParentVector).magnitude;
    RelativeHeight = transform.position.y - transform.parent.position.y;

    TimeDifference = MaxRepeatTime - MinRepeatTime;
    // The first play comes anywhere from 0 to MaxRepeatTime seconds; later gaps use the range
    // between MinRepeatTime and MaxRepeatTime.
    TimeUntilNextPlay = MaxRepeatTime * Random.value;

    AmbientSoundSource = GetComponent<AudioSource>();
    PR = GetComponent<PitchRandomizer>();
  }

  // Update is called once per frame
  void Update() {
    TimeUntilNextPlay -= Time.deltaTime;
    if (TimeUntilNextPlay < 0) {
      Vector2 PosVector = new Vector2(Random.value * 2 - 1, Random.value * 2 - 1);
      PosVector.Normalize();
      if (AmbientSoundSpace == SoundSpace.WorldSoundSpace) {
        transform.position = transform.parent.position + new Vector3(PosVector.x * Distance, RelativeHeight, PosVector.y * Distance);
      } else if (AmbientSoundSpace == SoundSpace.PlayerSoundSpace) {
        transform.position = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position + new Vector3(PosVector.x * Distance, RelativeHeight, PosVector.y * Distance);
      }

      if (PR != null) {
        PR.RandomizePitch();
      }

      AmbientSoundSource.Play();
      // With Min 5 and Max 10, a random value of 0.4 gives 5 + 5 × 0.4 = 7 seconds until the next
      // play.
      TimeUntilNextPlay = MinRepeatTime + TimeDifference * Random.value;
    }
  }
}
