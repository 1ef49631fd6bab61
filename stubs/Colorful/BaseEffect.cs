// Stand-in for Colorful FX: the camera effect base; finds its shader by name and makes its material. Nothing renders, so OnRenderImage is never called here.
using UnityEngine;

namespace Colorful
{
    public abstract class BaseEffect : MonoBehaviour
    {
        public Shader Shader;
        protected Material m_Material;

        public Material Material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material(Shader);
                }
                return m_Material;
            }
        }

        protected virtual void Start()
        {
            if (Shader == null)
            {
                Shader = Shader.Find(GetShaderName());
            }
        }

        protected abstract void OnRenderImage(RenderTexture source, RenderTexture destination);

        protected abstract string GetShaderName();
    }
}
