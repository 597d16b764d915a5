// Stand-in for UnityEngine.Texture, Texture2D, Sprite, Material and Shader (Unity core module): blank
// placeholders that keep names and sizes; nothing is decoded or drawn.
namespace UnityEngine;

public class Texture : Object
{
    public int width { get; set; }
    public int height { get; set; }
}

public sealed class Texture2D : Texture
{
    public Texture2D(int width, int height)
    {
        this.width = width;
        this.height = height;
    }

    // Reads the size from a PNG or JPEG header and keeps nothing else; false for other data.
    public bool LoadImage(byte[] data)
    {
        if (data == null) return false;
        if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
        {
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
        for (int i = 2; data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
        {
            if (data[i] != 0xFF) { i++; continue; }
            byte marker = data[i + 1];
            if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
            {
                height = (data[i + 5] << 8) | data[i + 6];
                width = (data[i + 7] << 8) | data[i + 8];
                return true;
            }
            i += 2 + ((data[i + 2] << 8) | data[i + 3]);
        }
        // Unity shows a small question-mark texture for data it cannot read.
        width = 8;
        height = 8;
        return false;
    }
}

public sealed class Sprite : Object
{
    private Sprite() { }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };

    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }
    public Vector2 pivot { get; private set; }
}

public class Shader : Object
{
}

public class Material : Object
{
    private readonly System.Collections.Generic.Dictionary<string, Texture> _textures = new System.Collections.Generic.Dictionary<string, Texture>();

    public Material(Shader shader) => this.shader = shader;

    public Material(Material source)
    {
        shader = source.shader;
        color = source.color;
        _name = source._name;
        foreach (var pair in source._textures) _textures[pair.Key] = pair.Value;
    }

    public Shader shader { get; set; }
    public Color color { get; set; } = Color.white;

    public void SetTexture(string name, Texture value) => _textures[name] = value;
}
