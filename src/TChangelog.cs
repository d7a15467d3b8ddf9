/*
 * Asset holding the changelog text and the game version as strings.
 */
using UnityEngine;


public class TChangelog : TAsset
{
	public string ChangelogText;
	public string GameVersion;
}
