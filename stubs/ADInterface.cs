// Stand-in for the ad network's SDK, which is not here: it shows no ad, prints what was asked for,
// and reports a reward video as watched to the end unless a test has set watched to false.
using System;
using UnityEngine;

public class ADInterface : MonoSingletonBase<ADInterface>
{
    public bool watched = true;

    public void Init()
    {
        Debug.Log("ad: init");
    }

    public void SendADEvent(ADType type, ADSpot spot)
    {
        Debug.Log("ad: " + type + " at " + spot);
    }

    public void SendADVideoEvent(ADType type, ADSpot spot, Action<bool> callback)
    {
        Debug.Log("ad: " + type + " at " + spot + (watched ? ", watched" : ", skipped"));
        callback(watched);
    }
}
