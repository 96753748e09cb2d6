// Stand-in for the game engine (UnityEngine): textures with real pixels (PNG and JPG through
// StbImageSharp and StbImageWriteSharp), materials, renderers, cameras and canvases. Nothing is
// drawn: a renderer only holds its material, a camera converts between screen and world.
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32,
        RGBA32,
        RGB24,
        DXT1,
        DXT5
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>Pixels are kept as RGBA bytes, rows from the bottom up as the engine counts them.</summary>
    public class Texture2D : Texture
    {
        private byte[] _pixels;

        public Texture2D(int width, int height)
        {
            Allocate(width, height);
        }

        /// <summary>
        /// The format and mipmap arguments are ignored, so pixels are always kept as four bytes
        /// each with no mip levels. The engine stores the texture in the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        private void Allocate(int w, int h)
        {
            width = w;
            height = h;
            _pixels = new byte[w * h * 4];
        }

        /// <summary>Decodes PNG or JPG bytes into this texture; false when they are no image.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            Allocate(image.Width, image.Height);
            var row = width * 4;
            for (var y = 0; y < height; y++)
            {
                Buffer.BlockCopy(image.Data, (height - 1 - y) * row, _pixels, y * row, row);
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WritePng(TopDown(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(TopDown(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
                return stream.ToArray();
            }
        }

        private byte[] TopDown()
        {
            var data = new byte[_pixels.Length];
            var row = width * 4;
            for (var y = 0; y < height; y++)
            {
                Buffer.BlockCopy(_pixels, y * row, data, (height - 1 - y) * row, row);
            }
            return data;
        }

        public Color GetPixel(int x, int y)
        {
            // Coordinates outside the texture either throw or land in another row here. The engine
            // clamps or repeats them according to the texture's wrap mode.
            var i = (y * width + x) * 4;
            return new Color(_pixels[i] / 255f, _pixels[i + 1] / 255f, _pixels[i + 2] / 255f, _pixels[i + 3] / 255f);
        }

        public void SetPixel(int x, int y, Color color)
        {
            var i = (y * width + x) * 4;
            _pixels[i] = ToByte(color.r);
            _pixels[i + 1] = ToByte(color.g);
            _pixels[i + 2] = ToByte(color.b);
            _pixels[i + 3] = ToByte(color.a);
        }

        private static byte ToByte(float value)
        {
            return (byte)Math.Round(Mathf.Clamp01(value) * 255);
        }

        public Color[] GetPixels()
        {
            return GetPixels(0, 0, width, height);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var colors = new Color[blockWidth * blockHeight];
            for (var j = 0; j < blockHeight; j++)
            {
                for (var i = 0; i < blockWidth; i++)
                {
                    colors[j * blockWidth + i] = GetPixel(x + i, y + j);
                }
            }
            return colors;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, width, height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (var j = 0; j < blockHeight; j++)
            {
                for (var i = 0; i < blockWidth; i++)
                {
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
                }
            }
        }

        /// <summary>New size with blank pixels, as the engine's resize leaves them undefined.</summary>
        public bool Resize(int newWidth, int newHeight)
        {
            Allocate(newWidth, newHeight);
            return true;
        }

        /// <summary>
        /// This does nothing here, because pixel writes already land in the same array that reads
        /// and encoding use. In the engine, Apply is needed to upload changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Material()
        {
            color = Color.white;
            mainTextureScale = Vector2.one;
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureScale = source.mainTextureScale;
            mainTextureOffset = source.mainTextureOffset;
        }

        public Color color { get; set; }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; }
        public Vector2 mainTextureOffset { get; set; }
    }

    public class Renderer : Component
    {
        [SerializeField]
        private Material _sharedMaterial;

        private bool _instanced;

        /// <summary>Reading it gives this renderer its own copy, as the engine does.</summary>
        public Material material
        {
            get
            {
                if (!_instanced)
                {
                    _sharedMaterial = _sharedMaterial == null ? new Material() : new Material(_sharedMaterial);
                    _instanced = true;
                }
                return _sharedMaterial;
            }
            set
            {
                _sharedMaterial = value;
                _instanced = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>An orthographic camera: world x,y map linearly onto its viewport on the screen.</summary>
    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        /// <summary>
        /// Setting this to false changes nothing here, since the conversions below always project
        /// orthographically. The engine then uses a perspective projection.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                var cameras = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                // With no enabled camera tagged MainCamera, this falls back to the first enabled
                // camera. The engine's Camera.main gives null in that case.
                return cameras.FirstOrDefault(c => c.tag == "MainCamera") ?? cameras.FirstOrDefault();
            }
        }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
        }

        public float aspect
        {
            get { return pixelRect.width / pixelRect.height; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var pixels = pixelRect;
            var x = ((position.x - pixels.x) / pixels.width * 2 - 1) * orthographicSize * aspect;
            var y = ((position.y - pixels.y) / pixels.height * 2 - 1) * orthographicSize;
            return transform.TransformPoint(new Vector3(x, y, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position);
            var pixels = pixelRect;
            return new Vector3(
                pixels.x + (local.x / (orthographicSize * aspect) + 1) / 2 * pixels.width,
                pixels.y + (local.y / orthographicSize + 1) / 2 * pixels.height,
                local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.rotation * Vector3.forward);
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
    }
}
