/*
 * Animates a sprite sheet by shifting the material's texture offset to one of Columns × Rows
 * tiles, stepping at FramesPerSecond while PlayeOnAwake is set. Initialization is lazy, so
 * SetFrame works even before Start.
 */
using UnityEngine;

public class AnimatedTexture : MonoBehaviour {
  // Animation Mode Settings
  public bool PlayeOnAwake = true;
  public int Columns = 1;
  public int Rows = 1;
  public int StartFrame = 0;
  public float FramesPerSecond = 10f;

  protected float TimeSinceSpawn = 0;
  protected int FrameIndex = 0;
  protected float TileOffsetX = 1;
  protected float TileOffsetY = 1;
  protected Material AnimatedMaterial;

  public bool DontRandomize = false;

  bool Initialized = false;

  protected void Start() {
    Initialize();
  }

  public void SetFrame (int setFrame) {
    if (!Initialized) {
      Initialize();
    }
    _SetFrameInternal(setFrame);
  }

  void _SetFrameInternal(int setFrame) {
    int X = setFrame % Columns;
    int Y = (setFrame - X) / Columns;
    // For Columns 4 and Rows 2, frame 5 gives X = 1 and Y = 1, so the offset is (0.25, -0.5); rows
    // advance with a negative vertical offset.
    AnimatedMaterial.mainTextureOffset = new Vector2 (X * TileOffsetX, -(Y * TileOffsetY));
  }

  public void ForceReinit() {
    Initialized = false;
    Initialize();
  }

  void Initialize() {
    if (Initialized) {
      return;
    }

    Renderer MaterialRenderer = GetComponent<Renderer>();
    AnimatedMaterial = MaterialRenderer.material;
    TileOffsetX = 1f / Columns;
    TileOffsetY = 1f / Rows;

    if (!DontRandomize) {
      // Adds a random start time within one full cycle of the sheet, so copies of the same effect
      // don't animate in step.
      TimeSinceSpawn += Random.value * ((float)Columns * (float)Rows) / FramesPerSecond;
    } else {
      TimeSinceSpawn = 0;
    }

    _SetFrameInternal(StartFrame);
    Initialized = true;
  }

  protected void Update() {
    if (!PlayeOnAwake) {
      return;
    }

    // Use Texture Offset to Animate Frames
    TimeSinceSpawn += Time.deltaTime;
    // The frame count wraps over the whole sheet of Columns * Rows frames.
    FrameIndex = (int)((TimeSinceSpawn * FramesPerSecond) % (Columns * Rows));
    SetFrame(FrameIndex);

  }
}
