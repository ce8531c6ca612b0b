// Stand-in for the device's share sheet plugin: logs what would be shared.
using UnityEngine;

public static class SocialConnector
{
    public static void Share(string text, string url, string imagePath)
    {
        Debug.Log("[share] text: " + text + " | url: " + url + " | image: " + imagePath);
    }
}
