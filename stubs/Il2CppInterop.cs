// Stand-in for Il2CppInterop, which bridges the game's IL2CPP objects into .NET and is not served
// here. The stand-in game is managed code, so a type is a plain Type and a cast a plain cast.
namespace Il2CppInterop.Runtime
{
    public static class Il2CppType
    {
        public static System.Type Of<T>() => typeof(T);
    }
}

namespace Il2CppInterop.Runtime.InteropTypes
{
    public class Il2CppObjectBase
    {
        // A managed object that is still referenced is never collected.
        public bool WasCollected => false;

        public T TryCast<T>() where T : Il2CppObjectBase => this as T;
    }
}
