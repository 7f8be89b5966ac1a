/*
 * Draws DisplayText as one mesh of unit quads textured from a 16 by 16 character atlas.
 * CreateDisplayText wraps the text into lines, CreateLetter appends one quad per character and
 * tracks the bounds of their centres, and CreateBackgroundMesh may then add a padded quad behind
 * them. Each rebuild destroys the previous mesh, and every entry point first runs Initialise,
 * which adds any missing MeshFilter or MeshRenderer. A positive UpdateAfterFrames schedules a
 * rebuild that many frames later.
 */
using UnityEngine;
using System.Collections.Generic;

public class ASCIIText : MonoBehaviour {
    [TextArea]
    public string DisplayText = "Example Text";
    public enum TextAlignment {
        AlignLeft,
        AlignCentre,
        AlignRight
    }
    public enum TextAlignmentVertical {
        AlignTop,
        AlignMiddle,
        AlignBottom
    }
    public TextAlignment Alignment;
    public TextAlignmentVertical VerticalAlignment;

    public GameObject ASCIITextObject;

    public int MaxLength = 256;
	public bool CreateBackground;
    public bool NoForcedBreaks;

    Mesh TextMesh;
    MeshFilter TextMeshFilter;
    MeshRenderer TextMeshRenderer;

    /// <summary>
    /// Number of vertices already in TextMesh, four per quad; the next quad's vertices start at
    /// this index.
    /// </summary>
    int RunningTriangleIndex;

    const int textureTileLength = 16;
    const float TileOffset = 1 / 16f;

    bool Initialised;

	Vector2 BottomLeft;
	Vector2 TopRight;

    public int UpdateAfterFrames;

    void Update()
    {
        // Rebuilds only when the count reads 1, so a value of 3 rebuilds on the third Update and
        // then rests at 0.
        if (UpdateAfterFrames > 0)
        {
            if (UpdateAfterFrames == 1)
            {
                UpdateDisplay();
            }
            UpdateAfterFrames--;
        }
    }

	void ResetBackground() {
		// These sentinels lie outside any letter position; CreateBackgroundMesh reads values
		// beyond 900 as meaning no letter was placed.
		BottomLeft.x = BottomLeft.y = 999f;
		TopRight.x = TopRight.y = -999f;
	}

    protected virtual void Start()
    {
        if (!Initialised)
        {
            Initialise();
        }
    }

    void Initialise()
    {
        ClearPreviousText();

        TextMeshFilter = gameObject.GetComponent<MeshFilter>();
        if (TextMeshFilter == null)
            TextMeshFilter = gameObject.AddComponent<MeshFilter>();

        TextMeshRenderer = gameObject.GetComponent<MeshRenderer>();
        if (TextMeshRenderer == null)
            TextMeshRenderer = gameObject.AddComponent<MeshRenderer>();
        
        TextMeshRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        TextMeshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        TextMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
      	TextMeshRenderer.receiveShadows = false;
        TextMeshRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;

        // Set before CreateDisplayText, which would otherwise call Initialise again.
        Initialised = true;

        CreateDisplayText(DisplayText);
    }

    public void UpdateDisplay() {
        if (!Initialised)
        {
            Initialise();
        }

        CreateDisplayText(DisplayText);
    }

