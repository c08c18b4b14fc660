// Part of the plain Unity engine stand-in: LayerMask, with layer names from a table the host fills (Unity's built-in layers preset).
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] _Names = new string[32];

        static LayerMask()
        {
            ResetNames();
        }

        // Host-facing: names a user layer (8..31), as the project's tag manager would.
        public static void SetLayerName(int layer, string name)
        {
            _Names[layer] = name ?? "";
        }

        internal static void ResetNames()
        {
            for (var i = 0; i < _Names.Length; i++) _Names[i] = "";
            _Names[0] = "Default";
            _Names[1] = "TransparentFX";
            _Names[2] = "Ignore Raycast";
            _Names[4] = "Water";
            _Names[5] = "UI";
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return System.Array.IndexOf(_Names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            var mask = 0;
            foreach (var name in layerNames)
            {
                var layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
