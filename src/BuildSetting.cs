using System;
using UnityEngine;

public enum Language
{
    Chinese = 0,
    English = 1,
}

/// <summary>
/// The build's settings: its language and whether the splash shows the copyright.
/// </summary>
public class BuildSetting : MonoSingletonBase<BuildSetting>
{
    public Language language = Language.Chinese;
    public bool isShowCopyright = true;

    public event Action<bool> IsShowCopyrightEvent;

    // Start runs after the Start of MaskControl, which creates this object and subscribes.
    void Start()
    {
        if (IsShowCopyrightEvent != null)
        {
            IsShowCopyrightEvent(isShowCopyright);
        }
    }
}
