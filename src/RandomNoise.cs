/*
 * Blends four textures, and their normal and occlusion maps where given, into new textures using
 * one noise mask, and puts them on a material. Run first fills empty c and d slots from a and b.
 * It then makes or takes the mask, picks the material, and lets Mix4 merge the pairs. Update calls
 * Run once each time generate is set. All source textures and the mask must be readable, since
 * pixels are read with GetPixel.
 */
using UnityEngine;

public class RandomNoise : ModTool.Interface.ModBehaviour {

    [Header("Material")]
    [SerializeField]
    bool useCustomMaterial;
    [SerializeField]
    Material mat;
    [SerializeField]
    Color contrast;
    [SerializeField]
    bool useCustomNoise;
    [SerializeField]
    Texture2D noise;

    [Header("Textures")]
    [SerializeField]
    Texture2D a;

    [SerializeField]
    Texture2D b;

    [SerializeField]
    Texture2D c;

    [SerializeField]
    Texture2D d;

    [SerializeField]
    Texture2D aNormal;

    [SerializeField]
    Texture2D bNormal;

    [SerializeField]
    Texture2D cNormal;

    [SerializeField]
    Texture2D dNormal;

    [SerializeField]
    Texture2D aOcclusion;

    [SerializeField]
    Texture2D bOcclusion;

    [SerializeField]
    Texture2D cOcclusion;

    [SerializeField]
    Texture2D dOcclusion;

    [Header("Generate (only during runtime)")]
    public bool generate;

    /// <summary>
    /// Last blended main texture. A new one is created on each Run.
    /// </summary>
    Texture2D texture;
    /// <summary>
    /// Last generated mask, sized to texture a.
    /// </summary>
    Texture2D tex;

    [Header("Noise setting")]
    [SerializeField]
    float sizeMultiplier = 1f;
    [SerializeField]
    float strength = 1f;
    [SerializeField]
    Vector2 offset = new Vector2(0, 0);
    [SerializeField]
    bool doThreshold = true;
    [SerializeField]
    float threshold = 0.5f;

    public void Run() {
        // With only a and b set, the second pair reuses them. These assignments stay in the fields
        // for later runs.
        if (c == null) {
            c = a;
        }

        if (d == null) {
            d = b;
        }

        if (cNormal == null) {
            cNormal = aNormal;
        }

        if (dNormal == null) {
            dNormal = bNormal;
        }

        if (cOcclusion == null) {
            cOcclusion = aOcclusion;
        }

        if (dOcclusion == null) {
            dOcclusion = bOcclusion;
        }

        // A custom mask is used as given. Otherwise a fresh Perlin mask is made on every Run.
        if (!useCustomNoise) {
            noise = PerlinNoise();
        }

        // Falls back to the renderer's shared material, so every renderer using it sees the
        // change.
        if (!(mat != null && useCustomMaterial)) {
            mat = GetComponent<MeshRenderer>().sharedMaterial;
        }
        texture = Mix4(a, b, c, d, noise);
        mat.mainTexture = texture;

        // Both a and b maps are needed. c and d were already filled from them above.
        if (aNormal != null && bNormal != null) {
            mat.SetTexture("_BumpMap", Mix4(aNormal, bNormal, cNormal, dNormal, noise));
            // The shader samples its normal map only with this keyword on.
            mat.EnableKeyword("_NORMALMAP");
        }

        if (aOcclusion != null && bOcclusion != null) {
            mat.SetTexture("_OcclusionMap", Mix4(aOcclusion, bOcclusion, cOcclusion, dOcclusion, noise));
        }
    }
    Texture2D PerlinNoise() {
        Color[] pix = new Color[a.width * a.height];
        float y = 0.0F;
        tex = new Texture2D(a.width, a.height);
        while (y < tex.height) {
            for (float x = 0.0F; x < tex.width; x++) {
                // Coordinates span offset to offset + sizeMultiplier across the texture. For
                // example, with width 256, sizeMultiplier 1 and offset 0, x = 128 gives 0.5.
                float xCoord = offset.x + x / tex.width * sizeMultiplier;
                float yCoord = offset.y + y / tex.height * sizeMultiplier;
                float sample = Mathf.PerlinNoise(xCoord, yCoord);
                // Mathf.PerlinNoise can slightly leave the 0 to 1 range.
                sample = Mathf.Clamp(sample, 0, 1);

                if (doThreshold) {
                    // Makes a hard mask. With threshold 0.5, a sample of 0.62 becomes 1 and 0.40
                    // becomes 0.
                    if (sample > threshold) {
                        sample = 1;
                    } else {
                        sample = 0;
                    }
                }

                // The second layer has half the frequency and an offset scaled by 25, so it forms
                // a different pattern.
                float xCoord2 = (offset.x * 25.0f) + x / tex.width * sizeMultiplier * .5f;
                float yCoord2 = (offset.y * 25.0f) + y / tex.height * sizeMultiplier * .5f;
                float sample2 = Mathf.PerlinNoise(xCoord2, yCoord2);
                sample2 = Mathf.Clamp(sample2, 0, 1);

                if (doThreshold) {
                    if (sample2 > threshold) {
                        sample2 = 1;
                    } else {
                        sample2 = 0;
                    }
                }
                // Row-major index, matching the order SetPixels expects. Alpha carries the first
                // layer and RGB the second. strength scales all four channels.
                pix[(int)y * tex.width + (int)x] = new Color(sample2, sample2, sample2, sample) * strength;
            }
            y++;
        }
        tex.SetPixels(pix);
        tex.Apply();
        return tex;
    }
    void Update() {
        if (generate) {
            Run();
            generate = false;
        }
    }

    /// <summary>
    /// Lerps from a to b tinted by contrast, using the mask's alpha. A value of 0 gives a and 1
    /// gives b * contrast.
    /// </summary>
    Texture2D Mix(Texture2D a, Texture2D b, Texture2D factor) {
        Texture2D tex = new Texture2D(a.width, a.height);

        // Integer ratio of widths only, used for both axes. A 512 mask over a 256 texture gives 2,
        // so every second mask pixel is used. A mask narrower than a gives 0, so every pixel reads
        // mask pixel (0,0).
        int factorScale = factor.width / a.width;
        for (int x = 0; x < a.width; x++) {
            for (int y = 0; y < a.height; y++) {
                float value = factor.GetPixel(x * factorScale, y * factorScale).a;

                tex.SetPixel(x, y, Color.Lerp(a.GetPixel(x, y), b.GetPixel(x, y) * contrast, value));
            }
        }
        tex.Apply();
        return tex;
    }

    /// <summary>
    /// Same as Mix, but weighted by the mask's red channel.
    /// </summary>
    Texture2D MixAlt(Texture2D a, Texture2D b, Texture2D factor) {
        Texture2D tex = new Texture2D(a.width, a.height);

        int factorScale = factor.width / a.width;
        for (int x = 0; x < a.width; x++) {
            for (int y = 0; y < a.height; y++) {
                float value = factor.GetPixel(x * factorScale, y * factorScale).r;

                tex.SetPixel(x, y, Color.Lerp(a.GetPixel(x, y), b.GetPixel(x, y) * contrast, value));
            }
        }
        tex.Apply();
        return tex;
    }

    Texture2D Mix4(Texture2D a, Texture2D b, Texture2D c, Texture2D d, Texture2D factor) {
        // a and b blend by the mask's alpha, and c and d by its red. The outer Mix then blends
        // those two results by alpha again, so the c/d result is multiplied by contrast a second
        // time.
        return Mix(Mix(a, b, factor), MixAlt(c, d, factor), factor);
    }
}
