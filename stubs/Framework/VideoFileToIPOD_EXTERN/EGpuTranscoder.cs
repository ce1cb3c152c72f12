// Stand-in for the converter engine's enums.
namespace DVDVideoSoft.VideoFileToIPOD_EXTERN
{
    public enum EGpuTranscoder { kGpu_None = 0, kGpu_CUDA = 1, kGpu_ATI = 2 }

    public enum EAudioCodecType { DVS_AUDIO_FORMAT_MP3, DVS_AUDIO_FORMAT_AAC, DVS_AUDIO_FORMAT_WAV, DVS_AUDIO_FORMAT_OGG, DVS_AUDIO_FORMAT_FLAC }

    public enum TDVSConverterErrorCode { DVS_CONVERTER_ERROR_NONE, DVS_CONVERTER_ERROR_INVALID_PRESET, DVS_CONVERTER_ERROR_CODEC_MISSING, DVS_CONVERTER_ERROR_FAILED }
}
