using App.Cloud.Common;
using App.Utils;

namespace App.WorkerFlow
{
    /// <summary>
    /// Fills the table of base URLs for the home region from the config service.
    /// </summary>
    internal class GlobalUrlWorker : BaseWorker
    {
        public void RunWorker()
        {
            IGlobalUrlController.GetProvider()!.UpdateConfig(AccountUtil.Location);
        }
    }
}
