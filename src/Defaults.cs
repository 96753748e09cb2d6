/*
 * Holds error and no-connection textures in a static holder created on first access and filled
 * from the inspector fields when Start runs. IsADefault tells by reference whether a texture is
 * one of the two.
 */
using Assets.scripts.Kernel.Common;
using UnityEngine;

public class Defaults : JigsawBehaviour
{
    public class DefaultTextures
    {
        public Texture2D ErrorTexture { get; set; }
        public Texture2D NoConnectionTexture { get; set; }

        public bool IsADefault(Texture2D texture)
        {
            return texture == ErrorTexture || texture == NoConnectionTexture;
        }
    }

    public Texture2D ErrorTexture;
    public Texture2D NoInternetTexture;
    private static DefaultTextures _textures;

    private void Start()
    {
        Textures.ErrorTexture = ErrorTexture;
        Textures.NoConnectionTexture = NoInternetTexture;
    }

    public static DefaultTextures Textures
    {
        get
        {
            return _textures ?? (_textures = new DefaultTextures());
        }
    }
}
