/// <summary>
/// The AudioMixer's exposed volume parameters; MixerVolumeFader uses the names as parameter names.
/// </summary>
public enum VolumeParamType
{
    MusicVolume,
    AmbienceVolume
}