    public virtual void CreateDisplayText(string NewText)
    {
        if (!Initialised)
        {
            Initialise();
        }
        DisplayText = NewText.Trim();
        ClearPreviousText();
		ResetBackground();

        TextMesh = new Mesh();
        TextMesh.name = NewText;

        MeshRenderer displayRenderer = ASCIITextObject.GetComponent<MeshRenderer>();
        TextMeshRenderer.material = displayRenderer.sharedMaterial;
    
        NewText = NewText.Replace('\n', ' ');
        // Newlines count as spaces; Split returns at most 512 pieces, and the last one holds any
        // remaining text.
        string[] words = NewText.Split(new char[] { ' ' }, 512);
        List<string> formattedSentence = new List<string>();
        string sentence = "";
        
        // Greedy wrap: a word joins the line while the line length plus the word length stays
        // below MaxLength, without counting the joining space. With MaxLength 10, "hello" then
        // "world" gives 5 + 5 = 10, so "world" starts a new line.
        foreach (string word in words)
        {
            // A lone # closes the line even when it is empty, so "# #" leaves a blank line;
            // NoForcedBreaks makes it an ordinary word.
            if (word.Trim() == "#" && !NoForcedBreaks)
            {
                formattedSentence.Add(sentence);
                sentence = "";
            }
            else if (sentence.Length + word.Length < MaxLength)
            {
                if (sentence.Length > 0)
                {
                    sentence += " ";
                }
                sentence += word;
            }
            else
            {
                formattedSentence.Add(sentence);
                sentence = word;
            }
        }

        if (sentence != "")
        {
            formattedSentence.Add(sentence);
        }

        int line = 0;

        foreach (string sentenceCoded in formattedSentence)
        {
            int linePosition = 0;
            foreach (char letter in sentenceCoded)
            {
                // Alignment needs the column, the line's length, the line index and the line
                // count.
                CreateLetter(letter, linePosition, sentenceCoded.Length, line, formattedSentence.Count);
                ++linePosition;
            }
            ++line;
        }
		CreateBackgroundMesh();
    }

	void CreateBackgroundMesh() {
        // Skipped when no letter was placed, because the bounds then still hold the sentinels.
        if (CreateBackground && Mathf.Abs(BottomLeft.x) < 900 && Mathf.Abs(BottomLeft.y) < 900 &&
            Mathf.Abs(TopRight.x) < 900 && Mathf.Abs(TopRight.y) < 900)
        {
            // Corners sit 1.5 units past the outermost letter centres, which is one unit beyond
            // the letter edges, at z 0.2.
            Vector3[] vertices = new Vector3[4] {
            new Vector3(BottomLeft.x - 1.5f,BottomLeft.y - 1.5f, 0.2f),
            new Vector3(BottomLeft.x - 1.5f,TopRight.y + 1.5f, 0.2f),
            new Vector3(TopRight.x + 1.5f,TopRight.y + 1.5f, 0.2f),
            new Vector3(TopRight.x + 1.5f,BottomLeft.y - 1.5f, 0.2f) };
            OffsetFor('H');
            // All four UVs lie in a tiny patch near the atlas origin, so the quad samples a single
            // spot.
            Vector2[] uv = new Vector2[4] {
                new Vector2(0.001f,0.001f),
                new Vector2(0.001f,0.002f),
                new Vector2(0.002f,0.002f),
                new Vector2(0.002f,0.001f) };
            // These indices are placed before the existing ones below, whereas letters append
            // theirs.
            int[] triangles = new int[6] { 
            RunningTriangleIndex, RunningTriangleIndex + 1, RunningTriangleIndex + 2,
            RunningTriangleIndex + 2, RunningTriangleIndex + 3, RunningTriangleIndex };

            // Mesh arrays are read as copies, so each quad builds larger arrays and assigns them
            // back, setting vertices and UVs before the triangles that index them.
            Vector3[] newVertices = new Vector3[RunningTriangleIndex + vertices.Length];
            if (RunningTriangleIndex > 0)
                TextMesh.vertices.CopyTo(newVertices,0);
            vertices.CopyTo(newVertices, RunningTriangleIndex);
            TextMesh.vertices = newVertices;
            Vector2[] newUV = new Vector2[RunningTriangleIndex + uv.Length];
            if (RunningTriangleIndex > 0)
                TextMesh.uv.CopyTo(newUV, 0);
            uv.CopyTo(newUV, RunningTriangleIndex);
            TextMesh.uv = newUV;
            int[] newTriangles = new int[TextMesh.triangles.Length + triangles.Length];
            System.Array.Copy(triangles, 0, newTriangles, 0, triangles.Length);
            System.Array.Copy(TextMesh.triangles, 0, newTriangles, triangles.Length, TextMesh.triangles.Length);
            TextMesh.triangles = newTriangles;

            TextMeshFilter.mesh = TextMesh;

            RunningTriangleIndex += 4;
        }
    }

