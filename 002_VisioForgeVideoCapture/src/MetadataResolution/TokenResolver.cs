/*
 * Resolves metadata tokens into runtime field and type handles, looked up in the first module of
 * the assembly that defines TokenResolver. The static constructor stores that module's handle
 * once, before either lookup method runs, and both lookups read it.
 */
namespace MetadataResolution
{
    using System;
    using System.Reflection;

    internal class TokenResolver
    {
        internal static ModuleHandle HostModuleHandle;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static TokenResolver()
        {
            // GetAssemblyModules returns the Module[] typed as object, so it is cast back here,
            // and element 0 is taken as the module that tokens are resolved against.
            HostModuleHandle = ((Module[])GetAssemblyModules(typeof(TokenResolver).Assembly))[0].ModuleHandle;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsAvailable() =>

            true;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsUnavailable() =>

            false;

        // Methods
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAssemblyModules(object a) => ((Assembly)a).GetModules();

        /// <summary>
        /// The token must be valid in the module behind HostModuleHandle, or ModuleHandle throws
        /// instead of returning a handle.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static RuntimeFieldHandle GetFieldHandle(int token) =>
            HostModuleHandle.GetRuntimeFieldHandleFromMetadataToken(token);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle GetTypeHandle(int token) =>
            HostModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
    }
}
