// Stand-in for the publishing platform's SDK, which is not here: it prints that the more-games
// page was asked for.
using UnityEngine;

public class PlatformSetting : MonoSingletonBase<PlatformSetting>
{
    public void MoreGame()
    {
        Debug.Log("platform: more games page");
    }
}
