// Stand-in for 2D Toolkit (tk2d), the sprite renderer (not rebuilt): it keeps the state the game
// sets (sprite names, colours, texts, the clip playing) and draws nothing.
using System;
using System.Linq;
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dSpriteCollectionData : UnityEngine.Object { }

public class tk2dSpriteCollection : UnityEngine.Object
{
    public tk2dSpriteCollectionData spriteCollection;
}

public class tk2dSprite : MonoBehaviour
{
    tk2dSpriteDefinition current;
    public Color color = new Color(1, 1, 1, 1);

    // Before any SetSprite, the sprite is the one the scene gave it: its object's name.
    public tk2dSpriteDefinition CurrentSprite
    {
        get { return current ?? new tk2dSpriteDefinition { name = gameObject.name }; }
    }

    public tk2dSpriteDefinition GetCurrentSpriteDef() { return CurrentSprite; }

    public void SetSprite(string name) { current = new tk2dSpriteDefinition { name = name }; }

    public void SetSprite(tk2dSpriteCollectionData data, string name) { SetSprite(name); }
}

public class tk2dSpriteAnimationClip
{
    public string name;
    public float length;
}

public class tk2dSpriteAnimation : UnityEngine.Object
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public tk2dSpriteAnimation Library;
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
    tk2dSpriteAnimationClip current;
    float endTime = float.MaxValue;

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        return Library == null ? null : Library.clips.FirstOrDefault(c => c.name == name);
    }

    // Replays the clip last played, else the library's first.
    public void Play() { Play(current ?? Library?.clips.FirstOrDefault()); }

    public void Play(string name) { Play(GetClipByName(name)); }

    public void Play(tk2dSpriteAnimationClip clip)
    {
        current = clip;
        endTime = clip == null ? float.MaxValue : Time.time + clip.length;
    }

    void Update()
    {
        if (Time.time < endTime)
            return;
        endTime = float.MaxValue;
        if (AnimationCompleted != null)
            AnimationCompleted(this, current);
    }
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
}

public class tk2dCamera : MonoBehaviour
{
    public static tk2dCamera Instance;

    void Awake() { Instance = this; }
}
