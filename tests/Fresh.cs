using System;

namespace BridaRex.Tests
{
    /// <summary>
    /// Runs a check in a new AppDomain, where the process-wide NDKProxy and Logger start anew; the
    /// check hands back what it saw through AppDomain.CurrentDomain.SetData.
    /// </summary>
    static class Fresh
    {
        public static AppDomain Run(CrossAppDomainDelegate check)
        {
            AppDomain domain = AppDomain.CreateDomain("fresh", null, AppDomain.CurrentDomain.SetupInformation);
            domain.DoCallBack(check);
            return domain;
        }
    }
}
