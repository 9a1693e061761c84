// Stand-in for UnityEngine.LayerMask (Unity engine): a bit mask of layers, and the project's layer names. Unity keeps the
// names in the project's tag manager; here they are a fixed table: Unity's built-in layers and the layers the game names.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "Wall";
            names[9] = "Clickable";
        }

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) { return mask.value; }

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] ?? "" : ""; }
    }
}
