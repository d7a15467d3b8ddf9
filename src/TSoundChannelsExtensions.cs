/*
 * Maps a sound channel to the matching mixer group on the TDefaults singleton; any other channel
 * value returns null.
 */
using UnityEngine.Audio;

public static class TSoundChannelsExtensions
{
	public static AudioMixerGroup GetMixer(this TSoundChannel channel)
	{
		switch (channel)
		{
			case TSoundChannel.SFX:
				return TSingleton<TDefaults>.Instance.SFXChannel;
			case TSoundChannel.BGM:
				return TSingleton<TDefaults>.Instance.BGMChannel;
			case TSoundChannel.Voice:
				return TSingleton<TDefaults>.Instance.VoiceChannel;
			default:
				return null;
		}
	}
}
