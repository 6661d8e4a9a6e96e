// Stand-in for SPShareUtility, the device's share sheet (not rebuilt): what would be shared is printed.
using System;
using UnityEngine;

public static class SPShareUtility
{
    public static void TwitterShare(string text, Texture2D texture) { Print("twitter", text, texture); }

    public static void FacebookShare(string text, Texture2D texture) { Print("facebook", text, texture); }

    public static void ShareMedia(string caption, string text, Texture2D texture) { Print("native", text, texture); }

    static void Print(string where, string text, Texture2D texture)
    {
        Console.WriteLine("[share " + where + "] " + text + " (" + texture.width + "x" + texture.height + ")");
    }
}
