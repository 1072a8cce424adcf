// Stands for Fs.Bits' BITSFile: one file of a BITS job, the URL it comes from and the local path it is written to.
namespace Fs.Bits.Fs.Bits
{
    public class BITSFile
    {
        private readonly string localName;
        private readonly string remoteName;

        internal BITSFile(string localName, string remoteName)
        {
            this.localName = localName;
            this.remoteName = remoteName;
        }

        public string LocalName
        {
            get { return localName; }
        }

        public string RemoteName
        {
            get { return remoteName; }
        }
    }
}
