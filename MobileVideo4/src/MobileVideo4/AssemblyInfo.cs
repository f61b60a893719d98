using Ralbevel.ApplicationAssembly;
using Ralbevel.ApplicationUtils;

// The registration model of the program: MainWindow checks the RegSys state.
[assembly: AssemblyEMRegSysVersion(EMApplicationAssembly.EMREGSYSMODEL.EMRegSysModelFeatureFlags)]
