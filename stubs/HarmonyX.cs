// Stand-in for the one member of the mod loader's Harmony fork (HarmonyX) that the plug-in calls
// and Lib.Harmony lacks; it hands on to Lib.Harmony.
using System;

namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        // Applies the patch attributes of this one class, even when the class itself carries none.
        public static void PatchAll(this Harmony harmony, Type type)
        {
            harmony.CreateClassProcessor(type).Patch();
        }
    }
}
