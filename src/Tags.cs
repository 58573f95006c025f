/// <summary>
/// Tag names the scripts compare against and search by.
/// </summary>
public class Tags
{
    public const string Player = "Player";
    public const string Enemy = "Enemy";
    public const string Pushable = "Pushable";
    public const string EffectSpecialFlare = "EffectSpecialFlare";
}
