// Stands for Fs.Bits' JobState: the state of a BITS download job (values as BITS' BG_JOB_STATE numbers them).
namespace Fs.Bits.Fs.Bits
{
    public enum JobState
    {
        BG_JOB_STATE_TRANSFERRING = 2,
        BG_JOB_STATE_SUSPENDED = 3,
        BG_JOB_STATE_ERROR = 4,
        BG_JOB_STATE_TRANSFERRED = 6
    }
}
