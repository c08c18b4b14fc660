// Part of the plain Unity engine stand-in: uGUI's BaseMeshEffect (modifies its Graphic's vertices on every rebuild).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
        [System.NonSerialized] private Graphic _Graphic;

        protected Graphic graphic
        {
            get
            {
                if (_Graphic == null) _Graphic = GetComponent<Graphic>();
                return _Graphic;
            }
        }

        protected override void OnEnable()
        {
            if (graphic != null) graphic.SetVerticesDirty();
        }

        protected override void OnDisable()
        {
            if (graphic != null) graphic.SetVerticesDirty();
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
