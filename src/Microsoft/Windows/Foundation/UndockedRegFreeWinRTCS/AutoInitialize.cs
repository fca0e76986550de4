using System;
using System.Runtime.CompilerServices;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    /// Auto-initializer to ensure the Windows App SDK runtime is loaded.
    internal class AutoInitialize
    {
        // Ensure WindowsAppRuntime_EnsureIsLoaded is called.
        [ModuleInitializer]
        internal static void AccessWindowsAppSDK()
        {
            // Set an environment variable to the 'base' folder that was deployed
            // alongside this module.
            Environment.SetEnvironmentVariable("MICROSOFT_WINDOWSAPPRUNTIME_BASE_DIRECTORY", AppContext.BaseDirectory);

            // Load Windows App Runtime.
            NativeMethods.WindowsAppRuntime_EnsureIsLoaded();
        }
    }
}
