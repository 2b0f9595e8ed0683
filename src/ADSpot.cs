/// <summary>
/// Names the ad placements passed along with each ad request.
/// </summary>
public enum ADSpot
{
    Revive = 0,
    Main = 1,
    Fail = 2,
    Complete = 3,
    Skin = 4,
    Invincible = 5,
}
