using log4net;

namespace PrinoVex.Recovery.EdbExportLib
{
    /// <summary>
    /// Exports recovered items out of the EDB engine.
    /// </summary>
    internal class EdbEngineExporter
    {
        internal static ILog m_objLogFile = LogManager.GetLogger("EDB Engine Exporter");
    }
}
