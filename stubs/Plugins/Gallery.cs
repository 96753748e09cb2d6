// Stand-in for the device's photo gallery plug-in. The pick hands back the file that
// PUZZLE_GALLERY_IMAGE names as the device would (the success code, the bytes in base64 and the
// path), or the cancel code when the setting is unset or the file is missing.
using System;
using System.IO;
using UnityEngine;

public static class DeviceGallery
{
    public static void PickImage(Action<string, string, string> picked)
    {
        var path = Environment.GetEnvironmentVariable("PUZZLE_GALLERY_IMAGE");
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            Debug.Log("Gallery: nothing picked");
            picked(((int)AdroidActivityResultCodes.RESULT_CANCELED).ToString(), string.Empty, string.Empty);
            return;
        }
        Debug.Log("Gallery: picked " + path);
        picked(((int)AdroidActivityResultCodes.RESULT_OK).ToString(), Convert.ToBase64String(File.ReadAllBytes(path)), path);
    }
}
