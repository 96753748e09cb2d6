/*
 * Decodes a base64 image string once in the constructor and keeps its path, then builds a fresh
 * Texture2D from the bytes on each Image read, or returns null when no data came.
 */
using System;
using UnityEngine;

public class AndroidImagePickResult : AndroidActivityResult
{
	private readonly byte[] _imageData;
	private readonly string _imagePath;
	public AndroidImagePickResult(string codeString, string imageData, string imagePathInfo) : base("0", codeString)
	{
		if (!string.IsNullOrEmpty(imageData))
		{
			_imageData = Convert.FromBase64String(imageData);
		}
		_imagePath = imagePathInfo;
	}

	public Texture2D Image
	{
		get
		{
			if (_imageData == null)
			{
				return null;
			}
			// The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded image.
			var tex = new Texture2D(1, 1, TextureFormat.DXT5, false);
			tex.LoadImage(_imageData);
			return tex;
		}
	}

	public string ImagePath
	{
		get
		{
			return _imagePath;
		}
	}

	public byte[] ImageData
	{
		get
		{
			return _imageData;
		}
	}
}
