/*
 * Draws an outline around a TextMesh by placing eight copies of it, in the outline colour, around
 * it, one in each straight and diagonal direction. Start builds the copies from the main text's
 * settings; LateUpdate copies the text, font size and alpha every frame, after other scripts may
 * have changed the main text.
 */
using UnityEngine;

public class TextOutline : MonoBehaviour
{
    /// <summary>
    /// Distance of each copy from the main text in local units; it also scales the small z offset.
    /// </summary>
    public float pixelSize = 0.04f;
    public Color outlineColor = Color.black;

    TextMesh textMesh;
    MeshRenderer meshRenderer;
    TextMesh[] outlines = new TextMesh[8];

    void Start()
    {
        textMesh = GetComponent<TextMesh>();
        meshRenderer = GetComponent<MeshRenderer>();
        
        for (var i = 0; i < 8; i++)
        {
            // Settings other than text, font size and colour are copied only here, so later
            // changes to font, alignment or style are not mirrored.
            GameObject child = new GameObject("outline", typeof(TextMesh));
            TextMesh childTextMesh = child.GetComponent<TextMesh>();
            childTextMesh.transform.parent = transform;
            childTextMesh.transform.localScale = new Vector3(1, 1, 1);
            childTextMesh.color = outlineColor;
            childTextMesh.text = textMesh.text;
            childTextMesh.alignment = textMesh.alignment;
            childTextMesh.anchor = textMesh.anchor;
            childTextMesh.characterSize = textMesh.characterSize;
            childTextMesh.font = textMesh.font;
            childTextMesh.fontSize = textMesh.fontSize;
            childTextMesh.fontStyle = textMesh.fontStyle;
            childTextMesh.richText = textMesh.richText;
            childTextMesh.tabSize = textMesh.tabSize;
            childTextMesh.lineSpacing = textMesh.lineSpacing;
            childTextMesh.offsetZ = textMesh.offsetZ;
            MeshRenderer childMeshRenderer = childTextMesh.GetComponent<MeshRenderer>();
            childMeshRenderer.material = meshRenderer.sharedMaterial;
            childMeshRenderer.castShadows = false;
            childMeshRenderer.receiveShadows = false;
            // With pixelSize 0.04, copy 1 lands at (0.04, 0.04, 0.004).
            childTextMesh.transform.localPosition = GetOffset(i) * pixelSize;
            outlines[i] = childTextMesh;
        }
    }

    void LateUpdate()
    {
        
        // The outline fades with the main text because its alpha is taken from it each frame,
        // while outlineColor's RGB can still change at runtime.
        outlineColor.a = textMesh.color.a;
        foreach (var outline in outlines)
        {
            outline.text = textMesh.text;
            outline.fontSize = textMesh.fontSize;
            outline.color = outlineColor;
        }
    }

    /// <summary>
    /// Index 0 points up and the rest go clockwise around the text; every offset carries the same
    /// 0.1 z step.
    /// </summary>
    Vector3 GetOffset(int i)
    {
        switch (i % 8)
        {
        case 0: return new Vector3(0, 1, 0.1f);
        case 1: return new Vector3(1, 1, 0.1f);
        case 2: return new Vector3(1, 0, 0.1f);
        case 3: return new Vector3(1, -1, 0.1f);
        case 4: return new Vector3(0, -1, 0.1f);
        case 5: return new Vector3(-1, -1, 0.1f);
        case 6: return new Vector3(-1, 0, 0.1f);
        case 7: return new Vector3(-1, 1, 0.1f);
        }
        return Vector3.zero;
    }
}
