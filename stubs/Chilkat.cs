// PLAIN STAND-IN for Chilkat.Imap, Chilkat.Zip and Chilkat.Tar (only the members the application calls).
// The licence check stays in force: UnlockComponent refuses (false), so the work behind it is not done here;
// the other members do nothing and report failure.
namespace Chilkat
{
    public class Imap
    {
        public bool Ssl { get; set; }
        public int Port { get; set; }
        public bool UnlockComponent(string unlockCode) => false;
        public bool Connect(string hostname) => false;
        public bool Login(string login, string password) => false;
        public bool Disconnect() => false;
        public bool AppendMime(string mailbox, string mimeText) => false;
    }

    public class Zip
    {
        public bool UnlockComponent(string unlockCode) => false;
        public bool NewZip(string zipPath) => false;
        public bool AppendFiles(string filePattern, bool recurse) => false;
        public bool WriteZipAndClose() => false;
    }

    public class Tar
    {
        public string WriteFormat { get; set; }
        public bool UnlockComponent(string unlockCode) => false;
        public bool AddDirRoot(string dirPath) => false;
        public bool WriteTarGz(string tarGzPath) => false;
    }
}
