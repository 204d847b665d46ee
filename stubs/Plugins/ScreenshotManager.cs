// Stand-in for the ScreenshotManager plug-in: ScreenshotManager, which saves what the screen shows to the device's
// photo album. Save waits for the end of the frame, takes the screen (blank here: nothing is drawn) as a texture of
// the screen's size, writes it as a PNG into Application.persistentDataPath and sets lastFilePath to that file.
using System.Collections;
using System.IO;
using UnityEngine;

public class ScreenshotManager
{
    public static string lastFilePath = "";

    public static IEnumerator Save(string fileName, string albumName, bool callback)
    {
        yield return new WaitForEndOfFrame();

        Texture2D screen = new Texture2D(Mathf.Max(1, Screen.width), Mathf.Max(1, Screen.height), TextureFormat.RGB24, false);
        screen.ReadPixels(new Rect(0, 0, screen.width, screen.height), 0, 0);
        screen.Apply();

        string name = Path.GetFileName(fileName);
        if (string.IsNullOrEmpty(Path.GetExtension(name)))
        {
            name += ".png";
        }
        string path = Path.Combine(Application.persistentDataPath, name);
        File.WriteAllBytes(path, screen.EncodeToPNG());
        lastFilePath = path;
        Debug.Log("ScreenshotManager: saved " + path + " (album \"" + albumName + "\")");
    }
}
