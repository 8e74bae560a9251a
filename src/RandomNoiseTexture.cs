/*
 * Fills a material's main texture with grayscale Perlin noise, where all four channels carry the
 * same value. Update rebuilds the texture on every frame while generate is ticked.
 */
using UnityEngine;

public class RandomNoiseTexture : ModTool.Interface.ModBehaviour {
    [SerializeField]
    bool generate;

    [SerializeField]
    Material mat;

    [SerializeField]
    Vector2 texSize;
    [SerializeField]
    Vector2 sizeFactor;
    [SerializeField]
    Vector2 offset;
    [SerializeField]
    float strength;

    Texture2D texture;

    Texture2D Noise(Vector2 texSize, Vector2 sizeFactor, float strength, Vector2 offset) {
        // Width and height are truncated from the float size, for example 255.9 becomes 255.
        Texture2D tex = new Texture2D((int)texSize.x, (int)texSize.y);
        Color[] cols = new Color[(int)texSize.x * (int)texSize.y];

        for (int x = 0; x < tex.width; x++) {
            for (int y = 0; y < tex.height; y++) {
                // Scale is applied before the offset and then divided by width. With width 256,
                // sizeFactor.x 4 and offset 0, x = 64 samples at 1.
                float noise = Mathf.PerlinNoise((x * sizeFactor.x + offset.x) / tex.width,  (y * sizeFactor.y + offset.y) / tex.width) * strength;
                // A strength above 1 can push values past 1, and a negative one below 0, so the
                // result is clamped.
                if(noise > 1) {
                    noise = 1;
                }else if ( noise < 0) {
                    noise = 0;
                }

                // Row-major index, matching the layout SetPixels expects.
                cols[y * tex.width + x] = new Color(noise, noise, noise, noise);
            }
        }

        tex.SetPixels(cols);
        tex.Apply();
        return tex;
    }

    void Update() {
        if (generate) {
            // No reset of generate, so a new texture is made on every frame while it stays on; the
            // one made the frame before is destroyed.
            if (texture != null) {
                Destroy(texture);
            }
            texture = Noise(texSize, sizeFactor, strength, offset);
            mat.mainTexture = texture;
        }
    }
}
