// Stand-in for the framework's GPU probe, which asks a device. This machine has no GPU, so every
// transcoder answers kNoGPUsFound; only a test's own call sets another answer (Answers).
using System.Collections.Generic;
using DVDVideoSoft.VideoFileToIPOD_EXTERN;

namespace DVDVideoSoft.Utils
{
    public static partial class SystemHelper
    {
        public enum ETranscoderAvailability { kReady, kNoGPUsFound, kUnsupported, kUnknown, kNoDriverFound, kNoAmdCodecs, kNoKLite, kNoKLite32 }

        internal static readonly Dictionary<EGpuTranscoder, ETranscoderAvailability> Answers = new Dictionary<EGpuTranscoder, ETranscoderAvailability>();

        public static ETranscoderAvailability GetTranscoderAvailability(EGpuTranscoder transcoder)
        {
            ETranscoderAvailability answer;
            return Answers.TryGetValue(transcoder, out answer) ? answer : ETranscoderAvailability.kNoGPUsFound;
        }
    }
}
