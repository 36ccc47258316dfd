/*
 * Stores an assembly name and a callback that takes a DiagnosticSink, both set once by the
 * constructor through private setters, so afterwards they can only be read and never replaced.
 * Neither argument is checked, so nulls are kept as given.
 */
using System;
using System.Reflection;
using Sinks;

namespace App.AssemblyLoading {
    public class AssemblyLoadRequest {
        private AssemblyName _assemblyName;
        /// <summary>
        /// Only stored and handed out by this class, never invoked by it.
        /// </summary>
        private Action<DiagnosticSink> _loadCallback;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AssemblyLoadRequest(AssemblyName assemblyName, Action<DiagnosticSink> loadCallback) {
            SetAssemblyName(assemblyName);
            SetLoadCallback(loadCallback);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AssemblyName GetAssemblyName() {
            return _assemblyName;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetAssemblyName(AssemblyName assemblyName) {
            _assemblyName = assemblyName;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Action<DiagnosticSink> GetLoadCallback() {
            return _loadCallback;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetLoadCallback(Action<DiagnosticSink> loadCallback) {
            _loadCallback = loadCallback;
        }
    }
}