    void CreateLetter(char letter, int index, int length, int line, int totalLines) {
        Vector3[] vertices = new Vector3[4];
        Vector2[] uv = new Vector2[4];

        float x = 0;
        float y = 0;

        // Left puts the first character at 0, right puts the last character at 0, and centre
        // spreads the line around 0: length 4 gives -1.5, -0.5, 0.5 and 1.5.
        if (Alignment == TextAlignment.AlignLeft)
            x = index;
        else if (Alignment == TextAlignment.AlignCentre)
            x = index + 0.5f - (length / 2.0f);
        else if (Alignment == TextAlignment.AlignRight)
            x = index + 1 - length;

        if (VerticalAlignment == TextAlignmentVertical.AlignTop)
            y = -line;
        else if (VerticalAlignment == TextAlignmentVertical.AlignBottom)
            y = (totalLines - line - 1);
        else if (VerticalAlignment == TextAlignmentVertical.AlignMiddle)
            y = (totalLines * 0.5f - line - 0.5f);

        vertices[0] = new Vector3(x - 0.5f, y - 0.5f, 0);
        vertices[1] = new Vector3(x - 0.5f, y + 0.5f, 0);
        vertices[2] = new Vector3(x + 0.5f, y + 0.5f, 0);
        vertices[3] = new Vector3(x + 0.5f, y - 0.5f, 0);

        Vector2 characterOffset = OffsetFor(letter);
        // The base UVs cover the top-left atlas tile, inset slightly; the offset moves them to the
        // character's tile.
        uv[0] = new Vector2(0.001f, 0.9385f) + characterOffset;
        uv[1] = new Vector2(0.001f, 0.999f) + characterOffset;
        uv[2] = new Vector2(0.0615f, 0.999f) + characterOffset;
        uv[3] = new Vector2(0.0615f, 0.9385f) + characterOffset;

        int[] triangles = new int[6] { 
            RunningTriangleIndex, RunningTriangleIndex + 1, RunningTriangleIndex + 2,
            RunningTriangleIndex + 2, RunningTriangleIndex + 3, RunningTriangleIndex };

        Vector3[] newVertices = new Vector3[RunningTriangleIndex + vertices.Length];
        if (RunningTriangleIndex > 0)
            TextMesh.vertices.CopyTo(newVertices,0);
        vertices.CopyTo(newVertices, RunningTriangleIndex);
        TextMesh.vertices = newVertices;
        Vector2[] newUV = new Vector2[RunningTriangleIndex + uv.Length];
        if (RunningTriangleIndex > 0)
            TextMesh.uv.CopyTo(newUV,0);
        uv.CopyTo(newUV, RunningTriangleIndex);
        TextMesh.uv = newUV;
        int[] newTriangles = new int[TextMesh.triangles.Length + 6];
        TextMesh.triangles.CopyTo(newTriangles, 0);
        triangles.CopyTo(newTriangles, TextMesh.triangles.Length);
        TextMesh.triangles = newTriangles;

        TextMeshFilter.mesh = TextMesh;

        RunningTriangleIndex += 4;

		// The bounds track letter centres, not quad edges.
		if (x < BottomLeft.x) BottomLeft.x = x;
		if (x > TopRight.x) TopRight.x = x;
		if (y < BottomLeft.y) BottomLeft.y = y;
		if (y > TopRight.y) TopRight.y = y;
    }

    void ClearPreviousText()
    {
        if(TextMesh != null)
        {
            DestroyImmediate(TextMesh);
            TextMeshFilter.mesh = null;
        }
        RunningTriangleIndex = 0;
    }

    /// <summary>
    /// The atlas is filled row by row from the top: 'A' (65) is column 65 % 16 = 1 and row (65 - 1)
    /// / 16 = 4, giving an offset of (1/16, -4/16).
    /// </summary>
    Vector2 OffsetFor(char character)
    {
        return new Vector2(ModifiedX(character) * TileOffset,
            -ModifiedY(character) * TileOffset);
    }

    float ModifiedX(char character)
    {
        return character % textureTileLength;
    }

    float ModifiedY(char character)
    {
        return ((character - ModifiedX(character)) / textureTileLength);
    }
}
