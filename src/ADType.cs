/// <summary>
/// Kind of ad requested from ADInterface, beside the ADSpot that says where.
/// </summary>
public enum ADType
{
    CPAD = 0,
    SceneVideoAD = 1,
    RewardVideoAD = 2,
}
