/*
 * Carries one registration-model value on an assembly. The constructor stores it in a readonly
 * field and the property returns it unchanged. AttributeUsage allows the attribute only on
 * assemblies, and only once on each.
 */
using System;
using Ralbevel.ApplicationAssembly;

namespace Ralbevel.ApplicationUtils
{
    /// <summary>
    /// Names the registration model of the program: [assembly: AssemblyEMRegSysVersion(EMApplicationAssembly.EMREGSYSMODEL.EMRegSysModelFeatureFlags)]
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class AssemblyEMRegSysVersionAttribute : Attribute
    {
        private readonly EMApplicationAssembly.EMREGSYSMODEL emRegSysVersion;

        public AssemblyEMRegSysVersionAttribute(EMApplicationAssembly.EMREGSYSMODEL version)
        {
            emRegSysVersion = version;
        }

        public EMApplicationAssembly.EMREGSYSMODEL EMRegSysVersion
        {
            get { return emRegSysVersion; }
        }
    }
}
