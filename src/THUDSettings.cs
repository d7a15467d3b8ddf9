/// <summary>
/// The HUD settings asset (files with the .trafHUDSettings extension). TAssets keeps one and hands
/// it out through GetTHUDSettings; the HUD currently takes its layout from the scene instead, so
/// the asset carries no values of its own.
/// </summary>
public class THUDSettings : TAsset
{
}
