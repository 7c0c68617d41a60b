/// <summary>
/// The player's settings; no settings screen is in this code, so they keep their defaults.
/// </summary>
public class AppSettingsController
{
    /// <summary>
    /// Seconds between two opponent steps.
    /// </summary>
    public static float gameSpeed = 1f;
}
