using System;
using System.Reflection;

namespace hashcodes
{
    /// <summary>
    /// Checks of the program's own assembly.
    /// </summary>
    internal static class Util
    {
        /// <summary>
        /// Validates the product and company attributes that the program's assembly sets; throws
        /// when they are missing or changed.
        /// </summary>
        internal static void Attvalidate()
        {
            Assembly l_objAssembly = typeof(Util).Assembly;
            AssemblyProductAttribute l_objProduct = (AssemblyProductAttribute)Attribute.GetCustomAttribute(l_objAssembly, typeof(AssemblyProductAttribute));
            AssemblyCompanyAttribute l_objCompany = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(l_objAssembly, typeof(AssemblyCompanyAttribute));
            if (l_objProduct == null || l_objProduct.Product != PrinoVex.Recovery.EDB.Message.PRODUCT_NAME
                || l_objCompany == null || l_objCompany.Company != "PrinoVex")
            {
                throw new InvalidOperationException("The program's assembly attributes are not valid.");
            }
        }
    }
}
