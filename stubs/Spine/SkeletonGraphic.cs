// Stand-in for Spine.Unity.SkeletonGraphic (Spine runtime for Unity): the UI graphic that draws a Spine skeleton. It holds
// its material and draws nothing; until one is set it uses the shared default material, as Spine's does.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonGraphic : UnityEngine.UI.Graphic
    {
        static Material defaultMaterial;
        Material m_Material;

        public Material material
        {
            get { return m_Material ?? defaultMaterial ?? (defaultMaterial = new Material("SkeletonGraphicDefault")); }
            set { m_Material = value; }
        }
    }
}
