/*
 * Loads an exporter plug-in from an assembly file on the first successful call and caches it in a
 * static field. Later calls return that instance whatever path they pass. GetLogger scans the
 * assembly's types for the first one whose direct base class is named IExport, creates it under a
 * lock, and logs and returns null on failure. IExport is the abstract base that such plug-ins
 * derive from.
 */
using System;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using log4net.Util;

namespace PrinoVex.IExporter
{
    public class ExportFactory
    {
        private static IExport exporter = null;
        private static object lockObject = new object();
        private static ILog ObjLogger = LogManager.GetLogger("");

        /// <summary>
        /// Once an exporter is cached, AssemblyPath is ignored, even when null or empty. Load,
        /// reflection and creation errors are caught and logged, and the method then returns
        /// whatever is cached, which is null until a call succeeds.
        /// </summary>
        public static IExport GetLogger(string AssemblyPath)
        {
            try
            {
                if (exporter == null)
                {
                    if (string.IsNullOrEmpty(AssemblyPath))
                    {
                        ObjLogger.Error("ExportFactory Class -> GetLogger :: AssemblyPath is null ");
                        return null;
                    }

                    Assembly asemb = Assembly.LoadFrom(AssemblyPath);
                    Type[] asTypes = asemb.GetTypes();
                    Type fulltype = null;
                    foreach (Type t in asTypes)
                    {
                        // Only the simple name of the immediate base class is compared, so a type
                        // that derives through an intermediate class is not matched; the first
                        // match in GetTypes order wins.
                        if (t.BaseType != null && t.BaseType.Name == "IExport")
                        {
                            fulltype = t;
                            break;
                        }
                    }

                    lock (lockObject)
                    {
                        // If no type matched, fulltype is null, CreateInstance throws, the error
                        // is logged and null is returned. A caller that got here first keeps its
                        // exporter.
                        if (exporter == null)
                            exporter = (IExport)Activator.CreateInstance(fulltype);
                    }

                    if (exporter == null)
                    {
                        ObjLogger.Error("ExportFactory Class -> GetLogger :: Unable to instantiate IExporter class ");
                        return null;
                    }

                }

            }
            catch (Exception ex)
            {
                ObjLogger.Error("ExportFactory Class -> GetLogger :: " + ex.Message);
                ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            return exporter;
        }

    }

    /***************************************************************************/
    public abstract class IExport
    {
        public abstract bool SaveAs(MailProperty MailObj, string DestinationFilePath);
    }

}
