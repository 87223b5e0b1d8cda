/*
 * Declares access to the locally stored configuration: loading it, saving it, and checking whether
 * credentials are set.
 */
using Melravia.PureAccess.ADPod.Entity;

namespace Melravia.PureAccess.ADPod.Data
{
    public interface ILocalConfigDao
    {
        LocalConfigEntity LocalConfig { get; set; }
        void InitializeConfig();
        void SaveLocalConfig();
        bool CredentialsArePresent();
    }
}
