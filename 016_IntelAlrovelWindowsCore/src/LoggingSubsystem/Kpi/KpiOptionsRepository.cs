/*
 * Reads the EnableKpi and KpiServer values through the registry helper's local-machine lookup and
 * turns them into a KpiOptions holding the server name and an on/off flag.
 */
using Intel.Alrovel.Utilities.Helper;
using System;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Kpi
{
    public class KpiOptionsRepository
    {
        private readonly IRegistryKeyHelper _registryKeyHelper;

        public KpiOptionsRepository(IRegistryKeyHelper registryKeyHelper)
        {
            _registryKeyHelper = registryKeyHelper ?? throw new ArgumentNullException("registryKeyHelper");
        }

        public KpiOptions GetRepositoryOptions()
        {
            object kpiValue = _registryKeyHelper.GetRegistryValueWithLocalMachine(@"SOFTWARE\Intel\Intel Alrovel", @"EnableKpi");
            object kpiServerValue = _registryKeyHelper.GetRegistryValueWithLocalMachine(@"SOFTWARE\Intel\Intel Alrovel", @"KpiServer");
            string kpiServer = kpiServerValue != null ? kpiServerValue.ToString() : null;
            // KPI is on only when EnableKpi reads as the text "1" and a server name is present;
            // e.g. EnableKpi 1 with KpiServer missing gives useKpi false and a null server.
            bool useKpi = kpiValue != null && kpiValue.ToString().Equals("1") && !string.IsNullOrEmpty(kpiServer);
            KpiOptions kpiOption = new KpiOptions(kpiServer, useKpi);
            return kpiOption;
        }
    }

    
}
