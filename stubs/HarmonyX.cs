// Stand-in for the one member of HarmonyX that the served Lib.Harmony lacks; it hands on to
// Lib.Harmony's own PatchAll.
using System.Reflection;

namespace HarmonyLib;

public static class HarmonyXExtensions
{
    extension(Harmony)
    {
        /// <summary>
        /// Applies every patch class in the assembly under a Harmony instance named after it.
        /// </summary>
        public static Harmony CreateAndPatchAll(Assembly assembly)
        {
            var harmony = new Harmony(assembly.GetName().Name);
            harmony.PatchAll(assembly);
            return harmony;
        }
    }
}
