// Stand-in for the converter engine's GPU transcoder kinds.
namespace DVDVideoSoft.VideoFileToIPOD_EXTERN
{
    public enum EGpuTranscoder { kGpu_None = 0, kGpu_CUDA = 1, kGpu_ATI = 2 }
}
