// Stand-in for Il2CppInterop's Il2CppObjectBase: every object has a unique native Pointer, and the
// casts are plain managed casts.
using System;
using System.Threading;

namespace Il2CppInterop.Runtime.InteropTypes
{
    public class Il2CppObjectBase
    {
        private static long _lastPointer;

        public IntPtr Pointer { get; internal set; } = NextPointer();

        internal static IntPtr NextPointer() => (IntPtr)Interlocked.Increment(ref _lastPointer);

        public T TryCast<T>() where T : class => this as T;

        public T Cast<T>() where T : class => (T)(object)this;
    }
}
