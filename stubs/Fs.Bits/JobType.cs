// Stands for Fs.Bits' JobType: whose jobs Manager.GetListofJobs lists (here: the current user's, kept in his application data).
namespace Fs.Bits.Fs.Bits
{
    public enum JobType
    {
        CurrentUser
    }
}
